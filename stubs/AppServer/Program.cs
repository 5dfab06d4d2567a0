// Stand-in for the application server, a whole program that can't be had here. It hosts one
// IAppServerService with no database, providers or SQL engine: each answer is made from the call's
// input and the session's user and company, so a caller sees what arrived.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AppServerBridge.ServiceReference;

namespace AppServerStandIn
{
    public static class Program
    {
        /// <summary>Usage: AppServer.exe port service</summary>
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1]);
            Console.WriteLine("Listening at net.tcp://localhost:" + args[0] + "/" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Start(int port, string service)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/" + service);
            host.Open();
            return host;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        private string user;
        private string company = "";

        private static void Log(string operation, object[] received)
        {
            Console.WriteLine(operation + ": " + Text(received));
        }

        private static string Text(object[] items)
        {
            return string.Join("|", items.Select(i => i is object[] a ? "[" + Text(a) + "]" : i is byte[] b ? b.Length + " bytes" : Convert.ToString(i)));
        }

        /// <summary>Logs the call and, in a logged-in session, returns the user, the company and what was received.</summary>
        private object[] Answer(string operation, params object[] received)
        {
            Log(operation, received);
            if (user == null)
            {
                throw new FaultException(operation + " needs a login: call ProgramLogin first");
            }
            return new object[] { user, company }.Concat(received).ToArray();
        }

        private static string First(object[] items)
        {
            return Convert.ToString(items.FirstOrDefault());
        }

        private static void Require(string key, string what)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new FaultException("Empty " + what);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN);
            string name = First(pDataIN);
            if (name == "")
            {
                pDataOUT = new object[0];
                pStError = "Login refused: empty user";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Answer("AsignaEmpresa", pDataIN);
            company = First(pDataIN);
        }

        public DateTime BuscarFechaServidor()
        {
            Answer("BuscarFechaServidor");
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = Answer("Generic", pDataIN);
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = Answer("EjecutarSQL", pDataIN);
            if (First(pDataIN) == "")
            {
                pDataOUT = new object[0];
                pStError = "Empty SQL text";
                return -1;
            }
            pStError = "";
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Answer("ActualizarSalidas", pStCodProg);
            Require(pStCodProg, "program code");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = Answer("BuscarPathProgramaArreglo", pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray());
            Require(First(pArrPrograma), "program code");
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Answer("GenerarRMT", pDataIN);
            Require(First(pDataIN), "program code");
            return pDataIN.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            OwnerData = Text(Answer("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string answer = Text(Answer("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData));
            RecsOut = Params.Length;
            return answer;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Text(Answer("AS_DataRequest", ProviderName, Data));
        }

        public object AS_GetProviderNames()
        {
            return Text(Answer("AS_GetProviderNames"));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Text(Answer("AS_GetParams", ProviderName, OwnerData));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Text(Answer("AS_RowRequest", ProviderName, Row, RequestType, OwnerData));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = Text(Answer("AS_Execute", ProviderName, CommandText, Params, OwnerData));
            Require(CommandText, "command text");
        }
    }
}
