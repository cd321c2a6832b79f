/*
 * Starts one KactusService inside the test process, on a loopback port found free when the class
 * loads, and drives KNmPrctl against it through Set_Appserver and ProgramLogin, as the Delphi
 * client would. The host sits in a static field that RestartServer replaces. KactusService keeps
 * its MIDAS providers in static dictionaries, so records outlive both a single test and a restart.
 * Each test that stores records therefore uses its own provider name, so that counts don't mix.
 * Per-session state such as the user and the company is lost on a restart, and the restart test
 * checks that the library logs in again. ServerLines reads what the in-process server logs to the
 * console.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusServer;
using KNmPrctlBD;
using Xunit;

namespace KNmPrctlBD.Tests
{
    // Drives the library as the Delphi client does, against the Kactus server stand-in started in this process.
    public class KNmPrctlTests
    {
        /// <summary>
        /// Static fields initialize in textual order, so host must stay below Address, which it
        /// needs. The server starts the first time the class is used.
        /// </summary>
        static readonly string BaseAddress = "net.tcp://localhost:" + FreePort();
        static readonly string Address = BaseAddress + "/KNmPrctlWCF";
        static ServiceHost host = KactusService.Start(Address);

        /// <summary>
        /// Port 0 lets the operating system choose an unused port. The listener is stopped at once
        /// so that the ServiceHost can bind that port.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Uses the same address as the host and asserts a successful login, so any test built on
        /// it fails here if the server refuses the user.
        /// </summary>
        static KNmPrctl LoggedIn(string user = "ana")
        {
            var kactus = new KNmPrctl();
            kactus.Set_Appserver(BaseAddress, "KNmPrctlWCF");
            Assert.Equal(0, kactus.ProgramLogin(new object[] { user, "secret" }, out object data, out string error));
            return kactus;
        }

        // What the stand-in prints while the action runs.
        static string ServerLines(Action action)
        {
            // Console.Out is process-wide, so while it is swapped it also captures the Log lines
            // the server writes during its calls. The finally restores it even when an assertion
            // inside the action throws.
            var output = Console.Out;
            var lines = new StringWriter();
            Console.SetOut(lines);
            try { action(); }
            finally { Console.SetOut(output); }
            return lines.ToString();
        }

        [Fact]
        public void ProgramLoginAnswersWithTheUserAndRefusesAnEmptyPassword()
        {
            var kactus = new KNmPrctl();
            kactus.Set_Appserver(BaseAddress, "KNmPrctlWCF");
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "secret" }, out object data, out string error));
            Assert.Equal("ana", ((object[])data)[0]);
            // The second item is the WCF session id, which the server returns and which the test
            // expects in urn:uuid: form.
            Assert.StartsWith("urn:uuid:", (string)((object[])data)[1]);

            // An empty password gives 1 and the server's message instead of the user.
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "ana", "" }, out data, out error));
            Assert.Equal("User and password are required", error);
        }

        [Fact]
        public void GenericAnswersWithTheSessionsUserAndCompany()
        {
            var kactus = LoggedIn();
            kactus.AsignaEmpresa(new object[] { "ACME" });
            Assert.Equal(2, kactus.Generic(new object[] { "a", "b" }, out object data));
            // The server puts its session's user and company ahead of the items but counts only
            // the items, hence 2.
            Assert.Equal(new object[] { "ana", "ACME", "a", "b" }, data);
        }

        [Fact]
        public void BuscarFechaServidorGivesTheServersTime()
        {
            var before = DateTime.Now;
            var date = LoggedIn().BuscarFechaServidor();
            // One second of slack on either side is allowed. The server runs in this process, so
            // its clock is the test's clock.
            Assert.InRange(date, before.AddSeconds(-1), DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            var kactus = LoggedIn();
            kactus.ActualizarSalidas("NM001");
            // The server keeps exits per session and logs the whole list, so the second call's
            // line shows both codes and the logged-in user.
            Assert.Contains("ActualizarSalidas(\"NM002\", [\"NM001\", \"NM002\"]) user=ana", ServerLines(() => kactus.ActualizarSalidas("NM002")));
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesAPathPerProgram()
        {
            LoggedIn().BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "ana", out object paths);
            Assert.Equal(new object[] { "/kactus/bin/NM001.exe", "/kactus/bin/NM002.exe" }, paths);
        }

        [Fact]
        public void GenerarRMTCountsItsItems()
        {
            Assert.Equal(3, LoggedIn().GenerarRMT(new object[] { "1", "2", "3" }));
        }

        [Fact]
        public void EjecutarSQLAnswersWithTheStatementAndCompany()
        {
            var kactus = LoggedIn();
            kactus.AsignaEmpresa(new object[] { "ACME" });
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "select 1" }, out object data, out string error));
            Assert.Equal(new object[] { "select 1", "ACME" }, data);
        }

        [Fact]
        public void RecordsAppliedComeBackThroughTheMidasCalls()
        {
            var kactus = LoggedIn();
            object owner = "owner", param = DBNull.Value;
            // The server creates the provider on the first update and appends each delta as one
            // record. OwnerData must come back unchanged.
            kactus.AS_ApplyUpdates("records", "row1", -1, out int errors, ref owner);
            kactus.AS_ApplyUpdates("records", "row2", -1, out errors, ref owner);
            Assert.Equal(0, errors);
            Assert.Equal("owner", owner);

            // Count -1 gives every record joined by newlines, and 1 gives only the first.
            // AS_RowRequest indexes from zero, so row 1 is "row2". AS_GetParams gives the record
            // count.
            Assert.Equal("row1\nrow2", kactus.AS_GetRecords("records", -1, out int count, 0, "", ref param, ref owner));
            Assert.Equal(2, count);
            Assert.Equal("row1", kactus.AS_GetRecords("records", 1, out count, 0, "", ref param, ref owner));
            Assert.Equal(1, count);
            Assert.Equal("row2", kactus.AS_RowRequest("records", 1, 0, ref owner));
            Assert.Equal(2, kactus.AS_GetParams("records", ref owner));
            // The test checks containment rather than equality, because other tests' providers
            // share the same static store.
            Assert.Contains("records", ((string)kactus.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void DataRequestCountsItsItemsAndExecuteReturnsItsCommand()
        {
            var kactus = LoggedIn();
            object owner = null, param = null;
            // The update creates the "execute" provider. Without it, AS_DataRequest and AS_Execute
            // would fault with Unknown provider.
            kactus.AS_ApplyUpdates("execute", "row", -1, out int errors, ref owner);
            Assert.Equal(2, kactus.AS_DataRequest("execute", new object[] { "a", "b" }));
            kactus.AS_Execute("execute", "update x", ref param, ref owner);
            // The server answers AS_Execute by setting Params to the command text.
            Assert.Equal("update x", param);
        }

        [Fact]
        public void TheLibraryConvertsNullsAsTheClientNeeds()
        {
            var kactus = LoggedIn();
            kactus.AsignaEmpresa(new object[] { "ACME" });
            object owner = null, param = DBNull.Value;
            // The server returns null here, and the test expects the library to hand the client
            // DBNull.Value instead.
            Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("nulls", "row", -1, out int errors, ref owner));

            // DBNull given as the items reaches the server as one empty string, so the count is 1
            // and the data ends with "".
            Assert.Equal(1, kactus.Generic(DBNull.Value, out object data));
            Assert.Equal(new object[] { "ana", "ACME", "" }, data);
            Assert.Equal(1, kactus.AS_DataRequest("nulls", DBNull.Value));

            // The logged line shows a null CommandText arriving as "" (the server's Show would
            // print null otherwise) and a DBNull Params arriving as [""]. The client then gets ""
            // back. -1 is quoted because Show quotes every non-array value.
            string lines = ServerLines(() => Assert.Equal("row", kactus.AS_GetRecords("nulls", -1, out int count, 0, null, ref param, ref owner)));
            Assert.Contains("AS_GetRecords(\"nulls\", \"-1\", \"\", [\"\"])", lines);
            Assert.Equal("", param);
        }

        [Fact]
        public void AServerFaultReachesTheCallerAsCOMException()
        {
            object owner = null;
            // The server throws a FaultException for a provider it doesn't hold. The caller is
            // expected to see a COMException carrying that text.
            var error = Assert.Throws<COMException>(() => LoggedIn().AS_GetParams("missing", ref owner));
            Assert.Contains("Unknown provider: missing", error.Message);
        }

        static void RestartServer()
        {
            // The new host uses the same address. Sessions, with their user and company, are lost,
            // but the static provider store keeps its records.
            host.Close();
            host = KactusService.Start(Address);
        }

        [Fact]
        public void AfterARestartTheLibraryLogsInAgainAndRepeatsTheCall()
        {
            var kactus = LoggedIn("reconnect");
            object owner = null, param = DBNull.Value;
            kactus.AS_ApplyUpdates("restart", "row1", -1, out int errors, ref owner);

            RestartServer();
            // row1 survives the restart. Generic's first item shows that the new session was
            // logged in as the same user.
            Assert.Equal("row1", kactus.AS_GetRecords("restart", -1, out int count, 0, "", ref param, ref owner));
            Assert.Equal(0, kactus.Generic(new object[0], out object data));
            Assert.Equal("reconnect", ((object[])data)[0]);

            RestartServer();
            // An update after a second restart also goes through and still gives DBNull.
            Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("restart", "row2", -1, out errors, ref owner));

            RestartServer();
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "select 1" }, out data, out string error));

            RestartServer();
            // Unlike the calls above, AS_Execute after a restart is expected to fail with a
            // COMException.
            Assert.Throws<COMException>(() => kactus.AS_Execute("restart", "update x", ref param, ref owner));
        }

        [Fact]
        public void AfterDisposeACallThrowsCOMException()
        {
            var kactus = LoggedIn();
            kactus.Dispose();
            // A call on a disposed instance is expected to fail as a COMException, like any other
            // error that reaches the client.
            Assert.Throws<COMException>(() => kactus.GenerarRMT(new object[] { "1" }));
        }
    }
}
