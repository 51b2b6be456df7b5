// Stand-in for the application server, a whole host program that can't be had here: it answers
// each operation of IAppServerWcfService from its input, with one in-memory SQLite database for
// the process, where a provider's name is a table's name. Mono's dispatcher can't carry the
// contract's object[] values nor a fault's text, so Process reads and writes the parts itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using KNmCtartBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    [ServiceContract(Namespace = "http://kactus", SessionMode = SessionMode.Required)]
    public interface IMensajes
    {
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message Process(Message pMensaje);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Servicio : IMensajes, IAppServerWcfService
    {
        private const string Ns = "http://kactus";
        private static readonly Type[] TiposConocidos = { typeof(object[]) };
        private static readonly SqliteConnection Conexion = Abrir();
        private static int g_rmt;
        private string g_usuario;
        private object g_empresa;

        private static SqliteConnection Abrir()
        {
            SqliteConnection tConexion = new SqliteConnection("Data Source=:memory:");
            tConexion.Open();
            return tConexion;
        }

        private static DataContractSerializer Serializador(Type pTipo, string pNombre)
        {
            return new DataContractSerializer(pTipo.IsByRef ? pTipo.GetElementType() : pTipo,
                pNombre, Ns, TiposConocidos);
        }

        public Message Process(Message pMensaje)
        {
            string tAccion = pMensaje.Headers.Action;
            MethodInfo tMetodo = typeof(IAppServerWcfService).GetMethod(
                tAccion.Substring(tAccion.LastIndexOf('/') + 1));
            ParameterInfo[] tParametros = tMetodo.GetParameters();
            object[] tArgs = new object[tParametros.Length];
            XmlDictionaryReader tLector = pMensaje.GetReaderAtBodyContents();
            tLector.ReadStartElement(tMetodo.Name, Ns);
            while (tLector.MoveToContent() == XmlNodeType.Element)
            {
                ParameterInfo tParametro = tParametros.First(p => p.Name == tLector.LocalName);
                tArgs[tParametro.Position] =
                    Serializador(tParametro.ParameterType, tParametro.Name).ReadObject(tLector);
            }
            Console.WriteLine(tMetodo.Name + " " + this.g_usuario);

            object tResultado = null;
            string tError = null;
            if (this.g_usuario == null && tMetodo.Name != "ProgramLogin")
            {
                tError = "Sesion sin ingreso";
            }
            else
            {
                try
                {
                    tResultado = tMetodo.Invoke(this, tArgs);
                }
                catch (TargetInvocationException ex)
                {
                    tError = ex.InnerException.Message;
                }
            }
            if (tError != null)
            {
                return Message.CreateMessage(pMensaje.Version,
                    MessageFault.CreateFault(FaultCode.CreateSenderFaultCode(null), tError),
                    "http://www.w3.org/2005/08/addressing/soap/fault");
            }

            MemoryStream tCuerpo = new MemoryStream();
            XmlDictionaryWriter tEscritor = XmlDictionaryWriter.CreateTextWriter(tCuerpo);
            tEscritor.WriteStartElement(tMetodo.Name + "Response", Ns);
            if (tMetodo.ReturnType != typeof(void))
            {
                Serializador(tMetodo.ReturnType, tMetodo.Name + "Result")
                    .WriteObject(tEscritor, tResultado);
            }
            foreach (ParameterInfo tParametro in tParametros.Where(p => p.ParameterType.IsByRef))
            {
                Serializador(tParametro.ParameterType, tParametro.Name)
                    .WriteObject(tEscritor, tArgs[tParametro.Position]);
            }
            tEscritor.WriteEndElement();
            tEscritor.Flush();
            return Message.CreateMessage(pMensaje.Version, tAccion + "Response",
                XmlDictionaryReader.CreateTextReader(tCuerpo.ToArray(),
                    XmlDictionaryReaderQuotas.Max));
        }

        /// <summary>
        /// Runs pStSQL with pValores as @p1, @p2, ...: a statement with columns gives at most
        /// pMaximo of its rows (all when pMaximo is negative), each an object[]; any other gives
        /// [rows affected].
        /// </summary>
        private static object[] Ejecutar(string pStSQL, object[] pValores, int pMaximo)
        {
            lock (Conexion)
            {
                using (SqliteCommand tComando = new SqliteCommand(pStSQL, Conexion))
                {
                    for (int i = 0; pValores != null && i < pValores.Length; i++)
                    {
                        tComando.Parameters.AddWithValue("@p" + (i + 1), pValores[i]);
                    }
                    using (SqliteDataReader tLector = tComando.ExecuteReader())
                    {
                        if (tLector.FieldCount == 0)
                        {
                            return new object[] { tLector.RecordsAffected };
                        }
                        List<object> tFilas = new List<object>();
                        while ((pMaximo < 0 || tFilas.Count < pMaximo) && tLector.Read())
                        {
                            object[] tFila = new object[tLector.FieldCount];
                            tLector.GetValues(tFila);
                            tFilas.Add(tFila.Select(v => v is DBNull ? null : v).ToArray());
                        }
                        return tFilas.ToArray();
                    }
                }
            }
        }

        private static object[] Columnas(string pProveedor)
        {
            return Ejecutar("pragma table_info(" + pProveedor + ")", null, -1)
                .Select(f => ((object[])f)[1]).ToArray();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string tUsuario = Convert.ToString(pDataIN.ElementAtOrDefault(0));
            if (tUsuario == "" || Convert.ToString(pDataIN.ElementAtOrDefault(1)) == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacios";
                return 1;
            }
            this.g_usuario = tUsuario;
            pDataOUT = new object[] { tUsuario };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.g_empresa = pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { this.g_usuario, this.g_empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("salida " + pStCodProg + " " + this.g_usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams,
            string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe"
                + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return Interlocked.Increment(ref g_rmt);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            try
            {
                pDataOUT = Ejecutar((string)pDataIN[0], pDataIN.Skip(1).ToArray(), -1);
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", Ejecutar(
                "select name from sqlite_master where type = 'table' order by name", null, -1)
                .Select(f => ((object[])f)[0]));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut,
            int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] tFilas = Ejecutar(string.IsNullOrEmpty(CommandText)
                ? "select * from " + ProviderName : CommandText, Params, Count);
            RecsOut = tFilas.Length;
            return tFilas;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,
            out int ErrorCount, ref object OwnerData)
        {
            List<object> tErrores = new List<object>();
            foreach (object[] tFila in (object[])Delta)
            {
                try
                {
                    Ejecutar("insert into " + ProviderName + " values (" + string.Join(", ",
                        Enumerable.Range(1, tFila.Length).Select(i => "@p" + i)) + ")", tFila, -1);
                }
                catch (SqliteException ex)
                {
                    tErrores.Add(ex.Message);
                    if (MaxErrors >= 0 && tErrores.Count > MaxErrors)
                    {
                        break;
                    }
                }
            }
            ErrorCount = tErrores.Count;
            return ErrorCount == 0 ? null : tErrores.ToArray();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Columnas(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType,
            ref object OwnerData)
        {
            return Ejecutar("select * from " + ProviderName + " where \""
                + Columnas(ProviderName)[0] + "\" = @p1 limit 1", new[] { Row }, 1)
                .FirstOrDefault();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params,
            ref object OwnerData)
        {
            Params = Ejecutar(CommandText, Params as object[], -1)[0];
        }
    }
}
