// Stand-in for the remote app server, which is not here: it hosts the project's own contract
// ComServiceBridge.ServiceReference.IAppServerService over net.tcp and answers, in memory, from
// what it is sent. Providers are tables of string records shared by all sessions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppServer
{
    // Mono passes a FaultException's message to the client only with IncludeExceptionDetailInFaults.
    [System.ServiceModel.ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : ComServiceBridge.ServiceReference.IAppServerService
    {
        private static string user;
        private static string password;
        private static Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();
        private static int mailsSent;

        private string loggedUser;
        private string company;
        private List<string> outputs = new List<string>();

        /// <summary>
        /// Opens the app server at net.tcp://localhost:{port}/{service}, accepting one user and password.
        /// </summary>
        public static System.ServiceModel.ServiceHost Open(int port, string service, string user, string password)
        {
            AppServerService.user = user;
            AppServerService.password = password;
            System.ServiceModel.ServiceHost host = new System.ServiceModel.ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(ComServiceBridge.ServiceReference.IAppServerService),
                new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None),
                "net.tcp://localhost:" + port + "/" + service);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            System.ServiceModel.ServiceHost host = Open(int.Parse(args[0]), args[1], args[2], args[3]);
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address.Uri);
            Console.ReadLine();
            host.Close();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN.Length >= 2 && Equals(pDataIN[0], user) && Equals(pDataIN[1], password))
            {
                this.loggedUser = user;
                pDataOUT = new object[] { this.loggedUser };
                pStError = "";
                return 0;
            }
            this.loggedUser = null;
            pDataOUT = new object[0];
            pStError = "Usuario o clave incorrectos";
            return 1;
        }

        private void CheckLogin()
        {
            if (this.loggedUser == null)
            {
                throw new System.ServiceModel.FaultException("No ha ingresado al sistema");
            }
        }

        private List<string> Records(string ProviderName)
        {
            this.CheckLogin();
            List<string> records;
            if (!providers.TryGetValue(ProviderName, out records))
            {
                throw new System.ServiceModel.FaultException("Proveedor desconocido: " + ProviderName);
            }
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            this.CheckLogin();
            if (!providers.ContainsKey(ProviderName))
            {
                providers[ProviderName] = new List<string>();
            }
            providers[ProviderName].AddRange(((string)Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<string> records = this.Records(ProviderName);
            List<string> taken = Count < 0 ? records : records.Take(Count).ToList();
            RecsOut = taken.Count;
            return string.Join("\n", taken);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return string.Join("\n", this.Records(ProviderName).Where(r => r.Contains((string)Data[0])));
        }

        public object AS_GetProviderNames()
        {
            this.CheckLogin();
            return string.Join("\n", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return this.Records(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return this.Records(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            List<string> records = this.Records(ProviderName);
            if (CommandText != "DELETE")
            {
                throw new System.ServiceModel.FaultException("Comando no soportado: " + CommandText);
            }
            records.Clear();
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.CheckLogin();
            this.outputs.Add(pStCodProg);
        }

        /// <summary>
        /// Each program's path is the user's folder and the program; a program whose outputs were
        /// updated in this session is marked with "*".
        /// </summary>
        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.CheckLogin();
            pDataOUT = pArrPrograma.Select(p => (object)(pStCodUsua + "/" + p + (this.outputs.Contains((string)p) ? "*" : ""))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.CheckLogin();
            if (this.company == null)
            {
                throw new System.ServiceModel.FaultException("No hay empresa asignada");
            }
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.CheckLogin();
            this.company = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.CheckLogin();
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int EnviaEmail(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            this.CheckLogin();
            mailsSent++;
            pDataOut = new object[] { mailsSent };
            pStError = "";
            return 0;
        }
    }
}
