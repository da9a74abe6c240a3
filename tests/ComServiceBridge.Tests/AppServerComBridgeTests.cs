/*
 * Runs AppServerComBridge against the AppServer.AppServerService host opened in this process, so
 * every assertion can be traced through that service's code. xUnit builds a new instance of the
 * class for each test, so each test opens its own host in the constructor and closes it in
 * Dispose. The service keeps user, password, providers and the mail count in static fields, so
 * records outlive any one host. That is why each test writes to its own provider name ("Read",
 * "Write", "Null", "Restart"). NewBridge only points a bridge at the host, Connect also logs it
 * in, and Insert loads records through AS_ApplyUpdates.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace ComServiceBridge.Tests
{
    /// <summary>
    /// Each test drives AppServerComBridge as the COM client does, against the stand-in app server
    /// opened in this process on a loopback port.
    /// </summary>
    public class AppServerComBridgeTests : IDisposable
    {
        /// <summary>
        /// Kept after the constructor so the restart test can reopen the host at the same address.
        /// </summary>
        private int port;
        private System.ServiceModel.ServiceHost host;

        public AppServerComBridgeTests()
        {
            // Port 0 lets the operating system choose a free port, which is read back and released
            // so the service host can bind it.
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            this.port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // "QuadeVik" must match the service name NewBridge passes to Set_Appserver, and
            // ProgramLogin on the service accepts only "admin" with "secret".
            this.host = AppServer.AppServerService.Open(this.port, "QuadeVik", "admin", "secret");
        }

        public void Dispose()
        {
            // Closes whichever host is current, including the one the restart test reopens.
            this.host.Close();
        }

        private AppServerComBridge NewBridge()
        {
            AppServerComBridge bridge = new AppServerComBridge();
            bridge.Set_Appserver("localhost:" + this.port, "QuadeVik");
            return bridge;
        }

        private AppServerComBridge Connect()
        {
            AppServerComBridge bridge = this.NewBridge();
            object dataOut;
            string error;
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "admin", "secret" }, out dataOut, out error));
            return bridge;
        }

        /// <summary>
        /// The service splits the records on '\n' and drops empty entries, so "a\nb\nc" adds three
        /// records, creating the provider if it is new.
        /// </summary>
        private static void Insert(AppServerComBridge bridge, string provider, string records)
        {
            int errorCount;
            object ownerData = "";
            // The service's AS_ApplyUpdates returns null, and the test expects that to reach the
            // caller as DBNull.Value.
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates(provider, records, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void ConnectsAndLogsIn()
        {
            AppServerComBridge bridge = this.NewBridge();
            object dataOut;
            string error;
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "admin", "secret" }, out dataOut, out error));
            // On success the service returns the logged-in user as the only element of pDataOUT.
            Assert.Equal(new object[] { "admin" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void FailedLoginReturnsOneWithTheServersError()
        {
            AppServerComBridge bridge = this.NewBridge();
            object dataOut;
            string error;
            Assert.Equal(1, bridge.ProgramLogin(new object[] { "admin", "wrong" }, out dataOut, out error));
            Assert.Equal("Usuario o clave incorrectos", error);
        }

        [Fact]
        public void ReadsProviderData()
        {
            AppServerComBridge bridge = this.Connect();
            Insert(bridge, "Read", "a\nb\nc");
            object ownerData = "";
            object parameters = new object[] { "p" };
            int recsOut;
            // Contains rather than Equal, since providers written by other tests stay in the
            // static dictionary and are joined into the same '\n'-separated list.
            Assert.Contains("Read", ((string)bridge.AS_GetProviderNames()).Split('\n'));
            // AS_GetParams on the service returns the record count: 3 for "a", "b" and "c".
            Assert.Equal(3, bridge.AS_GetParams("Read", ref ownerData));
            // Count 2 takes the first two records, joined as "a\nb", and RecsOut reports 2.
            Assert.Equal("a\nb", bridge.AS_GetRecords("Read", 2, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            // Row is a zero-based index into the records, so 1 gives "b".
            Assert.Equal("b", bridge.AS_RowRequest("Read", 1, 0, ref ownerData));
            // The service returns every record containing Data[0]; only "c" contains "c".
            Assert.Equal("c", bridge.AS_DataRequest("Read", new object[] { "c" }));
        }

        [Fact]
        public void WritesProviderData()
        {
            AppServerComBridge bridge = this.Connect();
            Insert(bridge, "Write", "a\nb");
            object ownerData = "";
            object parameters = "";
            int recsOut;
            // "DELETE" is the only command the service accepts; it empties the provider but keeps
            // it, so later reads do not fault.
            bridge.AS_Execute("Write", "DELETE", ref parameters, ref ownerData);
            // A negative Count returns all records; with none left the joined string is "" and
            // RecsOut is 0.
            Assert.Equal("", bridge.AS_GetRecords("Write", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal(0, recsOut);
        }

        [Fact]
        public void ConvertsDBNullInputs()
        {
            AppServerComBridge bridge = this.Connect();
            Insert(bridge, "Null", "a\nb");
            object ownerData = "";
            object parameters = DBNull.Value;
            object dataOut;
            int recsOut;
            Assert.Equal("a\nb", bridge.AS_GetRecords("Null", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            // A DBNull.Value passed by reference comes back as "".
            Assert.Equal("", parameters);
            // Generic below shows that DBNull.Value reaches the service as { "" }. Every string
            // contains "", so the filter keeps both records.
            Assert.Equal("a\nb", bridge.AS_DataRequest("Null", DBNull.Value));
            // The service's Generic echoes its input and returns its length, so 1 and { "" } show
            // what the bridge sent for DBNull.Value.
            Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void RunsGeneric()
        {
            object dataOut;
            Assert.Equal(2, this.Connect().Generic(new object[] { "tipo", "x" }, out dataOut));
            Assert.Equal(new object[] { "tipo", "x" }, dataOut);
        }

        [Fact]
        public void ReadsTheServerDate()
        {
            // The service answers with DateTime.Now in this same process, so a one-minute window
            // on either side is enough.
            Assert.InRange(this.Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void FindsProgramPathsAfterUpdatingOutputs()
        {
            AppServerComBridge bridge = this.Connect();
            object dataOut;
            // Outputs are kept per service instance, and the instance lives for one session, so
            // the mark below depends on using this same bridge.
            bridge.ActualizarSalidas("P1");
            bridge.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "A", "u", out dataOut);
            // Each path is pStCodUsua, "/" and the program, and "*" is added for P1, which was
            // just updated.
            Assert.Equal(new object[] { "u/P1*", "u/P2" }, dataOut);
        }

        [Fact]
        public void GeneratesRMTForTheAssignedCompany()
        {
            AppServerComBridge bridge = this.Connect();
            // Without a company assigned in this session GenerarRMT faults; with one it returns
            // the input length, 2.
            bridge.AsignaEmpresa(new object[] { "E1" });
            Assert.Equal(2, bridge.GenerarRMT(new object[] { "a", "b" }));
        }

        [Fact]
        public void RunsSQL()
        {
            object dataOut;
            string error;
            // The service echoes the input and reports code 0 with an empty error.
            Assert.Equal(0, this.Connect().EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void SendsEmail()
        {
            object dataOut;
            string error;
            Assert.Equal(0, this.Connect().EnviaEmail(new object[] { "a@b.c", "asunto", "texto" }, out dataOut, out error));
            // The returned count is static and grows with every mail sent in the process, so only
            // its type is checked.
            Assert.IsType<int>(((object[])dataOut)[0]);
        }

        [Fact]
        public void ServiceFaultReachesTheCallerWithItsMessage()
        {
            AppServerComBridge bridge = this.Connect();
            object ownerData = "";
            object parameters = "";
            int recsOut;
            // The service throws a FaultException for an unknown provider, and the caller is
            // expected to get a COMException carrying the same text.
            COMException e = Assert.Throws<COMException>(() => bridge.AS_GetRecords("Missing", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal("Proveedor desconocido: Missing", e.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            AppServerComBridge bridge = this.Connect();
            bridge.Dispose();
            // A call after Dispose is expected to fail as a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => bridge.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void DisposeOfAFaultedChannelDoesNotThrow()
        {
            AppServerComBridge bridge = this.Connect();
            // Mono's client channel never faults by itself: fault the channel behind the proxy as WCF does on a lost session.
            System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // Reads the bridge's private field "com", takes the RealProxy behind it and reads that
            // proxy's private field "channel".
            object proxy = System.Runtime.Remoting.RemotingServices.GetRealProxy(typeof(AppServerComBridge).GetField("com", hidden).GetValue(bridge));
            object channel = proxy.GetType().GetField("channel", hidden).GetValue(proxy);
            // Fault is protected on CommunicationObject, so it is invoked by reflection.
            typeof(System.ServiceModel.Channels.CommunicationObject).GetMethod("Fault", hidden).Invoke(channel, null);
            Assert.Equal(System.ServiceModel.CommunicationState.Faulted, ((System.ServiceModel.ICommunicationObject)channel).State);
            // Dispose must close the faulted channel without throwing, since any exception here
            // fails the test.
            bridge.Dispose();
            Assert.Equal(System.ServiceModel.CommunicationState.Closed, ((System.ServiceModel.ICommunicationObject)channel).State);
        }

        [Fact]
        public void AfterServerRestartSomeCallsReconnectAndOthersFail()
        {
            // Four separately logged-in bridges, one per call checked after the restart.
            AppServerComBridge records = this.Connect();
            AppServerComBridge sql = this.Connect();
            AppServerComBridge execute = this.Connect();
            AppServerComBridge generic = this.Connect();
            Insert(records, "Restart", "a");
            // Reopening on the same port and service leaves the providers, including "Restart", in
            // the static dictionary. New sessions start with no logged-in user, so CheckLogin
            // faults unless the bridge logs in again.
            this.host.Close();
            this.host = AppServer.AppServerService.Open(this.port, "QuadeVik", "admin", "secret");

            object ownerData = "";
            object parameters = "";
            object dataOut;
            string error;
            int recsOut;
            // Succeeding here means the bridge reached the new host with a logged-in session, and
            // the record inserted before the restart is still there.
            Assert.Equal("a", records.AS_GetRecords("Restart", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Throws<COMException>(() => execute.AS_Execute("Restart", "DELETE", ref parameters, ref ownerData));
            // Generic is expected to fail with a message ending in "por favor ingrese nuevamente".
            Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => generic.Generic(new object[] { "x" }, out dataOut)).Message);
            execute.Dispose();
            generic.Dispose();
        }
    }
}
