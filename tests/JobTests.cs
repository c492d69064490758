using System;
using System.Linq;
using System.Runtime.InteropServices;
using KNmDinduBD;
using Xunit;

namespace Tests
{
    public class JobTests : IClassFixture<Server>, IDisposable
    {
        private readonly Server server;
        private readonly KNmDindu dindu;

        public JobTests(Server server)
        {
            this.server = server;
            dindu = server.Connect(new object[] { "ana", "clave" });
        }

        // The service takes ten connections at a time: each test closes its own.
        public void Dispose()
        {
            dindu.Dispose();
        }

        [Fact]
        public void ProgramLogin_AnswersTheUserOrTheServersReason()
        {
            // A separate KNmDindu gets its own session, so logging in as luis leaves the class's
            // connection logged in as ana.
            var other = new KNmDindu();
            other.Set_Appserver("localhost", server.Port.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, other.ProgramLogin(new object[] { "luis", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "luis" }, dataOut);
            Assert.Equal(1, other.ProgramLogin(new object[] { " " }, out dataOut, out error));
            Assert.Equal("ProgramLogin: falta el usuario", error);
            // Setting the address again releases the previous connection, or the service soon takes no more.
            var again = System.Threading.Tasks.Task.Run(() =>
            {
                // Twenty rounds is twice the ten connections the service takes at once, so the
                // loop can only finish if each earlier connection was given up.
                for (int i = 0; i < 20; i++)
                {
                    other.Set_Appserver("localhost", server.Port.ToString());
                    other.ProgramLogin(new object[] { "luis" }, out dataOut, out error);
                }
            });
            // The loop runs on a task with a twenty-second limit, so a connection that never frees
            // up fails the test instead of hanging it.
            Assert.True(again.Wait(TimeSpan.FromSeconds(20)));
            other.Dispose();
        }

        [Fact]
        public void Generic()
        {
            object dataOut;
            Assert.Equal(2, dindu.Generic(new object[] { "a", 7 }, out dataOut));
            // Two items give a count of 2, and the session's three entries follow them. empresa
            // and programa are empty because this fresh session never set them.
            Assert.Equal(new object[] { "a", 7, "usuario=ana", "empresa=", "programa=" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Assert.InRange(dindu.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_ShowsInALaterAnswer()
        {
            dindu.ActualizarSalidas("P01");
            object dataOut;
            // Generic on the same connection reads back the session, so an empty call is enough to
            // show that programa was set.
            dindu.Generic(new object[0], out dataOut);
            Assert.Contains("programa=P01", (object[])dataOut);
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            object dataOut;
            dindu.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "bin", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "bin/NM01", "bin/NM02" }, dataOut);
        }

        [Fact]
        public void GenerarRMT()
        {
            Assert.Equal(3, dindu.GenerarRMT(new object[] { "r1", "r2", "r3" }));
        }

        [Fact]
        public void AsignaEmpresa_ShowsInALaterAnswer()
        {
            dindu.AsignaEmpresa(new object[] { "E1", 2 });
            object dataOut;
            dindu.Generic(new object[0], out dataOut);
            // The items are joined with commas, so E1 and 2 become empresa=E1,2.
            Assert.Contains("empresa=E1,2", (object[])dataOut);
        }

        [Fact]
        public void EjecutarSQL()
        {
            object dataOut;
            string error;
            Assert.Equal(1, dindu.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("SELECT 1", ((object[])dataOut)[0]);
            Assert.Equal("", error);
        }

        [Fact]
        public void Procesar()
        {
            object dataOut;
            string error;
            Assert.Equal(2, dindu.Procesar(new object[] { "p", 1 }, out dataOut, out error));
            // Only the first two are checked because the session's three entries follow the items
            // sent.
            Assert.Equal(new object[] { "p", 1 }, ((object[])dataOut).Take(2));
        }

        [Fact]
        public void Progreso()
        {
            object dataOut;
            string error;
            Assert.Equal(1, dindu.Progreso(new object[] { "avance" }, out dataOut, out error));
            Assert.Equal("avance", ((object[])dataOut)[0]);
        }

        [Fact]
        public void ReadingThroughTheProvider()
        {
            Assert.Equal("dspEmpleados,dspEmpresas,dspProgramas", dindu.AS_GetProviderNames());
            object owner = "o";
            // No AsignaEmpresa was made on this connection, so empresa is empty. The owner data
            // comes back prefixed with the provider name.
            Assert.Equal("dspEmpleados|empresa=", dindu.AS_GetParams("dspEmpleados", ref owner));
            Assert.Equal("dspEmpleados:o", owner);
            int recsOut;
            object parameters = new object[] { "x", "y", "z" };
            Assert.Equal("dspEmpleados|SELECT|x,y", dindu.AS_GetRecords("dspEmpleados", 2, out recsOut, 0, "SELECT", ref parameters, ref owner));
            Assert.Equal(2, recsOut);
            Assert.Equal("dspEmpleados:dspEmpleados:o", owner);
            Assert.Equal("dspEmpresas|a,b", dindu.AS_DataRequest("dspEmpresas", new object[] { "a", "b" }));
            Assert.Equal("dspProgramas|fila|3", dindu.AS_RowRequest("dspProgramas", "fila", 3, ref owner));
        }

        [Fact]
        public void WritingThroughTheProvider()
        {
            object owner = "o";
            int errorCount;
            Assert.Equal(DBNull.Value, dindu.AS_ApplyUpdates("dspEmpleados", new byte[] { 1, 2 }, 0, out errorCount, ref owner));
            Assert.Equal(0, errorCount);
            Assert.Equal("dspEmpleados:o", owner);
            object parameters = "p";
            dindu.AS_Execute("dspEmpresas", "UPDATE", ref parameters, ref owner);
            Assert.Equal("dspEmpresas:dspEmpleados:o", owner);
        }

        [Fact]
        public void Dispose_ClosesTheConnection()
        {
            var other = server.Connect(new object[] { "ana" });
            other.Dispose();
            // After Dispose, any further call on the closed connection fails as COMException.
            Assert.Throws<COMException>(() => other.GenerarRMT(new object[0]));
        }
    }
}
