// Stand-in del servidor de aplicaciones Kactus: el servicio IKNmApdepWCF del programa Nmapdep,
// que calcula cada respuesta con lo que recibe y con su base SQLite KNmApdep.db.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using KNmApdepBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KNmApdepWCF
{
    /// <summary>
    /// Servicio de Nmapdep, una instancia por sesión con su usuario y su empresa
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ServicioKNmApdep : IKNmApdepWCF
    {
        string usuario;
        object empresa;

        string Carpeta
        {
            get { return ((ServidorKNmApdep)OperationContext.Current.Host).Carpeta; }
        }

        /// <summary>
        /// Ejecuta una sentencia en la base de la carpeta: las filas de una consulta, o null y las filas afectadas
        /// </summary>
        public static List<object[]> Ejecutar(string carpeta, string sql, out int afectadas, params object[] parametros)
        {
            // Enlist=N: bajo Mono, ServiceHost.Open deja una transacción ambiental en su hilo, que anularía lo escrito
            using (SqliteConnection conexion = new SqliteConnection("Data Source=" + Path.Combine(carpeta, "KNmApdep.db") + ";Enlist=N"))
            {
                conexion.Open();
                using (SqliteCommand comando = new SqliteCommand(sql, conexion))
                {
                    for (int i = 0; i < parametros.Length; i++) comando.Parameters.AddWithValue("@p" + i, parametros[i]);
                    using (SqliteDataReader lector = comando.ExecuteReader())
                    {
                        List<object[]> filas = new List<object[]>();
                        while (lector.Read())
                        {
                            object[] fila = new object[lector.FieldCount];
                            lector.GetValues(fila);
                            filas.Add(fila.Select(v => v is DBNull ? null : v).ToArray());
                        }
                        afectadas = lector.RecordsAffected;
                        return lector.FieldCount > 0 ? filas : null;
                    }
                }
            }
        }

        List<object[]> Ejecutar(string sql, params object[] parametros)
        {
            int afectadas;
            return Ejecutar(Carpeta, sql, out afectadas, parametros);
        }

        /// <summary>
        /// Ejecuta la acción en una sesión iniciada; cualquier error vuelve al cliente como falla con su mensaje
        /// </summary>
        T Sesion<T>(Func<T> accion)
        {
            if (usuario == null) throw new FaultException("La sesión no ha sido iniciada: ingrese con ProgramLogin");
            try
            {
                return accion();
            }
            catch (FaultException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string valor = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (valor == "")
            {
                pDataOUT = new object[0];
                pStError = "El usuario es obligatorio para ingresar";
                return 1;
            }
            usuario = valor;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            object[] salida = null;
            string error = "";
            int estado = Sesion(() =>
            {
                try
                {
                    int afectadas;
                    List<object[]> filas = Ejecutar(Carpeta, Convert.ToString(pDataIN[0]), out afectadas);
                    salida = filas != null ? filas.ToArray<object>() : new object[] { afectadas };
                    return 0;
                }
                catch (SqliteException ex)
                {
                    error = ex.Message;
                    return 1;
                }
            });
            pDataOUT = salida;
            pStError = error;
            return estado;
        }

        public int ExecRemoteFunction(string FunctionName, object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            object[] argumentos = { pDataIn, null, null };
            int estado = Sesion(() =>
            {
                MethodInfo metodo = GetType().GetMethod(FunctionName ?? "",
                    new[] { typeof(object[]), typeof(object[]).MakeByRefType(), typeof(string).MakeByRefType() });
                if (metodo == null)
                {
                    argumentos[2] = "La función " + FunctionName + " no existe en el servicio";
                    return 1;
                }
                return (int)metodo.Invoke(this, argumentos);
            });
            pDataOut = (object[])argumentos[1];
            pStError = (string)argumentos[2];
            return estado;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Sesion(() => pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = Sesion(() => new object[] { usuario, empresa }.Concat(pDataIN).ToArray());
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return Sesion(() => DateTime.Now);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion(() => Ejecutar("INSERT INTO salidas (codigo, fecha) VALUES (@p0, @p1)",
                pStCodProg, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = Sesion(() => pArrPrograma.Select(codigo =>
            {
                object[] fila = Ejecutar("SELECT ruta FROM programas WHERE codigo = @p0", codigo).FirstOrDefault();
                return fila != null ? fila[0] : "";
            }).ToArray());
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return Sesion(() =>
            {
                string archivo = Convert.ToString(pDataIN[0]);
                if (archivo == "") return 1;
                File.WriteAllLines(Path.Combine(Carpeta, archivo + ".txt"), pDataIN.Skip(1).Select(linea => Convert.ToString(linea)));
                return 0;
            });
        }

        public object AS_GetProviderNames()
        {
            return Sesion(() => string.Join(",", Ejecutar("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name").Select(f => f[0])));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Sesion(() => Ejecutar("PRAGMA table_info(" + ProviderName + ")").Select(f => f[1]).ToArray());
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] filas = Sesion(() =>
            {
                List<object[]> todas = Ejecutar(string.IsNullOrEmpty(CommandText) ? "SELECT * FROM " + ProviderName : CommandText);
                return (Count == -1 ? todas : todas.Take(Count)).ToArray<object>();
            });
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Sesion(() => Ejecutar("SELECT * FROM " + ProviderName).FirstOrDefault(f =>
                Convert.ToString(f[0], CultureInfo.InvariantCulture) == Convert.ToString(Row, CultureInfo.InvariantCulture)));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Sesion(() =>
            {
                if (Convert.ToString(Data[0]) == "") return null;
                object[] fila = Ejecutar(Convert.ToString(Data[0])).FirstOrDefault();
                return fila != null ? fila[0] : null;
            });
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion(() => Ejecutar(CommandText));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<object> errores = Sesion(() =>
            {
                List<object> mensajes = new List<object>();
                foreach (object[] fila in (object[])Delta)
                {
                    try
                    {
                        Ejecutar("INSERT INTO " + ProviderName + " VALUES (" + string.Join(", ", fila.Select((v, i) => "@p" + i)) + ")", fila);
                    }
                    catch (SqliteException ex)
                    {
                        mensajes.Add(ex.Message);
                    }
                }
                return mensajes;
            });
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : errores.ToArray();
        }
    }
}
