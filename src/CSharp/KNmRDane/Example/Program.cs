// Does the Kactus client's part: mono Example.exe HOST PORT USER PASSWORD
using System;
using System.Text;
using KNmRDaneBD;

namespace Example
{
    class Program
    {
        static int Main(string[] args)
        {
            using (KNmRDane kactus = new KNmRDane())
            {
                // args[0] is the host and args[1] the port, passed as a string; the client is
                // pointed at the server before any call is made.
                kactus.Set_Appserver(args[0], args[1]);

                object dataOut;
                string txtError;
                // ProgramLogin returns 1 when the server rejects the login and puts the server's
                // reason in txtError, so the example stops with exit code 1.
                if (kactus.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError) == 1)
                {
                    Console.WriteLine(txtError);
                    return 1;
                }

                Console.WriteLine("Fecha del servidor: " + kactus.BuscarFechaServidor());

                int errorCount;
                object ownerData = "";
                // Saves one row under "Empleados" first so that the AS_GetRecords below has data
                // to read.
                kactus.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("<DATAPACKET><ROW NOMBRE=\"Ana\"/></DATAPACKET>"), 0, out errorCount, ref ownerData);

                int recsOut;
                object parametros = DBNull.Value;
                // Count -1 and empty CommandText; the reply is cast to byte[] because the row was
                // saved as UTF-8 bytes.
                object datos = kactus.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parametros, ref ownerData);
                Console.WriteLine("Datos de Empleados: " + Encoding.UTF8.GetString((byte[])datos));
            }
            return 0;
        }
    }
}
