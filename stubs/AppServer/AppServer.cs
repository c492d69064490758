// Stand-in for the application server, which can't be had here: it hosts IKNmDinduWCF over
// net.tcp and answers each call from what it was sent and from its session, with no business
// rules and no database.
using System;
using System.Linq;
using System.ServiceModel;
using KNmDinduBD.ServiceReference;

namespace AppServer
{
    // Mono sends a FaultException's message to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerStub : IKNmDinduWCF
    {
        private static readonly string[] Providers = { "dspEmpleados", "dspEmpresas", "dspProgramas" };
        private string usuario;
        private string empresa;
        private string programa;

        public static ServiceHost Host(int port)
        {
            var host = new ServiceHost(typeof(AppServerStub));
            host.AddServiceEndpoint(typeof(IKNmDinduWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKNmDinduWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            var host = Host(int.Parse(args[0]));
            Console.WriteLine("Application server stand-in listening on net.tcp://localhost:" + args[0] + "/IKNmDinduWCF");
            Console.In.ReadToEnd();
            host.Close();
        }

        private static string Show(object value)
        {
            var items = value as object[];
            return value == null ? "null" : items == null ? Convert.ToString(value) : "{" + string.Join(", ", items) + "}";
        }

        // Logs the call and refuses it when the session has not logged in.
        private void Call(string operation, params object[] sent)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", sent.Select(Show)) + ")");
            if (usuario == null)
            {
                throw new FaultException(operation + ": la sesion no ha hecho ProgramLogin");
            }
        }

        private static void Provider(string name)
        {
            if (!Providers.Contains(name))
            {
                throw new FaultException("Proveedor desconocido: " + name);
            }
        }

        // The items that were sent, followed by what the session keeps.
        private object[] Answer(object[] items)
        {
            return items.Concat(new object[] { "usuario=" + usuario, "empresa=" + empresa, "programa=" + programa }).ToArray();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Provider(ProviderName);
            ErrorCount = 0;
            OwnerData = ProviderName + ":" + Show(OwnerData);
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Provider(ProviderName);
            // One record for each parameter sent; a negative Count asks for all of them.
            RecsOut = Count < 0 ? Params.Length : Math.Min(Count, Params.Length);
            OwnerData = ProviderName + ":" + Show(OwnerData);
            return ProviderName + "|" + Show(CommandText) + "|" + string.Join(",", Params.Take(RecsOut));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            Provider(ProviderName);
            return ProviderName + "|" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", Providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            Provider(ProviderName);
            OwnerData = ProviderName + ":" + Show(OwnerData);
            return ProviderName + "|empresa=" + empresa;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Provider(ProviderName);
            OwnerData = ProviderName + ":" + Show(OwnerData);
            return ProviderName + "|" + Show(Row) + "|" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Provider(ProviderName);
            if (string.IsNullOrWhiteSpace(CommandText))
            {
                throw new FaultException("AS_Execute: CommandText vacio");
            }
            OwnerData = ProviderName + ":" + Show(OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Show(pDataIN) + ")");
            var user = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : null;
            if (string.IsNullOrWhiteSpace(user))
            {
                pDataOUT = new object[0];
                pStError = "ProgramLogin: falta el usuario";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = Answer(pDataIN);
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
            programa = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStParams + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            empresa = string.Join(",", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            if (pDataIN.Length == 0 || string.IsNullOrWhiteSpace(Convert.ToString(pDataIN[0])))
            {
                throw new FaultException("EjecutarSQL: sentencia vacia");
            }
            pDataOUT = Answer(pDataIN);
            pStError = "";
            return pDataIN.Length;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Procesar", pDataIn);
            pDataOut = Answer(pDataIn);
            pStError = "";
            return pDataIn.Length;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Progreso", pDataIn);
            pDataOut = Answer(pDataIn);
            pStError = "";
            return pDataIn.Length;
        }
    }
}
