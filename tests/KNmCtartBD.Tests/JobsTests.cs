using System;
using System.Linq;
using System.Runtime.InteropServices;
using Midas;
using Xunit;

namespace KNmCtartBD.Tests
{
    /// <summary>
    /// One test a job of KNmCtart, each against the one stand-in of this class, through
    /// Midas.IAppServer and IKNmCtart as a COM client calls them.
    /// </summary>
    public class JobsTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// The xUnit class fixture: one StandIn process for every test in this class, so tables and
        /// the RMT counter carry over from test to test.
        /// </summary>
        private readonly StandIn standIn;

        public JobsTests(StandIn pStandIn)
        {
            this.standIn = pStandIn;
        }

        private static object[] Sql(KNmCtart pServidor, params object[] pDataIN)
        {
            object tDatos;
            string tTexto;
            Assert.Equal(0, pServidor.EjecutarSQL(pDataIN, out tDatos, out tTexto));
            return (object[])tDatos;
        }

        [Fact]
        public void LoginIsRefusedOrAcceptedAndFaultsBeforeItBecomeCOMExceptions()
        {
            KNmCtart tServidor = new KNmCtart();
            tServidor.Set_Appserver("localhost", this.standIn.Puerto);
            COMException tError = Assert.Throws<COMException>(() => tServidor.GenerarRMT(new object[0]));
            Assert.Equal("Sesion sin ingreso", tError.Message);

            object tDatos;
            string tTexto;
            Assert.Equal(1, tServidor.ProgramLogin(new object[] { "ana", "" }, out tDatos, out tTexto));
            Assert.Equal("Usuario o clave vacios", tTexto);
            Assert.Equal(0, tServidor.ProgramLogin(new object[] { "ana", "clave" }, out tDatos, out tTexto));
            Assert.Equal(new object[] { "ana" }, tDatos);
        }

        [Fact]
        public void ProvidersAreUpdatedListedAndRead()
        {
            IAppServer tServidor = this.standIn.Conectar("ana");
            // EjecutarSQL is not part of IAppServer, so the test casts back to KNmCtart to reach
            // it.
            Sql((KNmCtart)tServidor, "create table proveedor(a int primary key, b text)");
            object tOwner = null;
            int tErrores;
            object tRespuesta = tServidor.AS_ApplyUpdates("proveedor",
                new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, -1,
                out tErrores, ref tOwner);
            Assert.Equal(DBNull.Value, tRespuesta);
            Assert.Equal(0, tErrores);
            tRespuesta = tServidor.AS_ApplyUpdates("proveedor",
                new object[] { new object[] { 1, "otro" }, new object[] { 3, "tres" } }, 0,
                out tErrores, ref tOwner);
            Assert.Equal(1, tErrores);
            Assert.Contains("constraint", (string)((object[])tRespuesta).Single(),
                StringComparison.OrdinalIgnoreCase);

            Assert.Contains("proveedor", ((string)tServidor.AS_GetProviderNames()).Split(','));
            Assert.Equal(new object[] { "a", "b" }, tServidor.AS_GetParams("proveedor", ref tOwner));
            Assert.Equal(new object[] { 2, "dos" }, tServidor.AS_RowRequest("proveedor", 2, 0, ref tOwner));

            int tCuantas;
            object tParams = DBNull.Value;
            object tFilas = tServidor.AS_GetRecords("proveedor", -1, out tCuantas, 0, null,
                ref tParams, ref tOwner);
            Assert.Equal(2, tCuantas);
            Assert.Equal(new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, tFilas);
            Assert.Equal("", tParams);

            tParams = new object[] { "dos" };
            // Count 5 is only a cap: one row has b = 'dos', so one row of one column comes back.
            tFilas = tServidor.AS_GetRecords("proveedor", 5, out tCuantas, 0,
                "select a from proveedor where b = @p1", ref tParams, ref tOwner);
            Assert.Equal(new object[] { new object[] { 2 } }, tFilas);
            Assert.Equal("", tParams);
        }

        [Fact]
        public void DataRequestAnswersTheDataAndSendsDBNullAsAnEmptyString()
        {
            IAppServer tServidor = this.standIn.Conectar("ana");
            Assert.Equal(new object[] { "x", 7 }, tServidor.AS_DataRequest("p", new object[] { "x", 7 }));
            Assert.Equal(new object[] { "" }, tServidor.AS_DataRequest("p", DBNull.Value));
        }

