// Stand-in for the Kactus application server, not the server: it serves
// KNmPrGeoBD.ServiceReference.IKNmPrGeoWCF over net.tcp with plain behaviour,
// every answer computed from what the call sent, so that KNmPrGeoBD can run here.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmPrGeoBD.ServiceReference;

namespace KNmPrGeoWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmPrGeoWCF
    {
        // Provider name to the last packet applied, shared by all sessions.
        private static readonly Dictionary<string, object> packets = new Dictionary<string, object>();
        private string user;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKNmPrGeoWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + port + "/KNmPrGeoWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            Open(port);
            Console.WriteLine("KNmPrGeoWCF listening on net.tcp://localhost:" + port + "/KNmPrGeoWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        private void Call(string operation, object argument)
        {
            Console.WriteLine(operation + " " + argument);
            if (user == null)
                throw new FaultException("La sesion no ha sido iniciada");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName);
            lock (packets)
                packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName);
            object packet;
            lock (packets)
                packets.TryGetValue(ProviderName, out packet);
            RecsOut = packet == null ? 0 : 1;
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames", "");
            lock (packets)
                return string.Join(",", packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string login = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            Console.WriteLine("ProgramLogin " + login);
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(login))
            {
                pStError = "Usuario no valido";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN.Length);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pStParams);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", string.Join(",", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string statement = pDataIN[0] as string;
            Call("EjecutarSQL", statement);
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(statement))
            {
                pStError = "La sentencia SQL esta vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }
    }
}
