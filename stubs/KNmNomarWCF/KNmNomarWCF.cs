// Stand-in for the Kactus application server: answers the contract IKNmNomarWCF from an in-memory
// SQLite database (Mono.Data.Sqlite) filled from datos.sql. It is not the real server.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KNmNomarBD.ServiceReference;

namespace KNmNomarWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmNomarWCF : IKNmNomarWCF
    {
        private static SqliteConnection conexion;
        private string usuario, empresa;

        public static ServiceHost Hospedar(string puerto)
        {
            if (conexion == null)
            {
                conexion = new SqliteConnection("Data Source=:memory:");
                conexion.Open();
                Ejecutar(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datos.sql")));
            }
            ServiceHost host = new ServiceHost(typeof(KNmNomarWCF));
            host.AddServiceEndpoint(typeof(IKNmNomarWCF), new NetTcpBinding(), "net.tcp://localhost:" + puerto + "/KNmNomarWCF");
            host.Open();
            return host;
        }

        private static SqliteCommand Comando(string sql, object[] parametros)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conexion);
            for (int i = 0; i < parametros.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, parametros[i]);
            return cmd;
        }

        private static int Ejecutar(string sql, params object[] parametros)
        {
            lock (conexion)
            { return Comando(sql, parametros).ExecuteNonQuery(); }
        }

        private static DataTable Consultar(string sql, params object[] parametros)
        {
            DataTable tabla = new DataTable("Datos");
            lock (conexion)
            { new SqliteDataAdapter(Comando(sql, parametros)).Fill(tabla); }
            return tabla;
        }

        private static object[] Valores(DataRow fila)
        {
            return fila.ItemArray.Select(v => v is DBNull ? null : v).ToArray();
        }

        private static string Paquete(DataTable tabla, string nombre)
        {
            tabla.TableName = nombre;
            StringWriter sw = new StringWriter();
            tabla.WriteXml(sw, XmlWriteMode.WriteSchema);
            return sw.ToString();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            DataTable tabla = Consultar("SELECT usuario, nombre FROM usuarios WHERE usuario = @p0 AND clave = @p1", pDataIN[0], pDataIN[1]);
            pDataOUT = null;
            pStError = null;
            if (tabla.Rows.Count == 0)
            { pStError = "Usuario o clave no válidos"; return 1; }
            usuario = (string)tabla.Rows[0][0];
            pDataOUT = Valores(tabla.Rows[0]);
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Convert.ToString(pDataIN[0]);
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Ejecutar("INSERT INTO salidas (usuario, empresa, programa, fecha) VALUES (@p0, @p1, @p2, @p3)", usuario, empresa, pStCodProg, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => Consultar("SELECT ruta FROM programas WHERE programa = @p0", p).Rows.Cast<DataRow>().Select(f => Valores(f)[0]).FirstOrDefault()).ToArray();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = null;
            try
            { pDataOUT = Consultar((string)pDataIN[0]).Rows.Cast<DataRow>().Select(f => (object)Valores(f)).ToArray(); return 0; }
            catch (SqliteException e)
            { pStError = e.Message; return 1; }
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", Consultar("SELECT name FROM sqlite_master WHERE type = 'table'").Rows.Cast<DataRow>().Select(f => f[0]));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            DataTable tabla = Consultar(CommandText != "" ? CommandText : "SELECT * FROM " + ProviderName);
            while (Count >= 0 && tabla.Rows.Count > Count)
                tabla.Rows.RemoveAt(Count);
            RecsOut = tabla.Rows.Count;
            return Paquete(tabla, ProviderName);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            DataTable tabla = new DataTable(ProviderName);
            lock (conexion)
            {
                SqliteDataAdapter adaptador = new SqliteDataAdapter("SELECT * FROM " + ProviderName, conexion);
                new SqliteCommandBuilder(adaptador);
                adaptador.FillSchema(tabla, SchemaType.Source);
                tabla.ReadXml(new StringReader((string)Delta));
                adaptador.ContinueUpdateOnError = true;
                adaptador.Update(tabla);
            }
            DataRow[] errores = tabla.GetErrors();
            ErrorCount = errores.Length;
            return ErrorCount == 0 ? null : string.Join("; ", errores.Select(f => f.RowError));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            DataTable tabla = Consultar("SELECT * FROM " + ProviderName);
            foreach (DataRow fila in tabla.Select())
                if (fila[0].ToString() != Row.ToString())
                    tabla.Rows.Remove(fila);
            return Paquete(tabla, ProviderName);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return string.Join(",", Consultar("SELECT * FROM " + ProviderName + " LIMIT 0").Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Ejecutar(CommandText);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return string.Join(",", Data);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }
    }
}
