/*
 * Logs in to the application server through ComAppServerClient, then runs one call of each kind
 * and prints every result: the server date, storing and reading back one provider's data, the
 * provider list and a parameterised SQL statement. A refused login prints the error and ends with
 * exit code 1. Any other login result goes on to the calls, which all use the same client inside
 * one using block.
 */
using System;

using AppServerBridge;

namespace Example
{
    /// <summary>
    /// Does what a COM caller does: arguments are host, port, user and password.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (ComAppServerClient client = new ComAppServerClient())
            {
                // args must hold at least four items: args[0] and args[1] here and args[2] and
                // args[3] in the login, or indexing throws IndexOutOfRangeException.
                client.Set_Appserver(args[0], args[1]);

                object dataOut;
                string error;
                int login = client.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + Show(dataOut));
                // Only 1 ends the run. AppServerSession answers 1 for an empty user, while a login
                // that cannot reach the server returns 0 with the error text, as the tests show,
                // so the calls below still run in that case.
                if (login == 1)
                {
                    Console.WriteLine(error);
                    return 1;
                }

                Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());

                int errorCount;
                object ownerData = null;
                // A flat name/value array. AppServerSession stores it whole under EMPRESAS, so
                // AS_GetRecords below gives back this same array.
                object delta = new object[] { "CODIGO", 1, "NOMBRE", "Empresa uno" };
                object errors = client.AS_ApplyUpdates("EMPRESAS", delta, 0, out errorCount, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: " + Show(errors) + ", ErrorCount " + errorCount);

                Console.WriteLine("AS_GetProviderNames: " + client.AS_GetProviderNames());

                int recsOut;
                object parameters = DBNull.Value;
                object records = client.AS_GetRecords("EMPRESAS", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + Show(records) + ", RecsOut " + recsOut);

                object[] sql = { "UPDATE EMPRESAS SET NOMBRE = @NOMBRE WHERE CODIGO = @CODIGO", "Empresa uno", 1 };
                int result = client.EjecutarSQL(sql, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + result + " " + Show(dataOut) + " '" + error + "'");
            }
            return 0;
        }

        /// <summary>
        /// Prints arrays recursively, so { "A", new object[] { 1 } } gives [A, [1]]. DBNull is
        /// named because Convert.ToString gives an empty string for it.
        /// </summary>
        private static string Show(object value)
        {
            object[] items = value as object[];
            if (items != null)
                return "[" + string.Join(", ", Array.ConvertAll(items, Show)) + "]";
            return value is DBNull ? "DBNull" : Convert.ToString(value);
        }
    }
}
