// Plain stand-in for the Kactus application server (the maker's WCF server over its database),
// which can't be had here. It serves the contract IKNmRDaneWCF over net.tcp, one instance per
// session, and answers from the call's arguments and from the provider data that earlier calls kept.
// Run as: mono KNmRDaneWCF.exe HOST PORT (it stops when its standard input ends).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.ServiceModel;
using KNmRDaneBD.ServiceReference;

namespace KNmRDaneWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKNmRDane : IKNmRDaneWCF
    {
        static readonly ConcurrentDictionary<string, object> datosProveedores = new ConcurrentDictionary<string, object>();

        string usuario;

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(args[0], int.Parse(args[1]));
            Console.WriteLine("KNmRDaneWCF escuchando en " + host.Description.Endpoints[0].Address);
            Console.In.ReadToEnd();
            host.Close();
        }

        public static ServiceHost Abrir(string host, int port)
        {
            ServiceHost serviceHost = new ServiceHost(typeof(ServicioKNmRDane));
            serviceHost.AddServiceEndpoint(typeof(IKNmRDaneWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + host + ":" + port + "/" + typeof(IKNmRDaneWCF).Name);
            serviceHost.Open();
            return serviceHost;
        }

        // Prints the call and refuses it when the session has not logged in.
        void Registrar(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + Unir(argumentos) + ")");
            if (usuario == null && operacion != "ProgramLogin")
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        static string Unir(params object[] valores)
        {
            return string.Join("|", valores);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN);
            pDataOUT = new object[0];
            if (pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario y contraseña son obligatorios";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            datosProveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Unir(Params), OwnerData);
            object datos;
            if (!datosProveedores.TryGetValue(ProviderName, out datos))
            {
                throw new FaultException("No hay datos del proveedor " + ProviderName);
            }
            RecsOut = 1;
            OwnerData = CommandText + "|" + Unir(Params);
            return datos;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Unir(Data));
            return ProviderName + "|" + Unir(Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return string.Join(",", datosProveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName, OwnerData);
            return Unir(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Unir(ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = Unir(ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", Unir(pArrPrograma), pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)Path.Combine(Environment.CurrentDirectory, programa.ToString())).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pStError = "";
            return 0;
        }
    }
}