        [Fact]
        public void ExecuteGivesBackTheParamsTheServerSet()
        {
            KNmCtart tServidor = this.standIn.Conectar("ana");
            Sql(tServidor, "create table ejecuta(a int)");
            // Two rows with a = 1, so that the update below changes two rows.
            Sql(tServidor, "insert into ejecuta values (1)");
            Sql(tServidor, "insert into ejecuta values (1)");
            object tParams = new object[] { 1, 5 };
            object tOwner = null;
            ((IAppServer)tServidor).AS_Execute("ejecuta", "update ejecuta set a = @p2 where a = @p1",
                ref tParams, ref tOwner);
            Assert.Equal(2, tParams);
        }

        [Fact]
        public void EjecutarSQLGivesRowsOrTheErrorText()
        {
            KNmCtart tServidor = this.standIn.Conectar("ana");
            // Statements without columns give a one-item array with the affected-row count, 0 for
            // create table and 1 for the insert; the bound null reads back as null.
            Assert.Equal(new object[] { 0 }, Sql(tServidor, "create table sql(a int, b text)"));
            Assert.Equal(new object[] { 1 }, Sql(tServidor, "insert into sql values (@p1, @p2)", 4, null));
            Assert.Equal(new object[] { new object[] { 4, null } }, Sql(tServidor, "select * from sql"));

            object tDatos;
            string tTexto;
            // A failing statement returns 1 instead of throwing, and leaves SQLite's message in
            // tTexto with an empty data array.
            Assert.Equal(1, tServidor.EjecutarSQL(new object[] { "select * from nada" }, out tDatos,
                out tTexto));
            Assert.Contains("no such table", tTexto);
            Assert.Empty((object[])tDatos);
        }

        [Fact]
        public void GenericSeesTheAssignedCompanyAndSendsDBNullAsAnEmptyString()
        {
            KNmCtart tServidor = this.standIn.Conectar("luis");
            tServidor.AsignaEmpresa(new object[] { "E01" });
            object tDatos;
            Assert.Equal(2, tServidor.Generic(new object[] { "a", 3 }, out tDatos));
            Assert.Equal(new object[] { "luis", "E01", "a", 3 }, tDatos);
            // DBNull goes out as a single empty string, so Generic counts one item.
            Assert.Equal(1, tServidor.Generic(DBNull.Value, out tDatos));
            Assert.Equal(new object[] { "luis", "E01", "" }, tDatos);
        }

        [Fact]
        public void ServerDateExitsPathsAndRmt()
        {
            KNmCtart tServidor = this.standIn.Conectar("eva");
            Assert.InRange(tServidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1),
                DateTime.Now.AddMinutes(1));

            tServidor.ActualizarSalidas("PRG7");
            Assert.True(this.standIn.Espera(() => this.standIn.Lineas().Contains("salida PRG7 eva")));

            object tRutas;
            tServidor.BuscarPathProgramaArreglo(new object[] { "nom", "rep" }, "-a", "A", "eva",
                out tRutas);
            Assert.Equal(new object[] { "nom.exe -a", "rep.exe -a" }, tRutas);

            int tPrimero = tServidor.GenerarRMT(new object[0]);
            Assert.Equal(tPrimero + 1, tServidor.GenerarRMT(new object[0]));
        }

        [Fact]
        public void DisposeReleasesTheConnection()
        {
            // A KNmCtart that never called Set_Appserver can be disposed without throwing.
            new KNmCtart().Dispose();
            KNmCtart tServidor = this.standIn.Conectar("ana");
            tServidor.Dispose();
            Assert.Throws<COMException>(() => tServidor.BuscarFechaServidor());
        }
    }

    /// <summary>
    /// Uses its own StandIn, so that restarting it leaves the shared fixture's process alone.
    /// </summary>
    public class RecoveryTests
    {
        [Fact]
        public void AfterARestartRetryingMembersReconnectAndTheOthersThrow()
        {
            using (StandIn tStandIn = new StandIn())
            {
                KNmCtart tServidor = tStandIn.Conectar("ana");
                tStandIn.Reiniciar();

                object tDatos;
                string tTexto;
                Assert.Equal(0, tServidor.ProgramLogin(new object[] { "ana", "clave" }, out tDatos,
                    out tTexto));
                Assert.NotEmpty(tTexto);
                // After the new login, BuscarFechaServidor still throws, with the inactivity text
                // at the end of the message.
                COMException tError = Assert.Throws<COMException>(() => tServidor.BuscarFechaServidor());
                Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
                    tError.Message);
                // AS_GetProviderNames answers from the new process, which has no tables, so the
                // list is empty.
                Assert.Equal("", ((IAppServer)tServidor).AS_GetProviderNames());
            }
        }
    }
}
