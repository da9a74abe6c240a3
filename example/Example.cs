/*
 * Logs in to an app server through a ComServiceBridge.AppServerComBridge, taking host and port,
 * service name, user and password from the four command-line arguments, and prints the login code
 * and error text. Only when that code is 0 does it print the server's date and provider names; the
 * using block then disposes the bridge.
 */
using System;

namespace Example
{
    /// <summary>
    /// Does the COM client's part: Example.exe server service user password
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (ComServiceBridge.AppServerComBridge bridge = new ComServiceBridge.AppServerComBridge())
            {
                bridge.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int result = bridge.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + result + " " + error);
                if (result == 0)
                {
                    Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
                    Console.WriteLine("AS_GetProviderNames: " + bridge.AS_GetProviderNames());
                }
            }
        }
    }
}
