// Stand-in for the Kactus application server: hosts IKNmFamvcWCF over net.tcp so that
// KNmFamvc's calls run end to end. Each answer is computed from what it is sent; the
// providers' rows and params live in memory for the whole process. Mono sends a
// FaultException's own message only with IncludeExceptionDetailInFaults.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmFamvcBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true, UseSynchronizationContext = false)]
    public class KNmFamvcWCF : IKNmFamvcWCF
    {
        static readonly Dictionary<string, List<object>> filas = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();

        string usuario, empresa;
        readonly List<string> salidas = new List<string>();

        public static ServiceHost Abrir(string direccion)
        {
            ServiceHost host = new ServiceHost(typeof(KNmFamvcWCF), new Uri(direccion));
            KnownTypesBehavior.Aplicar(host.AddServiceEndpoint(typeof(IKNmFamvcWCF), new NetTcpBinding(SecurityMode.Transport), "KNmFamvcWCF"));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            string direccion = args.Length > 0 ? args[0] : "net.tcp://localhost:8523";
            Abrir(direccion);
            Console.WriteLine("Escuchando en " + direccion + "/KNmFamvcWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        void Sesion()
        {
            if (usuario == null)
                throw new FaultException("La sesion no ha ingresado: llame primero a ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario vacio";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = pDataIN[0] as string;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            lock (filas)
            {
                if (!filas.ContainsKey(ProviderName))
                    filas[ProviderName] = new List<object>();
                filas[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            if (CommandText == null)
                throw new FaultException("CommandText nulo");
            object[] rta;
            lock (filas)
            {
                if (!filas.ContainsKey(ProviderName))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                rta = (Count == -1 ? filas[ProviderName] : filas[ProviderName].Take(Count)).ToArray();
            }
            RecsOut = rta.Length;
            return rta;
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            lock (filas)
                return string.Join(",", filas.Keys);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("Comando vacio");
            lock (parametros)
                parametros[ProviderName] = Params;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            object rta;
            lock (parametros)
                parametros.TryGetValue(ProviderName, out rta);
            return rta;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return Data;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            return Row;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(codigo => (object)(codigo + ".exe")).ToArray();
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            salidas.Add(pStCodProg);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Texto SQL vacio";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0], usuario, empresa };
            return 0;
        }
    }
}
