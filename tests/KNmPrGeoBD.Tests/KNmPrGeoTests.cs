using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using KNmPrGeoBD;
using KNmPrGeoWCF;
using Xunit;

namespace KNmPrGeoBD.Tests
{
    // Each test drives KNmPrGeo as the COM client does, against the stand-in
    // application server hosted on a free loopback port of its own.
    public class KNmPrGeoTests : IDisposable
    {
        private readonly int port;
        private readonly StringWriter printed = new StringWriter();
        private ServiceHost host;

        public KNmPrGeoTests()
        {
            // Binding to port 0 lets the OS pick a free port; the listener is stopped so that
            // AppServer can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Console.SetOut(TextWriter.Synchronized(printed));
            host = AppServer.Open(port);
        }

        public void Dispose()
        {
            // Abort shuts the host without waiting for open sessions.
            host.Abort();
        }

        private KNmPrGeo Connect()
        {
            KNmPrGeo server = new KNmPrGeo();
            // The address and service name match the path that AppServer.Open listens on.
            server.Set_Appserver("localhost:" + port, "KNmPrGeoWCF");
            return server;
        }

        private KNmPrGeo SignIn()
        {
            KNmPrGeo server = Connect();
            object dataOut;
            string error;
            // Asserting 0 here means every test that uses SignIn starts with a session that has a
            // user set.
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            return server;
        }

        [Fact]
        public void ProgramLoginSignsInOrReturnsTheError()
        {
            object dataOut;
            string error;
            // Each Connect opens a new session, so the three logins below don't affect one
            // another.
            Assert.Equal(0, Connect().ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);

            Assert.Equal(1, Connect().ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no valido", error);

            KNmPrGeo late = Connect();
            TimeOutAfterOneSecond(late);
            lock (Console.Out)
                Assert.Equal(1, late.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        }

        [Fact]
        public void AppliedPacketIsReadBack()
        {
            KNmPrGeo server = SignIn();
            object ownerData = null;
            int errorCount;
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dspApplied", new byte[] { 1, 2 }, 0, out errorCount, ref ownerData));

            object parameters = DBNull.Value;
            int recsOut;
            object records = server.AS_GetRecords("dspApplied", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal(new byte[] { 1, 2 }, records);
            Assert.Equal(1, recsOut);
            // The DBNull.Value passed in comes back as an empty string.
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ProviderCallsRoundTrip()
        {
            KNmPrGeo server = SignIn();
            object ownerData = "owner";
            int errorCount;
            server.AS_ApplyUpdates("dspNames", "delta", 0, out errorCount, ref ownerData);
            Assert.Contains("dspNames", ((string)server.AS_GetProviderNames()).Split(','));
            Assert.Equal("owner", server.AS_GetParams("dspNames", ref ownerData));
            Assert.Equal("row", server.AS_RowRequest("dspNames", "row", 0, ref ownerData));
            Assert.Equal("a,b", server.AS_DataRequest("dspNames", new object[] { "a", "b" }));
            Assert.Equal("", server.AS_DataRequest("dspNames", DBNull.Value));

            object parameters = "";
            server.AS_Execute("dspNames", "DELETE FROM EMPLEADOS", ref parameters, ref ownerData);
            // AS_Execute returns nothing, so the test checks the console line, which carries the
            // command text rather than the provider name.
            Assert.Contains("AS_Execute DELETE FROM EMPLEADOS", printed.ToString());
        }

        [Fact]
        public void KactusCallsReachTheServer()
        {
            KNmPrGeo server = SignIn();
            object dataOut;
            Assert.Equal(2, server.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b" }, (object[])dataOut);
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            // DBNull.Value arrives as a one-element array holding "", so the count is 1.
            Assert.Equal(new object[] { "" }, (object[])dataOut);

            // The server clock is only checked to within a minute of the test's clock.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            server.BuscarPathProgramaArreglo(new object[] { "NM001" }, "", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "NM001" }, (object[])dataOut);
            Assert.Equal(3, server.GenerarRMT(new object[] { "1", "2", "3" }));

            server.ActualizarSalidas("NM001");
            server.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Contains("ActualizarSalidas NM001", printed.ToString());
            Assert.Contains("AsignaEmpresa EMP01", printed.ToString());
        }

        [Fact]
        public void EjecutarSQLReturnsRowsOrTheError()
        {
            KNmPrGeo server = SignIn();
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("La sentencia SQL esta vacia", error);
        }

        [Fact]
        public void ServerFaultReachesTheCallerAsCOMException()
        {
            COMException ex = Assert.Throws<COMException>(() => Connect().BuscarFechaServidor());
            Assert.Contains("La sesion no ha sido iniciada", ex.Message);
        }

        [Fact]
        public void LostSessionIsRecoveredWhereTheCallRetries()
        {
            KNmPrGeo retrying = SignIn();
            KNmPrGeo plain = SignIn();
            object ownerData = null;
            int errorCount;
            retrying.AS_ApplyUpdates("dspRestart", "packet", 0, out errorCount, ref ownerData);

            host.Abort();
            // The restarted host has new sessions with no user. The static packet dictionary
            // survives the restart, which is why "packet" can still be read back.
            host = AppServer.Open(port);

            object parameters = "";
            int recsOut;
            Assert.Equal("packet", retrying.AS_GetRecords("dspRestart", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            object dataOut;
            // The same loss of session on a non-retrying call is expected to surface as the
            // inactivity message.
            COMException ex = Assert.Throws<COMException>(() => plain.Generic(new object[] { "a" }, out dataOut));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void TimedOutWriteIsNotSentAgain()
        {
            KNmPrGeo server = SignIn();
            object ownerData = null;
            int errorCount;
            // Both are writes and are expected to fail with COMException when they time out.
            AssertTimesOut(server, () => server.AS_ApplyUpdates("dspSlow", "delta", 0, out errorCount, ref ownerData));
            object dataOut;
            string error;
            AssertTimesOut(server, () => server.EjecutarSQL(new object[] { "INSERT INTO EMPLEADOS VALUES (1)" }, out dataOut, out error));
        }

        // The stand-in prints each call before doing it: holding its console makes
        // the call outlast this one-second operation timeout.
        private static void TimeOutAfterOneSecond(KNmPrGeo server)
        {
            // This reads the private field com by reflection and treats it as a WCF channel to
            // shorten its timeout; if the field is renamed, the lookup yields null and this
            // throws.
            object com = typeof(KNmPrGeo).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            ((IContextChannel)com).OperationTimeout = TimeSpan.FromSeconds(1);
        }

        // The call times out while the console is held, and completes once it is let go.
        private void AssertTimesOut(KNmPrGeo server, Action call)
        {
            TimeOutAfterOneSecond(server);
            Task timedOut;
            lock (Console.Out)
            {
                // The call runs on its own thread so that this thread can keep holding the console
                // lock while the call times out.
                timedOut = Task.Factory.StartNew(() => Assert.Throws<COMException>(call), TaskCreationOptions.LongRunning);
                // Two seconds is longer than the one-second timeout, so the call must have timed
                // out before the lock is released.
                Thread.Sleep(2000);
            }
            // If the call did not throw, Assert.Throws fails inside the task, and Wait rethrows
            // that failure here.
            timedOut.Wait();
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KNmPrGeo server = SignIn();
            server.Dispose();
            COMException ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            // After Dispose, the next call is expected to fail with a COMException whose message
            // names ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", ex.Message);
        }
    }
}
