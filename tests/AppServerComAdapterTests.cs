using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServerBridge;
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
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = Program.Start(port, Service);
            adapter.Set_Appserver("localhost:" + port, Service);
        }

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
    }
}
