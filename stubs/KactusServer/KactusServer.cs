// Stand-in for the Kactus application server: answers the IKNmPrctlWCF contract from the calls' arguments and an in-memory store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmPrctlBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusService : IKNmPrctlWCF
    {
        // The MIDAS providers: name to records, and name to last command, for the life of the server.
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();
        static readonly Dictionary<string, string> Commands = new Dictionary<string, string>();

        string user;
        string company;
        readonly List<string> exits = new List<string>();

        public static ServiceHost Start(string address)
        {
            var host = new ServiceHost(typeof(KactusService));
            host.AddServiceEndpoint(typeof(IKNmPrctlWCF), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "net.tcp://localhost:8523/KNmPrctlWCF";
            Start(address);
            Console.WriteLine("Kactus server stand-in listening at " + address);
            Thread.Sleep(Timeout.Infinite);
        }

        void Log(string operation, params object[] args)
        {
            Console.WriteLine("{0}({1}) user={2}", operation, string.Join(", ", args.Select(Show)), user);
        }

        static string Show(object value)
        {
            if (value is object[] items)
                return "[" + string.Join(", ", items.Select(Show)) + "]";
            return value == null ? "null" : "\"" + value + "\"";
        }

        static List<string> Records(string provider)
        {
            List<string> records;
            if (!Providers.TryGetValue(provider, out records))
                throw new FaultException("Unknown provider: " + provider);
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta);
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName))
                    Providers[ProviderName] = new List<string>();
                Providers[ProviderName].Add(Convert.ToString(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, CommandText, Params);
            lock (Providers)
            {
                var records = Records(ProviderName);
                var taken = Count == -1 ? records : records.Take(Count).ToList();
                RecsOut = taken.Count;
                return string.Join("\n", taken);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            lock (Providers)
                Records(ProviderName);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (Providers)
                return string.Join(",", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName);
            lock (Providers)
                return Records(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row);
            lock (Providers)
                return Records(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText);
            lock (Providers)
            {
                Records(ProviderName);
                Commands[ProviderName] = CommandText;
            }
            Params = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN[0]);
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "User and password are required";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user, OperationContext.Current.SessionId };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", pDataIN);
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            exits.Add(pStCodProg);
            Log("ActualizarSalidas", pStCodProg, exits.ToArray());
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(code => (object)("/kactus/bin/" + code + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", pDataIN);
            pDataOUT = null;
            pStError = null;
            string statement = Convert.ToString(pDataIN[0]);
            if (statement == "")
            {
                pStError = "Empty statement";
                return 1;
            }
            pDataOUT = new object[] { statement, company };
            return 0;
        }
    }
}
