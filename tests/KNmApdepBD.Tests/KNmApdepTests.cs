using System;
using System.IO;
using System.Runtime.InteropServices;
using Midas;
using Xunit;

namespace KNmApdepBD.Tests
{
    /// <summary>
    /// Cada trabajo de KNmApdep, por el puente, contra el stand-in del servidor de aplicaciones
    /// </summary>
    [Collection("Servidor")]
    public class KNmApdepTests : IClassFixture<ServidorDePrueba>
    {
        readonly ServidorDePrueba servidor;

        /// <summary>
        /// xUnit builds the fixture once for the class and passes the same instance to every test;
        /// the shared "Servidor" collection keeps these tests from running at the same time as
        /// SesionPerdidaTests.
        /// </summary>
        public KNmApdepTests(ServidorDePrueba servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Runs a statement through EjecutarSQL and fails the test unless the status is 0. A query
        /// gives its array of rows; any other statement gives a one-element array with the affected
        /// row count.
        /// </summary>
        static object[] SQL(KNmApdep puente, string sql)
        {
            object salida;
            string error;
            Assert.Equal(0, puente.EjecutarSQL(new object[] { sql }, out salida, out error));
            return (object[])salida;
        }

        [Fact]
        public void ProgramLogin_EntraConElUsuarioYRechazaElVacio()
        {
            int estado;
            object salida;
            string error;
            // A non-empty user gives status 0 and an output holding just that user.
            using (servidor.Conectar("ana", out estado, out salida, out error))
            {
                Assert.Equal(0, estado);
                Assert.Equal(new object[] { "ana" }, salida);
            }
            // ProgramLogin refuses an empty user with status 1 and a message rather than a fault,
            // so no exception is expected here.
            using (servidor.Conectar("", out estado, out salida, out error))
            {
                Assert.Equal(1, estado);
                Assert.Contains("usuario es obligatorio", error);
            }
        }

        [Fact]
        public void EjecutarSQL_CreaLlenaYLeeUnaTabla()
        {
            using (KNmApdep puente = servidor.Conectar())
            {
                SQL(puente, "CREATE TABLE sql_prueba (codigo INTEGER, nombre TEXT)");
                // The two-row insert returns no columns, so the service answers with the affected
                // count, 2, as an int.
                Assert.Equal(new object[] { 2 }, SQL(puente, "INSERT INTO sql_prueba VALUES (1, 'Ana'), (2, NULL)"));
                object[] filas = SQL(puente, "SELECT * FROM sql_prueba ORDER BY codigo");
                // SQLite reads INTEGER columns as Int64, hence 1L, and the service turns DBNull
                // into null, as the second row shows.
                Assert.Equal(new object[] { 1L, "Ana" }, (object[])filas[0]);
                Assert.Equal(new object[] { 2L, null }, (object[])filas[1]);

                object salida;
                string error;
                // A syntax error is a SqliteException, which EjecutarSQL catches and reports as
                // status 1 with its message instead of a fault.
                Assert.Equal(1, puente.EjecutarSQL(new object[] { "SELEC mal" }, out salida, out error));
                Assert.Contains("syntax error", error);
            }
        }

        [Fact]
        public void ExecRemoteFunction_LlamaLaFuncionDelServicioPorSuNombre()
        {
            using (KNmApdep puente = servidor.Conectar())
            {
                object salida;
                string error;
                // The service finds EjecutarSQL by reflection from its name and the signature
                // (object[], out object[], out string) and invokes it with the input; the first
                // row of its output is 7 as Int64 and the text.
                Assert.Equal(0, puente.ExecRemoteFunction("EjecutarSQL", new object[] { "SELECT 7, 'siete'" }, out salida, out error));
                Assert.Equal(new object[] { 7L, "siete" }, (object[])((object[])salida)[0]);
                // An unknown name gives status 1 and an error that names the function.
                Assert.Equal(1, puente.ExecRemoteFunction("NoExiste", new object[] { "" }, out salida, out error));
                Assert.Contains("NoExiste", error);
            }
        }

        [Fact]
        public void IAppServer_LeeTablasColumnasYFilas()
        {
            using (KNmApdep puente = servidor.Conectar())
            {
                SQL(puente, "CREATE TABLE lectura (codigo INTEGER, nombre TEXT)");
                SQL(puente, "INSERT INTO lectura VALUES (1, 'Ana'), (2, 'Luis'), (3, 'Eva')");
                IAppServer midas = puente;
                object propietario = null;
                object parametros = DBNull.Value;
                int leidas;

                // The provider names come back as one comma-separated string of every table in the
                // shared database, so the test only checks that lectura is among them.
                Assert.Contains("lectura", ((string)midas.AS_GetProviderNames()).Split(','));
                Assert.Equal(new object[] { "codigo", "nombre" }, midas.AS_GetParams("lectura", ref propietario));
                // With a null command text the table itself is read, and Count 2 keeps its first
                // two rows.
                object[] filas = (object[])midas.AS_GetRecords("lectura", 2, out leidas, 0, null, ref parametros, ref propietario);
                Assert.Equal(2, leidas);
                Assert.Equal(new object[] { 2L, "Luis" }, (object[])filas[1]);
                // The DBNull passed as Params is expected to come back as an empty string.
                Assert.Equal("", parametros);
                // A command text replaces the table read: codes above 1 give 2 rows, and Count -1
                // keeps them all.
                midas.AS_GetRecords("lectura", -1, out leidas, 0, "SELECT nombre FROM lectura WHERE codigo > 1", ref parametros, ref propietario);
                Assert.Equal(2, leidas);
                // The row is found by comparing its first column with the requested value as
                // invariant strings, "3" against "3"; code 9 matches none and gives null.
                Assert.Equal(new object[] { 3L, "Eva" }, midas.AS_RowRequest("lectura", 3, 0, ref propietario));
                Assert.Null(midas.AS_RowRequest("lectura", 9, 0, ref propietario));
                // The first item of the data runs as SQL, and the first column of its first row
                // comes back, here the count 3 as Int64.
                Assert.Equal(3L, midas.AS_DataRequest("lectura", new object[] { "SELECT COUNT(*) FROM lectura" }));
                // The service returns null when the first item converts to an empty string, which
                // the test expects for DBNull.
                Assert.Null(midas.AS_DataRequest("lectura", DBNull.Value));
            }
        }

        [Fact]
        public void IAppServer_EscribeFilasYSentencias()
        {
            using (KNmApdep puente = servidor.Conectar())
            {
                SQL(puente, "CREATE TABLE escritura (codigo INTEGER PRIMARY KEY, nombre TEXT)");
                IAppServer midas = puente;
                object propietario = null;
                object parametros = null;
                int errores;

                // Each delta element is one row, inserted with its values as parameters in column
                // order.
                object delta = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
                // With no failed rows the service returns null, which the test expects to reach
                // the caller as DBNull.Value.
                Assert.Equal(DBNull.Value, midas.AS_ApplyUpdates("escritura", delta, -1, out errores, ref propietario));
                Assert.Equal(0, errores);
                // Row 3 is new while code 1 repeats the primary key. Each row's SqliteException is
                // collected on its own, so only the second row fails and the first is still
                // written.
                delta = new object[] { new object[] { 3, "Eva" }, new object[] { 1, "Repetido" } };
                object[] mensajes = (object[])midas.AS_ApplyUpdates("escritura", delta, -1, out errores, ref propietario);
                Assert.Equal(1, errores);
                Assert.Contains("constraint", (string)mensajes[0], StringComparison.OrdinalIgnoreCase);
                // Three rows remain: 1 and 2 from the first delta and 3 from the second.
                Assert.Equal(new object[] { 3L }, SQL(puente, "SELECT COUNT(*) FROM escritura")[0]);

                // AS_Execute runs the command text as given, leaving only row 3.
                midas.AS_Execute("escritura", "DELETE FROM escritura WHERE codigo < 3", ref parametros, ref propietario);
                Assert.Equal(new object[] { 3L, "Eva" }, (object[])SQL(puente, "SELECT * FROM escritura")[0]);
            }
        }

        [Fact]
        public void AsignaEmpresa_YGenericDevuelveUsuarioEmpresaYDatos()
        {
            using (KNmApdep puente = servidor.Conectar())
            {
                object salida;
                puente.AsignaEmpresa(new object[] { "EMP01" });
                // Generic answers the session user, then the company set by AsignaEmpresa, then
                // the input items.
                Assert.Equal(0, puente.Generic(new object[] { 5, "dato" }, out salida));
                Assert.Equal(new object[] { "ana", "EMP01", 5, "dato" }, salida);
                // DBNull as input is expected to add a single empty string after user and company.
                puente.Generic(DBNull.Value, out salida);
                Assert.Equal(new object[] { "ana", "EMP01", "" }, salida);
            }
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaHoraDelServidor()
        {
            using (KNmApdep puente = servidor.Conectar())
            {
                // The server runs in this process on the same clock, so one minute either side is
                // enough.
                Assert.InRange(puente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas_RegistraElCodigoDelPrograma()
        {
            using (KNmApdep puente = servidor.Conectar())
            {
                puente.ActualizarSalidas("NMAPDEP");
                // The salidas table gathers entries from any test of the class, so the check only
                // asks for one row with this code.
                Assert.Contains(SQL(puente, "SELECT codigo FROM salidas"), fila => "NMAPDEP".Equals(((object[])fila)[0]));
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLaRutaDeCadaPrograma()
        {
            using (KNmApdep puente = servidor.Conectar())
            {
                object salida;
                // The programas table is created when the server starts. OTRO has no row there and
                // so maps to an empty string.
                SQL(puente, "INSERT INTO programas VALUES ('NMELEC', '/kactus/nmelec')");
                puente.BuscarPathProgramaArreglo(new object[] { "NMELEC", "OTRO" }, "", "A", "ana", out salida);
                Assert.Equal(new object[] { "/kactus/nmelec", "" }, salida);
            }
        }

        [Fact]
        public void GenerarRMT_EscribeElReporte()
        {
            using (KNmApdep puente = servidor.Conectar())
            {
                // The first item names the file, written as reporte.txt in the server folder, and
                // the rest become its lines; an empty name returns 1.
                Assert.Equal(0, puente.GenerarRMT(new object[] { "reporte", "linea 1", "linea 2" }));
                Assert.Equal(new[] { "linea 1", "linea 2" }, File.ReadAllLines(Path.Combine(servidor.Carpeta, "reporte.txt")));
                Assert.Equal(1, puente.GenerarRMT(new object[] { "" }));
            }
        }

        [Fact]
        public void ErroresDelServidor_LleganComoCOMExceptionConSuMensaje()
        {
            using (KNmApdep puente = servidor.Conectar())
            {
                object propietario = null;
                object parametros = DBNull.Value;
                int leidas;
                // Reading a missing table raises a SqliteException inside the service. It is sent
                // back as a fault carrying its message and is expected here as a COMException.
                COMException error = Assert.Throws<COMException>(() =>
                    ((IAppServer)puente).AS_GetRecords("no_existe", -1, out leidas, 0, "", ref parametros, ref propietario));
                Assert.Contains("no such table", error.Message);
            }
            // Nuevo sets the server without ProgramLogin, so the session has no user and the call
            // faults before it runs.
            using (KNmApdep puente = servidor.Nuevo())
            {
                Assert.Contains("no ha sido iniciada", Assert.Throws<COMException>(() => puente.BuscarFechaServidor()).Message);
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            // Once disposed, the bridge is expected to raise COMException on the next call.
            KNmApdep puente = servidor.Conectar();
            puente.Dispose();
            Assert.Throws<COMException>(() => puente.BuscarFechaServidor());
        }
    }
}
