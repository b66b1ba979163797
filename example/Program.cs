/*
 * Acts as a client of an application server, taking server:port, service and user from the first
 * three arguments. It logs in, selects a company, rebuilds the table ejemplo with two rows, reads
 * them back through the IAppServer interface and prints the server's date. Each step prints its
 * status and error text. A login status other than zero ends the program with exit code 1.
 */
using System;
using KNmApdepBD;

namespace Ejemplo
{
    /// <summary>
    /// Ejemplo de uso de KNmApdep, en el papel del cliente Delphi: Ejemplo.exe servidor:puerto servicio usuario
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (KNmApdep puente = new KNmApdep())
            {
                object salida;
                string error;
                puente.Set_Appserver(args[0], args[1]);
                // The login array holds the user and an empty second element.
                int estado = puente.ProgramLogin(new object[] { args[2], "" }, out salida, out error);
                Console.WriteLine("ProgramLogin: " + estado + " " + error);
                if (estado != 0) return 1;

                puente.AsignaEmpresa(new object[] { "EMPRESA1" });
                foreach (string sql in new[] { "DROP TABLE IF EXISTS ejemplo", "CREATE TABLE ejemplo (codigo INTEGER, nombre TEXT)",
                    "INSERT INTO ejemplo VALUES (1, 'Ana'), (2, 'Luis')" })
                {
                    estado = puente.EjecutarSQL(new object[] { sql }, out salida, out error);
                    Console.WriteLine("EjecutarSQL: " + estado + " " + string.Join(" ", (object[])salida) + " " + error);
                }

                int leidas;
                object parametros = DBNull.Value, propietario = null;
                // Count -1 asks for every row, and the empty command text leaves the provider name
                // to choose the data; Params goes in as DBNull and OwnerData as null, both by
                // reference.
                object filas = ((Midas.IAppServer)puente).AS_GetRecords("ejemplo", -1, out leidas, 0, "", ref parametros, ref propietario);
                Console.WriteLine("AS_GetRecords: " + leidas + " filas");
                // Each row arrives as its own object array and is printed with its values
                // separated by bars.
                foreach (object[] fila in (object[])filas) Console.WriteLine("  " + string.Join(" | ", fila));
                Console.WriteLine("BuscarFechaServidor: " + puente.BuscarFechaServidor());
            }
            return 0;
        }
    }
}
