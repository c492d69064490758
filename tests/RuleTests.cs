using System;
using System.Linq;
using System.Runtime.InteropServices;
using KNmDinduBD;
using Xunit;

namespace Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Several tests share this array and none of them changes it. The test that alters its
        /// login data builds its own array.
        /// </summary>
        private static readonly object[] Login = { "ana", "clave" };

        [Fact]
        public void ServerFault_ReachesTheCallerAsCOMExceptionWithTheServersMessage()
        {
            using (var server = new Server())
            {
                var dindu = server.Connect(Login);
                object dataOut;
                string error;
                Assert.Equal("EjecutarSQL: sentencia vacia", Assert.Throws<COMException>(() => dindu.EjecutarSQL(new object[] { "" }, out dataOut, out error)).Message);
                object owner = "o";
                object parameters = "p";
                Assert.Equal("AS_Execute: CommandText vacio", Assert.Throws<COMException>(() => dindu.AS_Execute("dspEmpleados", "", ref parameters, ref owner)).Message);
                dindu.Dispose();
            }
        }

        [Fact]
        public void ProviderCalls_ConvertWhatTheContractCannotCarry()
        {
            using (var server = new Server())
            {
                var dindu = server.Connect(Login);
                int recsOut;
                object owner = "o";
                object parameters = DBNull.Value;
                Assert.Equal("dspEmpleados||", dindu.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, null, ref parameters, ref owner));
                Assert.Equal(1, recsOut);
                Assert.Equal("", parameters);
                parameters = 5;
                // A single non-array value is sent as a one-item array, so 5 becomes the only
                // record.
                Assert.Equal("dspEmpleados|c|5", dindu.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "c", ref parameters, ref owner));
                Assert.Equal("", parameters);
                // DBNull.Value as Data arrives as an array whose items join to nothing.
                Assert.Equal("dspEmpresas|", dindu.AS_DataRequest("dspEmpresas", DBNull.Value));
                dindu.Dispose();
            }
        }

        [Fact]
        public void NonArrayInput_GenericThrowsTheCastBuscarPathReportsIt()
        {
            using (var server = new Server())
            {
                var dindu = server.Connect(Login);
                object dataOut;
                Assert.Throws<InvalidCastException>(() => dindu.Generic("x", out dataOut));
                // The same non-array input makes Generic throw the cast error itself, while
                // BuscarPathProgramaArreglo reports it as a COMException whose message names the
                // cast error.
                Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => dindu.BuscarPathProgramaArreglo("x", "", "", "", out dataOut)).Message);
                dindu.Dispose();
            }
        }

        [Fact]
        public void AfterServerRestart_RetryingJobLogsInAgainOthersReportCOMException()
        {
            using (var server = new Server())
            {
                var retrying = server.Connect(Login);
                var other = server.Connect(Login);
                server.Restart();
                object dataOut;
                string error;
                Assert.Equal(1, retrying.Progreso(new object[] { "avance" }, out dataOut, out error));
                // usuario=ana in the answer shows that this connection logged in again before
                // Progreso went through.
                Assert.Equal(new object[] { "avance", "usuario=ana" }, ((object[])dataOut).Take(2));
                Assert.Throws<COMException>(() => other.Generic(new object[0], out dataOut));
                retrying.Dispose();
            }
        }

        [Fact]
        public void RefusedReplayedLogin_ReachesTheCallerAsCOMExceptionWithTheReason()
        {
            using (var server = new Server())
            {
                var login = new object[] { "ana" };
                var dindu = server.Connect(login);
                login[0] = "";
                server.Restart();
                object dataOut;
                string error;
                Assert.Equal("ProgramLogin: falta el usuario", Assert.Throws<COMException>(() => dindu.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
                dindu.Dispose();
            }
        }

        [Fact]
        public void ServerGone_ProgramLoginAndProcesarAnswerZeroAndTheErrorText()
        {
            var server = new Server();
            var first = server.Connect(Login);
            var second = server.Connect(Login);
            server.Dispose();
            object dataOut;
            string error;
            // With the host closed, ProgramLogin answers 0 rather than the refusal code 1, puts 0
            // in dataOut and describes the failure in error instead of throwing.
            Assert.Equal(0, first.ProgramLogin(Login, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
            Assert.Equal(0, second.Procesar(new object[] { "p" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }
    }
}
