// Does the COM client's part: mono Example.exe host:port service user
using System;
using System.Text;
using KNmPrGeoBD;

namespace Example
{
    /// <summary>
    /// Runs one pass through login, server date, apply and read-back against the server named on
    /// the command line.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (KNmPrGeo server = new KNmPrGeo())
            {
                // args[0] is host or host:port and args[1] is the service name; both are set
                // before any call below.
                server.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                // args[2] is the user; a result of 1 means the login failed and error holds the
                // reason.
                int login = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + (login == 1 ? " " + error : ""));
                if (login == 1)
                    return;
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

                // With user ana, the packet is the UTF-8 bytes of "EMPLEADOS 1 ana".
                object packet = Encoding.UTF8.GetBytes("EMPLEADOS 1 " + args[2]);
                object ownerData = null;
                int errorCount;
                server.AS_ApplyUpdates("dspEmpleados", packet, 0, out errorCount, ref ownerData);
                // This prints the local packet that was sent, not anything the call returned.
                Console.WriteLine("AS_ApplyUpdates: " + Encoding.UTF8.GetString((byte[])packet) + ", errores " + errorCount);

                object parameters = DBNull.Value;
                int recsOut;
                object records = server.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString((byte[])records) + ", registros " + recsOut);
            }
        }
    }
}
