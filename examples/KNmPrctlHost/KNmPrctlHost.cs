// Example host: plays the Delphi client that creates KNmPrctlBD.KNmPrctl by ProgId, one call per line of standard input.
using System;
using System.Linq;
using KNmPrctlBD;

namespace KNmPrctlHost
{
    static class Program
    {
        static void Main(string[] args)
        {
            var kactus = new KNmPrctl();
            // args[0] is the server's base address and args[1] the service name, as the tests pass
            // them. With fewer than two arguments this throws before any input is read.
            kactus.Set_Appserver(args[0], args[1]);
            string line;
            // ReadLine gives null at the end of input, which ends the loop. Each line is one call,
            // with fields separated by '|' and the call's name first.
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    // A failing call only prints its error, so the next line still runs. A missing
                    // field throws IndexOutOfRangeException and a count that isn't a number throws
                    // FormatException, and both are printed here.
                    Call(kactus, line.Split('|'));
                }
                catch (Exception ex) // through COM, every exception reaches the client as an error
                {
                    Console.WriteLine("error: " + ex.Message);
                }
            }
            // This is reached only at the end of input, after every line has been tried.
            kactus.Dispose();
        }

        // The items from field 'from' on, or a client's Null when there are none.
        static object Items(string[] f, int from)
        {
            // For example, "Generic|a|b" gives ["a", "b"], while "Generic" alone gives
            // DBNull.Value rather than an empty array.
            return f.Length > from ? f.Skip(from).ToArray<object>() : (object)DBNull.Value;
        }

        static string Show(object value)
        {
            // Arrays print recursively, so ["a", null] prints as [a, null]. null and DBNull print
            // differently because arguments start as either one.
            if (value is object[] items)
                return "[" + string.Join(", ", items.Select(Show)) + "]";
            return value == null ? "null" : value is DBNull ? "DBNull" : value.ToString();
        }

        static void Print(params object[] values)
        {
            Console.WriteLine(string.Join(" ", values.Select(Show)));
        }

        static void Call(KNmPrctl k, string[] f)
        {
            // These are fresh for each line: OwnerData starts null and Params starts as DBNull, so
            // no call sees another line's ref results.
            object o, owner = null, param = DBNull.Value;
            string error;
            int n;
            switch (f[0])
            {
                case "ProgramLogin": n = k.ProgramLogin(Items(f, 1), out o, out error); Print(f[0], n, "out:", o, error); break;
                case "AsignaEmpresa": k.AsignaEmpresa(Items(f, 1)); Print(f[0]); break;
                case "Generic": n = k.Generic(Items(f, 1), out o); Print(f[0], n, "out:", o); break;
                case "BuscarFechaServidor": Print(f[0], k.BuscarFechaServidor()); break;
                case "ActualizarSalidas": k.ActualizarSalidas(f[1]); Print(f[0]); break;
                // Fields 1 to 3 are the three strings and the program codes start at field 4, so
                // "BuscarPathProgramaArreglo|p|A|ana|NM001" passes ["NM001"].
                case "BuscarPathProgramaArreglo": k.BuscarPathProgramaArreglo(Items(f, 4), f[1], f[2], f[3], out o); Print(f[0], "out:", o); break;
                case "GenerarRMT": Print(f[0], k.GenerarRMT(Items(f, 1))); break;
                case "EjecutarSQL": n = k.EjecutarSQL(Items(f, 1), out o, out error); Print(f[0], n, "out:", o, error); break;
                // Field 2 is the delta, sent as a string, and MaxErrors is fixed at -1.
                case "AS_ApplyUpdates": o = k.AS_ApplyUpdates(f[1], f[2], -1, out n, ref owner); Print(f[0], o, "ErrorCount:", n, "OwnerData:", owner); break;
                case "AS_GetRecords":
                    // Field 2 must be a number, where -1 asks for every record. Field 3 is the
                    // command text, or null when it is absent.
                    o = k.AS_GetRecords(f[1], int.Parse(f[2]), out n, 0, f.Length > 3 ? f[3] : null, ref param, ref owner);
                    Print(f[0], o, "RecsOut:", n, "Params:", param, "OwnerData:", owner);
                    break;
                case "AS_GetProviderNames": Print(f[0], k.AS_GetProviderNames()); break;
                case "AS_GetParams": Print(f[0], k.AS_GetParams(f[1], ref owner), "OwnerData:", owner); break;
                case "AS_RowRequest": Print(f[0], k.AS_RowRequest(f[1], f[2], 0, ref owner), "OwnerData:", owner); break;
                case "AS_DataRequest": Print(f[0], k.AS_DataRequest(f[1], Items(f, 2))); break;
                // Params is reset to null here, unlike the DBNull the other calls start with, and
                // it is printed after the call.
                case "AS_Execute": param = null; k.AS_Execute(f[1], f[2], ref param, ref owner); Print(f[0], "Params:", param, "OwnerData:", owner); break;
                default: Console.WriteLine("error: unknown call " + f[0]); break;
            }
        }
    }
}
