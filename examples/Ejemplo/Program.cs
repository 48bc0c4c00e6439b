// Example caller: plays the part of the Delphi (Midas) client, which creates KNmNomarBD.KNmNomar through COM.
// mono examples/Ejemplo/bin/Debug/net48/Ejemplo.exe host:port usuario clave
using System;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using KNmNomarBD;

namespace Ejemplo
{
    /// <summary>
    /// Walks one KNmNomar through the remote operations as a client would: point it at the server
    /// in args[0], log in with the user and password in args[1] and args[2], and pick company
    /// EMP01. It then calls each operation once and prints the result. Table packets go through
    /// Mostrar, and one salary is raised and sent back as a DiffGram before its row is fetched
    /// again. A COMException ends the sequence with its message printed.
    /// </summary>
    public class Program
    {
        private static DataTable Mostrar(string titulo, object paquete)
        {
            DataTable tabla = new DataTable();
            // The packet is cast to string and must carry its own schema, since a DataTable cannot
            // infer columns from plain XML.
            tabla.ReadXml(new StringReader((string)paquete));
            // Marks the loaded rows Unchanged, so that after the edit in Main the DiffGram lists
            // just the changed row as Modified.
            tabla.AcceptChanges();
            Console.WriteLine(titulo);
            foreach (DataRow fila in tabla.Rows)
                Console.WriteLine("  " + string.Join(", ", fila.ItemArray));
            return tabla;
        }

        public static void Main(string[] args)
        {
            KNmNomar nomar = new KNmNomar();
            nomar.Set_Appserver(args[0], "KNmNomarWCF");
            object datos, owner = null, parametros = DBNull.Value;
            string error;
            int recs, errores;
            try
            {
                int res = nomar.ProgramLogin(new object[] { args[1], args[2] }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + res);
                if (res != 0)
                { Console.WriteLine(error); return; }
                Console.WriteLine("  " + string.Join(", ", (object[])datos));
                // The company is set before ActualizarSalidas so that the exit record it writes
                // carries EMP01 along with the logged-in user.
                nomar.AsignaEmpresa(new object[] { "EMP01" });
                Console.WriteLine("AsignaEmpresa: EMP01");
                Console.WriteLine("BuscarFechaServidor: " + nomar.BuscarFechaServidor());
                Console.WriteLine("AS_GetProviderNames: " + nomar.AS_GetProviderNames());
                // Count -1 with an empty CommandText asks for every row of the empleados table.
                DataTable tabla = Mostrar("AS_GetRecords empleados:", nomar.AS_GetRecords("empleados", -1, out recs, 0, "", ref parametros, ref owner));
                tabla.Rows[0]["sal_basi"] = Convert.ToDouble(tabla.Rows[0]["sal_basi"]) + 100000;
                StringWriter delta = new StringWriter();
                tabla.WriteXml(delta, XmlWriteMode.DiffGram);
                Console.WriteLine("AS_ApplyUpdates: " + nomar.AS_ApplyUpdates("empleados", delta.ToString(), -1, out errores, ref owner) + ", " + errores + " errores");
                // Rows[0][0] is the first row's key, so the row just updated is fetched again to
                // show the saved salary.
                Mostrar("AS_RowRequest empleados " + tabla.Rows[0][0] + ":", nomar.AS_RowRequest("empleados", tabla.Rows[0][0], 0, ref owner));
                Console.WriteLine("AS_GetParams: " + nomar.AS_GetParams("empleados", ref owner));
                Console.WriteLine("AS_DataRequest: " + nomar.AS_DataRequest("empleados", new object[] { "a", 1 }));
                // Reset to null because AS_Execute hands the count of changed rows back through
                // this ref argument.
                parametros = null;
                nomar.AS_Execute("empleados", "UPDATE empleados SET sal_basi = sal_basi * 1.1", ref parametros, ref owner);
                Console.WriteLine("AS_Execute: " + parametros + " filas cambiadas");
                Console.WriteLine("EjecutarSQL: " + nomar.EjecutarSQL(new object[] { "SELECT cod_empl, nom_empl, sal_basi FROM empleados" }, out datos, out error));
                foreach (object fila in (object[])datos)
                    Console.WriteLine("  " + string.Join(", ", (object[])fila));
                Console.WriteLine("Generic: " + nomar.Generic(new object[] { "x", 5 }, out datos) + ": " + string.Join(", ", (object[])datos));
                nomar.ActualizarSalidas("NmNomar");
                Console.WriteLine("ActualizarSalidas: NmNomar");
                nomar.BuscarPathProgramaArreglo(new object[] { "NmNomar", "NmLiqui" }, "", "A", args[1], out datos);
                Console.WriteLine("BuscarPathProgramaArreglo: " + string.Join(", ", (object[])datos));
                Console.WriteLine("GenerarRMT: " + nomar.GenerarRMT(new object[] { 1, 2, 3 }));
            }
            catch (COMException e)
            { Console.WriteLine("COMException: " + e.Message); }
            nomar.Dispose();
        }
    }
}
