/*
 * Drives ComAppServerClient end to end against an AppServerHost started on a free port, with one
 * server per test so that stored providers and sessions never carry over between tests. The tests
 * check what each call sends and gives back, how DBNull, null and ref arguments travel, and how a
 * server fault or a client-side failure surfaces as a COMException, an exception or a return
 * value. Two tests give the server a one-second idle limit to check what happens when a session is
 * dropped and the saved login is replayed.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

using AppServer;
using AppServerBridge;
using Xunit;

namespace AppServerBridge.Tests
{
    /// <summary>
    /// Each test starts the stand-in server in-process and drives ComAppServerClient as a COM
    /// caller does: Set_Appserver, ProgramLogin, then the call under test.
    /// </summary>
    public class ComAppServerClientTests
    {
        /// <summary>
        /// 2.5 s outlasts the 1-second idle limit of StartServer(1), so the server has already
        /// reset the connection when the next call comes.
        /// </summary>
        private static readonly TimeSpan PastIdle = TimeSpan.FromSeconds(2.5);

        /// <summary>
        /// Port 0 lets the system choose a free port, which AppServerHost.Port then reports. The
        /// default of 600 s keeps sessions alive for a whole test.
        /// </summary>
        private static AppServerHost StartServer(int idleSeconds = 600)
        {
            return new AppServerHost(0, TimeSpan.FromSeconds(idleSeconds));
        }

        private static ComAppServerClient Connect(AppServerHost server)
        {
            ComAppServerClient client = new ComAppServerClient();
            client.Set_Appserver("localhost", server.Port.ToString());
            return client;
        }

        /// <summary>
        /// The login result is not checked, so user "" gives a client whose login was refused; the
        /// refused-replay test relies on that.
        /// </summary>
        private static ComAppServerClient LogIn(AppServerHost server, string user = "usuario")
        {
            ComAppServerClient client = Connect(server);
            object dataOut;
            string error;
            client.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
            return client;
        }

        [Fact]
        public void ProgramLogin_AnswersUserAndRefusesEmptyUser()
        {
            using (AppServerHost server = StartServer())
            using (ComAppServerClient client = Connect(server))
            using (ComAppServerClient anonymous = Connect(server))
            {
                object dataOut;
                string error;
                Assert.Equal(0, client.ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error));
                // AppServerSession echoes the input array as the login data and leaves the error
                // empty.
                Assert.Equal(new object[] { "usuario", "clave" }, dataOut);
                Assert.Equal("", error);

                // An empty first item is refused with 1, an empty out array and the error text.
                Assert.Equal(1, anonymous.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
                Assert.Equal("Usuario no informado", error);
                Assert.Empty((object[])dataOut);
            }
        }

        [Fact]
        public void ApplyUpdates_StoresDeltaForGetRecordsAndGetProviderNames()
        {
            using (AppServerHost server = StartServer())
            using (ComAppServerClient client = LogIn(server))
            {
                object delta = new object[] { "CODIGO", 1, "NOMBRE", "Empresa uno" };
                object ownerData = null;
                int errorCount;
                // AppServerSession returns null here, which reaches the caller as DBNull.Value.
                Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("EMPRESAS", delta, 0, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);

                int recsOut;
                object parameters = new object[] { "P" };
                Assert.Equal(delta, client.AS_GetRecords("EMPRESAS", -1, out recsOut, 0, "", ref parameters, ref ownerData));
                Assert.Equal(1, recsOut);
                // AppServerSession does not change Params, yet "" comes back here whether ["P"] or
                // DBNull was sent, so the empty string comes from the client side.
                Assert.Equal("", parameters);
                // Names are comma-joined in ordinal order; with one stored provider that is just
                // its name.
                Assert.Equal("EMPRESAS", client.AS_GetProviderNames());
            }
        }

        [Fact]
        public void GetRecords_SendsNullCommandAndDBNullParamsAndGivesBackEmptyParams()
        {
            using (AppServerHost server = StartServer())
            using (ComAppServerClient client = LogIn(server))
            {
                int recsOut;
                object parameters = DBNull.Value;
                object ownerData = null;
                // An unknown provider gives null data and RecsOut 0 through TryGetValue. A null
                // CommandText and DBNull Params must still serialise.
                Assert.Null(client.AS_GetRecords("NINGUNO", -1, out recsOut, 0, null, ref parameters, ref ownerData));
                Assert.Equal(0, recsOut);
                Assert.Equal("", parameters);
            }
        }

        [Fact]
        public void DataRequest_ReturnsArrayAndSendsDBNullAsEmptyString()
        {
            using (AppServerHost server = StartServer())
            using (ComAppServerClient client = LogIn(server))
            {
                Assert.Equal(new object[] { "CONTEXTO", 7 }, client.AS_DataRequest("EMPRESAS", new object[] { "CONTEXTO", 7 }));
                // DBNull sent as Data arrives as the one-item array { "" }, which the server
                // echoes. A string instead of an array is rejected later in this class.
                Assert.Equal(new object[] { "" }, client.AS_DataRequest("EMPRESAS", DBNull.Value));
            }
        }

        [Fact]
        public void GetParamsRowRequestAndExecute_ReturnWhatTheServerComputes()
        {
            using (AppServerHost server = StartServer())
            using (ComAppServerClient client = LogIn(server))
            {
                object ownerData = null;
                Assert.Equal(new object[] { "EMPRESAS" }, client.AS_GetParams("EMPRESAS", ref ownerData));
                Assert.Equal(new object[] { 1, "Empresa uno" }, client.AS_RowRequest("EMPRESAS", new object[] { 1, "Empresa uno" }, 0, ref ownerData));

                object parameters = null;
                // AS_Execute on the server writes CommandText into Params, which shows a ref
                // argument making the round trip from a null start.
                client.AS_Execute("EMPRESAS", "DELETE FROM EMPRESAS WHERE CODIGO = @CODIGO", ref parameters, ref ownerData);
                Assert.Equal("DELETE FROM EMPRESAS WHERE CODIGO = @CODIGO", parameters);
            }
        }

        [Fact]
        public void GenericAndArrayMethods_ReturnTheirResults()
        {
            using (AppServerHost server = StartServer())
            using (ComAppServerClient client = LogIn(server))
            {
                object dataOut;
                Assert.Equal(2, client.Generic(new object[] { "A", 2 }, out dataOut));
                Assert.Equal(new object[] { "A", 2 }, dataOut);
                // Generic returns the array length; DBNull becomes { "" }, so the count is 1 and
                // dataOut echoes that array.
                Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);

                // The server appends the three strings to the program array, so one item plus
                // three gives four.
                client.BuscarPathProgramaArreglo(new object[] { "PROG" }, "PARAMS", "TIPO", "COD", out dataOut);
                Assert.Equal(new object[] { "PROG", "PARAMS", "TIPO", "COD" }, dataOut);

                Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));

                string error;
                object[] sql = { "SELECT NOMBRE FROM EMPRESAS WHERE CODIGO = @CODIGO", 1 };
                Assert.Equal(0, client.EjecutarSQL(sql, out dataOut, out error));
                Assert.Equal(sql, dataOut);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServerDate()
        {
            using (AppServerHost server = StartServer())
            using (ComAppServerClient client = LogIn(server))
            {
                // A minute on either side tolerates the time between the server reading its clock
                // and the assertion; both run on the same machine.
                Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresa_SucceedAfterLogin()
        {
            using (AppServerHost server = StartServer())
            using (ComAppServerClient client = LogIn(server))
            {
                // On the server these void calls only check the login, so the test passes if
                // neither throws.
                client.ActualizarSalidas("PROG");
                client.AsignaEmpresa(new object[] { 1 });
            }
        }

        [Fact]
        public void Dispose_ClosesTheChannelAndTakesANeverConnectedClient()
        {
            using (AppServerHost server = StartServer())
            {
                ComAppServerClient client = LogIn(server);
                client.Set_Appserver("localhost", server.Port.ToString());
                object dataOut;
                string error;
                client.ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error);
                // Only connections whose remote port is the server's are counted, which are the
                // client ends. Exactly one must be established after the second Set_Appserver and
                // login, so the first connection must not be left open.
                Assert.Single(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(),
                    c => c.RemoteEndPoint.Port == server.Port && c.State == TcpState.Established);
                client.Dispose();
                COMException ex = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
                // The message starts with the exception type name, as Exception.ToString gives, so
                // the client passes the whole exception text rather than only its message.
                Assert.StartsWith("System.ObjectDisposedException", ex.Message);
            }
            // Disposing a client that never called Set_Appserver must not throw.
            new ComAppServerClient().Dispose();
        }

        [Fact]
        public void CallBeforeLogin_ServerFaultBecomesCOMException()
        {
            using (AppServerHost server = StartServer())
            using (ComAppServerClient client = Connect(server))
            {
                COMException ex = Assert.Throws<COMException>(() => client.AS_GetProviderNames());
                // AppServerSession throws InvalidOperationException before login. Its message
                // travels as the SOAP fault reason and becomes the COMException message unchanged.
                Assert.Equal("Sesion no iniciada", ex.Message);
            }
        }

        [Fact]
        public void DroppedSession_ReconnectsWithSavedLoginWhereTheCodeRetries()
        {
            // With a 1-second idle limit and a 2.5-second sleep, the server resets all three
            // sessions before their next call. records and sql must reconnect, log in again and
            // succeed, while generic must fail with the idle message.
            using (AppServerHost server = StartServer(1))
            using (ComAppServerClient records = LogIn(server))
            using (ComAppServerClient sql = LogIn(server))
            using (ComAppServerClient generic = LogIn(server))
            {
                object delta = new object[] { "CODIGO", 1 };
                object ownerData = null;
                int count;
                records.AS_ApplyUpdates("EMPRESAS", delta, 0, out count, ref ownerData);
                Thread.Sleep(PastIdle);

                object parameters = "";
                // The provider store belongs to AppServerHost and is shared by every session, so
                // the delta applied before the drop is still found on the new session.
                Assert.Equal(delta, records.AS_GetRecords("EMPRESAS", -1, out count, 0, "", ref parameters, ref ownerData));

                object dataOut;
                string error;
                // This client logged in but made no call before the sleep, so its first call must
                // reconnect at once.
                Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1" }, dataOut);

                // Generic is not retried by the client, so the dropped session surfaces as a
                // COMException carrying the idle message.
                COMException ex = Assert.Throws<COMException>(() => generic.Generic(new object[] { "A" }, out dataOut));
                Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            }
        }

        [Fact]
        public void DroppedSession_ReplayedLoginRefusedBecomesCOMException()
        {
            using (AppServerHost server = StartServer(1))
            using (ComAppServerClient client = LogIn(server, ""))
            {
                Thread.Sleep(PastIdle);
                int recsOut;
                object parameters = "";
                object ownerData = null;
                // The saved login has an empty user, so replaying it after the drop is refused
                // again and the server's error text becomes the COMException message.
                COMException ex = Assert.Throws<COMException>(() => client.AS_GetRecords("EMPRESAS", -1, out recsOut, 0, "", ref parameters, ref ownerData));
                Assert.Equal("Usuario no informado", ex.Message);
            }
        }

        [Fact]
        public void ProgramLogin_WithNoServerReturnsZeroAndTheErrorText()
        {
            // Binding port 0 and stopping at once yields a port that most likely has no listener,
            // so the connection is refused.
            TcpListener unused = new TcpListener(IPAddress.Loopback, 0);
            unused.Start();
            int port = ((IPEndPoint)unused.LocalEndpoint).Port;
            unused.Stop();

            using (ComAppServerClient client = new ComAppServerClient())
            {
                client.Set_Appserver("localhost", port.ToString());
                object dataOut;
                string error;
                // With no server the login returns 0, not 1, sets dataOut to the integer 0 and
                // puts the failure text in error.
                Assert.Equal(0, client.ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error));
                Assert.Equal(0, dataOut);
                Assert.False(string.IsNullOrEmpty(error));
            }
        }

        [Fact]
        public void WrongInputTypes_CastFailsOutsideOrInsideTheTry()
        {
            using (AppServerHost server = StartServer())
            using (ComAppServerClient client = LogIn(server))
            {
                // A string where an array is expected throws InvalidCastException straight out of
                // AS_DataRequest. The same cast in BuscarPathProgramaArreglo comes back wrapped in
                // a COMException whose text starts with the exception type.
                Assert.Throws<InvalidCastException>(() => client.AS_DataRequest("EMPRESAS", "CONTEXTO"));

                object dataOut;
                COMException ex = Assert.Throws<COMException>(() => client.BuscarPathProgramaArreglo("PROG", "", "", "", out dataOut));
                Assert.StartsWith("System.InvalidCastException", ex.Message);
            }
        }
    }
}
