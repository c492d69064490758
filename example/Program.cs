// Does the COM caller's part (there is no COM under Mono, so it news the class): creates KNmDindu and drives it against the application server.
// Arguments: host port user password [items of Generic...]
using System;
using System.Linq;

namespace Example
{
    public static class Program
    {
        private static string Show(object value)
        {
            var items = value as object[];
            return items == null ? Convert.ToString(value) : "{" + string.Join(", ", items) + "}";
        }

        public static int Main(string[] args)
        {
            var server = new KNmDinduBD.KNmDindu();
            server.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Show(dataOut) + " '" + error + "'");
            if (login == 1)
            {
                Console.WriteLine("Login refused: " + error);
                server.Dispose();
                return 1;
            }

            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            object items = args.Skip(4).ToArray<object>();
            int count = server.Generic(items, out dataOut);
            Console.WriteLine("Generic: " + count + " " + Show(dataOut));
            Console.WriteLine("AS_GetProviderNames: " + Show(server.AS_GetProviderNames()));
            server.Dispose();
            return 0;
        }
    }
}
