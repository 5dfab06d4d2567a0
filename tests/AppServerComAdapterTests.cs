using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServerStandIn;
using Xunit;

namespace AppServerBridge.Tests
{
    /// <summary>
    /// Each test hosts the stand-in app server in this process on a port of its own and calls it
    /// through AppServerComAdapter as a COM client would.
    /// </summary>
    public class AppServerComAdapterTests : IDisposable
    {
        private const string Service = "AppServerService";
        private readonly int port;
        private ServiceHost host;
        private readonly AppServerComAdapter adapter = new AppServerComAdapter();

        public AppServerComAdapterTests()
        {
            // Binding to port 0 makes the OS pick a free port; the listener is stopped so the host
            // can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = Program.Start(port, Service);
            adapter.Set_Appserver("localhost:" + port, Service);
        }

        /// <summary>
        /// The adapter is disposed before the host is aborted, so its session ends while the server
        /// is still up.
        /// </summary>
        public void Dispose()
        {
            adapter.Dispose();
            host.Abort();
        }

        private int Login(object user, out object data, out string error)
        {
            return adapter.ProgramLogin(new object[] { user }, out data, out error);
        }

        private void Login()
        {
            Login("ana", out _, out _);
        }

        [Fact]
        public void LoginReturnsTheServersData()
        {
            Assert.Equal(0, Login("ana", out object data, out string error));
            Assert.Equal(new object[] { "ana" }, data);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProviderReadsReachTheServerAndBringBackItsAnswers()
        {
            Login();
            // Text of { "ana", "" } with nothing received gives "ana|", because the company is
            // still empty.
            Assert.Equal("ana|", adapter.AS_GetProviderNames());
            object owner = "o";
            Assert.Equal("ana||P|o", adapter.AS_GetParams("P", ref owner));
            Assert.Equal("ana||P|row|2|o", adapter.AS_RowRequest("P", "row", 2, ref owner));
            Assert.Equal("ana||P|[a|b]", adapter.AS_DataRequest("P", new object[] { "a", "b" }));
            object parameters = DBNull.Value;
            object records = adapter.AS_GetRecords("P", 5, out int recsOut, 0, null, ref parameters, ref owner);
            Assert.Equal("ana||P|5|0||[]|o", records);
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ProviderWritesReachTheServer()
        {
            Login();
            object owner = "o";
            Assert.Equal(DBNull.Value, adapter.AS_ApplyUpdates("P", new byte[3], 1, out int errors, ref owner));
            Assert.Equal(0, errors);
            Assert.Equal("ana||P|3 bytes|1|o", owner);
            object parameters = "x";
            // AS_Execute's Params is a plain object, so "x" shows without brackets, and the
            // previous owner text is nested inside the new one.
            adapter.AS_Execute("P", "UPDATE t", ref parameters, ref owner);
            Assert.Equal("ana||P|UPDATE t|x|ana||P|3 bytes|1|o", owner);
        }

        [Fact]
        public void GenericSendsItsItemsAndReturnsTheServers()
        {
            Login();
            Assert.Equal(2, adapter.Generic(new object[] { "a", 1 }, out object data));
            Assert.Equal(new object[] { "ana", "", "a", 1 }, data);
            // DBNull as the input becomes a one-item array, so Generic returns a length of 1, and
            // the item comes back as "".
            Assert.Equal(1, adapter.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "ana", "", "" }, data);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersDate()
        {
            Login();
            Assert.InRange(adapter.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AsignaEmpresaSetsTheSessionsCompany()
        {
            Login();
            adapter.AsignaEmpresa(new object[] { "ACME" });
            // With no input items, Generic's data is just the session's user and company.
            adapter.Generic(new object[0], out object data);
            Assert.Equal(new object[] { "ana", "ACME" }, data);
        }

        [Fact]
        public void ProgramCallsReachTheServerWithTheirInput()
        {
            Login();
            adapter.ActualizarSalidas("PRG");
            Assert.Contains("Empty program code", Assert.Throws<COMException>(() => adapter.ActualizarSalidas("")).Message);
            Assert.Equal(2, adapter.GenerarRMT(new object[] { "PRG", "x" }));
            adapter.BuscarPathProgramaArreglo(new object[] { "PRG" }, "p", "t", "u", out object data);
            Assert.Equal(new object[] { "ana", "", "PRG", "p", "t", "u" }, data);
        }

        [Fact]
        public void EjecutarSQLReturnsResultDataAndError()
        {
            Login();
            Assert.Equal(1, adapter.EjecutarSQL(new object[] { "SELECT 1" }, out object data, out string error));
            Assert.Equal(new object[] { "ana", "", "SELECT 1" }, data);
            Assert.Equal("", error);
            Assert.Equal(-1, adapter.EjecutarSQL(new object[] { "" }, out data, out error));
            Assert.Equal("Empty SQL text", error);
        }

        [Fact]
        public void DisposeEndsTheSession()
        {
            Login();
            adapter.Dispose();
            // Once disposed, the adapter's calls end in a COMException.
            Assert.Throws<COMException>(() => adapter.Generic(new object[0], out _));
        }

        [Fact]
        public void RefusedLoginReturnsOneWithTheServersText()
        {
            Assert.Equal(1, Login("", out _, out string error));
            Assert.Equal("Login refused: empty user", error);
        }

        [Fact]
        public void ServerFaultBecomesComException()
        {
            var ex = Assert.Throws<COMException>(() => adapter.BuscarFechaServidor());
            Assert.Contains("needs a login", ex.Message);
        }

        [Fact]
        public void LostSessionReconnectsAndReplaysTheLogin()
        {
            Login();
            // Reads the adapter's private channel field so the test can check below that the lost
            // channel gets closed.
            var lostChannel = (ICommunicationObject)typeof(AppServerComAdapter).GetField("service", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(adapter);
            RestartHost();
            // The restarted host holds no user, so the expected "ana" shows that the adapter
            // reconnected and replayed ProgramLogin before retrying the call.
            Assert.Equal(1, adapter.EjecutarSQL(new object[] { "SELECT 1" }, out object data, out _));
            Assert.Equal(new object[] { "ana", "", "SELECT 1" }, data);
            Assert.Equal(CommunicationState.Closed, lostChannel.State);
            RestartHost();
            object parameters = "x", owner = "o";
            // A single "x" as Params is sent as a one-item array, shown as "[x]".
            Assert.Equal("ana||P|0|0|C|[x]|o", adapter.AS_GetRecords("P", 0, out _, 0, "C", ref parameters, ref owner));
            RestartHost();
            // The third restart is expected to end in a COMException carrying this text instead of
            // another replay.
            var ex = Assert.Throws<COMException>(() => adapter.Generic(new object[0], out _));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        private void RestartHost()
        {
            // Abort drops every open session; restarting on the same port lets the adapter reach
            // the new host at the same address.
            host.Abort();
            host = Program.Start(port, Service);
        }
    }
}
