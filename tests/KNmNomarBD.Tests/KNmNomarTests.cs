using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmNomarBD.Tests
{
    // One caller, as the Delphi client is: one KNmNomar, logged in once, on the stand-in hosted in this process.
    // Mono's net.tcp listener may drop a connection that arrives while another session of the same host closes,
    // so the tests that close or restart a session use their own host and port.
    public class Cliente
    {
        public readonly KNmNomar Nomar = new KNmNomar();
        public readonly object DatosLogin;

        public Cliente()
        {
            string error;
            // The returned host is never closed, so port 18731 serves the whole run. The first
            // Hospedar call also loads the static in-memory database that every later host reuses.
            KNmNomarWCF.KNmNomarWCF.Hospedar("18731");
            Assert.Equal(0, KNmNomarTests.Entrar(Nomar, "18731", "kactus", out DatosLogin, out error));
        }
    }

    public class KNmNomarTests : IClassFixture<Cliente>
    {
        private readonly Cliente cliente;
        private readonly KNmNomar nomar;
        private object owner = null;

        public KNmNomarTests(Cliente cliente)
        {
            this.cliente = cliente;
            nomar = cliente.Nomar;
        }

        /// <summary>
        /// Points a caller at localhost:puerto on service KNmNomarWCF and logs in as admin. The
        /// result is ProgramLogin's code: 0 when accepted and 1 when rejected.
        /// </summary>
        public static int Entrar(KNmNomar otro, string puerto, string clave, out object datos, out string error)
        {
            otro.Set_Appserver("localhost:" + puerto, "KNmNomarWCF");
            return otro.ProgramLogin(new object[] { "admin", clave }, out datos, out error);
        }

        /// <summary>
        /// Runs any SQL through EjecutarSQL, asserts code 0 and returns one object[] per row. It is
        /// also used for statements that return no rows.
        /// </summary>
        private static object[] Filas(KNmNomar otro, string sql)
        {
            object datos;
            string error;
            Assert.Equal(0, otro.EjecutarSQL(new object[] { sql }, out datos, out error));
            return (object[])datos;
        }

        /// <summary>
        /// Reads all rows (Count -1) of a table or of sql. It asserts that the ref Params, sent as
        /// DBNull.Value, comes back as an empty string.
        /// </summary>
        private string Registros(KNmNomar otro, string tabla, string sql, out int recs)
        {
            object parametros = DBNull.Value;
            string paquete = (string)otro.AS_GetRecords(tabla, -1, out recs, 0, sql, ref parametros, ref owner);
            Assert.Equal("", parametros);
            return paquete;
        }

        // Logs a new caller in on its own host, restarts that host, then asks for the rows of empleados.
        private string RegistrosTrasReiniciar(string puerto, string sqlAntes)
        {
            KNmNomar otro = new KNmNomar();
            object datos;
            string error;
            int recs;
            ServiceHost host = KNmNomarWCF.KNmNomarWCF.Hospedar(puerto);
            Assert.Equal(0, Entrar(otro, puerto, "kactus", out datos, out error));
            Filas(otro, sqlAntes);
            host.Close();
            // The same caller, not logged in again by this code, then reads from the new host, so
            // the read works only if KNmNomar starts a fresh session and logs in on its own.
            KNmNomarWCF.KNmNomarWCF.Hospedar(puerto);
            return Registros(otro, "empleados", "", out recs);
        }

        [Fact]
        public void ProgramLogin_acepta_el_usuario_y_rechaza_una_clave_errada()
        {
            Assert.Equal(new object[] { "admin", "Administrador" }, (object[])cliente.DatosLogin);
            object datos;
            string error;
            Assert.Equal(1, Entrar(new KNmNomar(), "18731", "otra", out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
            KNmNomar otro = new KNmNomar();
            // This test opens and closes its own host so that a later login finds no server; the
            // assert below expects that as code 1 rather than an exception.
            ServiceHost host = KNmNomarWCF.KNmNomarWCF.Hospedar("18735");
            Entrar(otro, "18735", "kactus", out datos, out error);
            host.Close();
            Assert.Equal(1, otro.ProgramLogin(new object[] { "admin", "kactus" }, out datos, out error));
        }

        [Fact]
        public void AS_GetRecords_lee_una_tabla_o_el_CommandText()
        {
            object parametros = DBNull.Value;
            int recs;
            // Count 2 keeps the first two employees, so Maria Rojas, key 3, is left out. A null
            // CommandText is expected to read the whole table, as an empty one does.
            string paquete = (string)nomar.AS_GetRecords("empleados", 2, out recs, 0, null, ref parametros, ref owner);
            Assert.Equal(2, recs);
            Assert.Contains("Luis Gomez", paquete);
            Assert.DoesNotContain("Maria Rojas", paquete);
            paquete = Registros(nomar, "cargos", "SELECT nom_carg FROM cargos WHERE cod_carg = 'JEF'", out recs);
            Assert.Equal(1, recs);
            Assert.Contains("Jefe de nomina", paquete);
        }

        [Fact]
        public void AS_ApplyUpdates_guarda_la_fila_cambiada()
        {
            int recs, errores;
            DataTable tabla = new DataTable();
            tabla.ReadXml(new StringReader(Registros(nomar, "cargos", "", out recs)));
            // AcceptChanges leaves only the edited row Modified in the DiffGram; success is then
            // expected as DBNull.Value with 0 errors.
            tabla.AcceptChanges();
            tabla.Rows[1]["nom_carg"] = "Desarrolladora";
            StringWriter delta = new StringWriter();
            tabla.WriteXml(delta, XmlWriteMode.DiffGram);
            Assert.Equal(DBNull.Value, nomar.AS_ApplyUpdates("cargos", delta.ToString(), -1, out errores, ref owner));
            Assert.Equal(0, errores);
            Assert.Equal("Desarrolladora", ((object[])Filas(nomar, "SELECT nom_carg FROM cargos WHERE cod_carg = 'DES'")[0])[0]);
        }

        [Fact]
        public void Un_cambio_que_agota_el_tiempo_no_se_envia_de_nuevo()
        {
            KNmNomar otro = new KNmNomar();
            object datos;
            string error;
            int recs, errores;
            // Sets a 1-second OperationTimeout on whatever channel the private field com holds
            // when it runs, so it is run again before the second slow call.
            Action apurar = () => ((IContextChannel)typeof(KNmNomar).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(otro)).OperationTimeout = TimeSpan.FromSeconds(1);
            KNmNomarWCF.KNmNomarWCF.Hospedar("18736");
            Entrar(otro, "18736", "kactus", out datos, out error);
            Filas(otro, "CREATE TEMP TABLE pruebas (nombre TEXT)");
            // The view counts to 10,000,000 through a recursive CTE, and the trigger reads it
            // after each insert, so every insert into pruebas outlasts the 1-second limit.
            Filas(otro, "CREATE TEMP VIEW lenta AS WITH RECURSIVE c(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM c WHERE x < 10000000) SELECT count(*) FROM c");
            Filas(otro, "CREATE TEMP TRIGGER lento AFTER INSERT ON pruebas BEGIN SELECT * FROM lenta; END");
            DataTable tabla = new DataTable();
            tabla.ReadXml(new StringReader(Registros(otro, "pruebas", "", out recs)));
            tabla.Rows.Add("delta");
            StringWriter delta = new StringWriter();
            tabla.WriteXml(delta, XmlWriteMode.DiffGram);
            apurar();
            Assert.Throws<COMException>(() => otro.AS_ApplyUpdates("pruebas", delta.ToString(), -1, out errores, ref owner));
            apurar();
            Assert.Throws<COMException>(() => otro.EjecutarSQL(new object[] { "INSERT INTO pruebas VALUES ('sql')" }, out datos, out error));
            // One row from each timed-out call gives 2; sending either change again would leave 3
            // or more.
            Assert.Equal(2, Filas(otro, "SELECT * FROM pruebas").Length);
        }

        [Fact]
        public void AS_GetProviderNames_da_las_tablas()
        {
            // The list follows creation order in sqlite_master. The temp table pruebas is kept in
            // sqlite_temp_master and so is not listed.
            Assert.Equal("usuarios,programas,salidas,empleados,cargos", nomar.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_da_las_columnas()
        {
            Assert.Equal("cod_empl,nom_empl,sal_basi,cod_carg", nomar.AS_GetParams("empleados", ref owner));
        }

        [Fact]
        public void AS_RowRequest_da_la_fila_pedida()
        {
            string paquete = (string)nomar.AS_RowRequest("empleados", 3, 0, ref owner);
            Assert.Contains("Maria Rojas", paquete);
            Assert.DoesNotContain("Ana Perez", paquete);
        }

        [Fact]
        public void AS_DataRequest_devuelve_los_datos()
        {
            Assert.Equal("a,1", nomar.AS_DataRequest("empleados", new object[] { "a", 1 }));
        }

        [Fact]
        public void AS_Execute_da_las_filas_cambiadas()
        {
            object parametros = null;
            // Setting sal_basi to itself changes no data but still counts the matched rows, keys 1
            // and 2, so 2 comes back.
            nomar.AS_Execute("empleados", "UPDATE empleados SET sal_basi = sal_basi WHERE cod_empl < 3", ref parametros, ref owner);
            Assert.Equal(2, parametros);
        }

        [Fact]
        public void EjecutarSQL_da_las_filas_o_el_error()
        {
            object[] filas = Filas(nomar, "SELECT cod_empl, nom_empl FROM empleados ORDER BY cod_empl");
            Assert.Equal(3, filas.Length);
            Assert.Equal(new object[] { 1L, "Ana Perez" }, (object[])filas[0]);
            object datos;
            string error;
            Assert.Equal(1, nomar.EjecutarSQL(new object[] { "SELECT * FROM nada" }, out datos, out error));
            Assert.Contains("no such table: nada", error);
        }

        [Fact]
        public void Generic_devuelve_lo_recibido()
        {
            object datos;
            Assert.Equal(2, nomar.Generic(new object[] { "x", 5 }, out datos));
            Assert.Equal(new object[] { "x", 5 }, (object[])datos);
        }

        [Fact]
        public void BuscarFechaServidor_da_la_hora_del_servidor()
        {
            Assert.True(Math.Abs((nomar.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void ActualizarSalidas_registra_usuario_empresa_y_programa()
        {
            nomar.AsignaEmpresa(new object[] { "EMP01" });
            nomar.ActualizarSalidas("NmNomar");
            // The user admin comes from the fixture's login, and the company from the
            // AsignaEmpresa call just before.
            Assert.Equal(new object[] { "admin", "EMP01", "NmNomar" }, (object[])Filas(nomar, "SELECT usuario, empresa, programa FROM salidas")[0]);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_da_las_rutas_en_orden()
        {
            object rutas;
            nomar.BuscarPathProgramaArreglo(new object[] { "NmLiqui", "NmNomar" }, "", "A", "admin", out rutas);
            Assert.Equal(new object[] { @"C:\Kactus\NmLiqui.exe", @"C:\Kactus\NmNomar.exe" }, (object[])rutas);
        }

        [Fact]
        public void GenerarRMT_cuenta_lo_recibido()
        {
            Assert.Equal(3, nomar.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void Una_falla_del_servidor_llega_como_COMException()
        {
            int recs;
            Assert.Contains("no such table: nada", Assert.Throws<COMException>(() => Registros(nomar, "nada", "", out recs)).Message);
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_AS_GetRecords_entra_de_nuevo()
        {
            Assert.Contains("Ana Perez", RegistrosTrasReiniciar("18732", "SELECT 1"));
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_un_login_rechazado_da_su_texto()
        {
            try
            { Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => RegistrosTrasReiniciar("18733", "UPDATE usuarios SET clave = 'cambiada' WHERE usuario = 'admin'")).Message); }
            finally
            { Filas(nomar, "UPDATE usuarios SET clave = 'kactus' WHERE usuario = 'admin'"); }
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            KNmNomar otro = new KNmNomar();
            object datos;
            string error;
            KNmNomarWCF.KNmNomarWCF.Hospedar("18734");
            Entrar(otro, "18734", "kactus", out datos, out error);
            otro.Dispose();
            // After Dispose, any call is expected to fail with a COMException naming
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => otro.BuscarFechaServidor()).Message);
        }
    }
}
