using System;
using AppServerBridge;

namespace Example
{
    /// <summary>
    /// Plays the COM client: creates the adapter, points it at a server, logs in and makes a few calls.
    /// Usage: Example.exe host:port service user
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var adapter = new AppServerComAdapter();
            adapter.Set_Appserver(args[0], args[1]);

            object data;
            string error;
            int login = adapter.ProgramLogin(new object[] { args[2] }, out data, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Show(data) + " " + error);

            adapter.AsignaEmpresa(new object[] { "ACME" });
            Console.WriteLine("BuscarFechaServidor: " + adapter.BuscarFechaServidor());

            int rows = adapter.EjecutarSQL(new object[] { "SELECT name FROM employees" }, out data, out error);
            Console.WriteLine("EjecutarSQL: " + rows + " " + Show(data) + " " + error);

            // AS_GetRecords takes Params and OwnerData by ref as object, so both need variables;
            // here Params wraps a two-item array.
            object parameters = new object[] { "2026", 12 };
            object owner = "example";
            int recsOut;
            object records = adapter.AS_GetRecords("Employees", -1, out recsOut, 0, "SELECT * FROM employees", ref parameters, ref owner);
            Console.WriteLine("AS_GetRecords: " + records + " (" + recsOut + " params)");

            adapter.Dispose();
        }

        private static string Show(object data)
        {
            // Arrays print as comma-joined items, so { "a", 1 } shows as "a, 1"; other values go
            // through Convert.ToString, which gives "" for null.
            return data is object[] items ? string.Join(", ", items) : Convert.ToString(data);
        }
    }
}
