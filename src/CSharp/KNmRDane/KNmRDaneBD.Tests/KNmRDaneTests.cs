/*
 * xUnit tests that drive KNmRDane against ServicioKNmRDane hosted in the same process, so the
 * server's console output and current directory are the test's own. Each test that needs a session
 * calls Login first, because the server throws for every call before ProgramLogin, and Dispose
 * aborts the host. ReiniciarServidor replaces the host on the same port, which drops each
 * server-side session but keeps the provider data held in the server's static dictionary. Most
 * expected values follow from the server joining its arguments with "|" or echoing its input.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmRDaneWCF;
using Xunit;

namespace KNmRDaneBD.Tests
{
    // Each test hosts the stand-in server on its own loopback port and reaches it through
    // a KNmRDane joined as the Kactus client joins it: Set_Appserver, then ProgramLogin.
    public class KNmRDaneTests : IDisposable
    {
        /// <summary>
        /// Chosen once here and reused by ReiniciarServidor, so the address given to the client
        /// stays valid across restarts.
        /// </summary>
        readonly int puerto;
        /// <summary>
        /// Replaced by ReiniciarServidor, which is why it is not readonly.
        /// </summary>
        ServiceHost host;
        readonly KNmRDane kactus = new KNmRDane();

        public KNmRDaneTests()
        {
            // Port 0 lets the system pick an unused loopback port; the listener is stopped so the
            // ServiceHost can bind that port next.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServicioKNmRDane.Abrir("localhost", puerto);
            kactus.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            // Abort ends the host at once without waiting for open sessions to close.
            host.Abort();
        }

        int Login(string clave, out object dataOut, out string txtError)
        {
            return kactus.ProgramLogin(new object[] { "ana", clave }, out dataOut, out txtError);
        }

        /// <summary>
        /// Asserts a successful login; other calls need it, since the server throws "Sesión no
        /// iniciada" for a session with no user.
        /// </summary>
        void Login()
        {
            object dataOut;
            string txtError;
            Assert.Equal(0, Login("secreto", out dataOut, out txtError));
        }

        /// <summary>
        /// The reopened host creates new per-session instances with no logged-in user, while
        /// datosProveedores is static and keeps what earlier tests saved.
        /// </summary>
        void ReiniciarServidor()
        {
            host.Close();
            host = ServicioKNmRDane.Abrir("localhost", puerto);
        }

        object Guardar(string proveedor, string datos)
        {
            int errorCount;
            object ownerData = "";
            return kactus.AS_ApplyUpdates(proveedor, Encoding.UTF8.GetBytes(datos), 0, out errorCount, ref ownerData);
        }

        /// <summary>
        /// The server overwrites OwnerData with CommandText and the joined Params, e.g. Params
        /// {"a","b"} gives "SELECT|a|b".
        /// </summary>
        object Leer(string proveedor, ref object parametros, out object ownerData)
        {
            int recsOut;
            ownerData = "";
            return kactus.AS_GetRecords(proveedor, -1, out recsOut, 0, "SELECT", ref parametros, ref ownerData);
        }

        /// <summary>
        /// Works because the server runs in this process, so the line Registrar writes lands in the
        /// StringWriter; the finally restores Console.Out even if the call throws.
        /// </summary>
        string SalidaDelServidor(Action llamada)
        {
            TextWriter anterior = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try { llamada(); } finally { Console.SetOut(anterior); }
            return salida.ToString();
        }

        #region Llamadas de KNmRDane

        [Fact]
        public void ProgramLogin_inicia_la_sesion()
        {
            object dataOut;
            string txtError;
            Assert.Equal(0, Login("secreto", out dataOut, out txtError));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", txtError);
        }

        [Fact]
        public void BuscarFechaServidor_da_la_fecha_del_servidor()
        {
            Login();
            Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AS_ApplyUpdates_guarda_y_su_respuesta_nula_llega_como_DBNull()
        {
            Login();
            int errorCount;
            object ownerData = "";
            // The server returns null here; the test expects the client to hand it on as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("Guardados", new byte[] { 1, 2 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            // Contains rather than Equal because the provider dictionary is static, so names saved
            // by other tests can also appear, joined with commas.
            Assert.Contains("Guardados", (string)kactus.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetRecords_lee_lo_guardado_y_devuelve_Params_vacio()
        {
            Login();
            Guardar("Empleados", "<ROW/>");
            object parametros = new object[] { "a", "b" };
            object ownerData;
            Assert.Equal("<ROW/>", Encoding.UTF8.GetString((byte[])Leer("Empleados", ref parametros, out ownerData)));
            // The server sets OwnerData from CommandText and Params.
            Assert.Equal("SELECT|a|b", ownerData);
            // The server leaves Params unchanged, yet the test expects the client to give back ""
            // in it.
            Assert.Equal("", parametros);
        }

        [Fact]
        public void Las_demas_llamadas_de_proveedor_llegan_al_servidor()
        {
            Login();
            object ownerData = "dueño";
            // Each reply is its arguments joined with "|": the name and owner data give "P|dueño",
            // and adding row and request type gives "P|fila|2|dueño".
            Assert.Equal("P|dueño", kactus.AS_GetParams("P", ref ownerData));
            Assert.Equal("P|fila|2|dueño", kactus.AS_RowRequest("P", "fila", 2, ref ownerData));
            Assert.Equal("P|a|b", kactus.AS_DataRequest("P", new object[] { "a", "b" }));
            object parametros = "x";
            // AS_Execute returns nothing; the server's joined text comes back through ref
            // OwnerData.
            kactus.AS_Execute("P", "EXEC", ref parametros, ref ownerData);
            Assert.Equal("P|EXEC|x|dueño", ownerData);
        }

        [Fact]
        public void Generic_devuelve_lo_que_el_servidor_responde()
        {
            Login();
            object dataOut;
            // The server returns the array's length, 2, and echoes the array as dataOut.
            Assert.Equal(2, kactus.Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { "a", 7 }, (object[])dataOut);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_da_la_ruta_de_cada_programa()
        {
            Login();
            object dataOut;
            kactus.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "", "A", "ana", out dataOut);
            // The server runs in this process, so its Environment.CurrentDirectory is the test's
            // own.
            Assert.Equal(Path.Combine(Environment.CurrentDirectory, "NOM001"), ((object[])dataOut)[0]);
        }

        [Fact]
        public void ActualizarSalidas_llega_al_servidor()
        {
            Login();
            // ActualizarSalidas returns nothing, so the test checks the line Registrar printed.
            Assert.Contains("ActualizarSalidas(NOM001)", SalidaDelServidor(() => kactus.ActualizarSalidas("NOM001")));
        }

        [Fact]
        public void GenerarRMT_da_la_respuesta_del_servidor()
        {
            Login();
            // The server answers with the number of elements sent, 3.
            Assert.Equal(3, kactus.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_llega_al_servidor()
        {
            Login();
            Assert.Contains("AsignaEmpresa(01)", SalidaDelServidor(() => kactus.AsignaEmpresa(new object[] { "01" })));
        }

        [Fact]
        public void EjecutarSQL_da_la_respuesta_del_servidor()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_reconecta_inicia_sesion_y_repite_la_llamada()
        {
            Login();
            Guardar("Reconexion", "<ROW/>");
            ReiniciarServidor();
            object parametros = "";
            object ownerData;
            // The new server session has no user, so this read succeeds only if the client
            // reconnects, logs in again and repeats the call; "<ROW/>" is still there because the
            // dictionary survives the restart.
            Assert.Equal("<ROW/>", Encoding.UTF8.GetString((byte[])Leer("Reconexion", ref parametros, out ownerData)));

            ReiniciarServidor();
            // The same recovery is expected for AS_ApplyUpdates, whose null reply again arrives as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, Guardar("Reconexion", "<ROW2/>"));

            ReiniciarServidor();
            object dataOut;
            string error;
            // And for EjecutarSQL, whose 0 result requires a non-empty first element.
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        }

        [Fact]
        public void Un_fallo_del_servidor_llega_como_COMException_con_su_mensaje()
        {
            // No Login here, so the server throws its FaultException; the test expects that text
            // inside a COMException's message.
            COMException e = Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
            Assert.Contains("Sesión no iniciada", e.Message);
        }

        [Fact]
        public void Tras_Dispose_una_llamada_falla_con_COMException()
        {
            Login();
            kactus.Dispose();
            Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
        }

        #endregion

        #region Ramas y errores

        [Fact]
        public void ProgramLogin_rechazado_da_1_y_el_texto_del_servidor()
        {
            object dataOut;
            string txtError;
            // The empty password fails the server's IsNullOrEmpty check, which returns 1 with this
            // text.
            Assert.Equal(1, Login("", out dataOut, out txtError));
            Assert.Equal("Usuario y contraseña son obligatorios", txtError);
        }

        [Fact]
        public void ProgramLogin_con_el_enlace_caido_da_0_y_el_texto_del_error()
        {
            Login();
            ReiniciarServidor();
            object dataOut;
            string txtError;
            // After a restart, ProgramLogin is expected to return 0 with dataOut set to the
            // integer 0 and some error text, not a new session.
            Assert.Equal(0, Login("secreto", out dataOut, out txtError));
            Assert.Equal(0, dataOut);
            Assert.False(string.IsNullOrEmpty(txtError));
        }

        [Fact]
        public void AS_GetRecords_de_un_proveedor_sin_datos_da_COMException_que_lo_nombra()
        {
            Login();
            object parametros = "";
            object ownerData;
            // The server faults with "No hay datos del proveedor SinDatos", which the message must
            // contain.
            COMException e = Assert.Throws<COMException>(() => Leer("SinDatos", ref parametros, out ownerData));
            Assert.Contains("SinDatos", e.Message);
        }

        [Fact]
        public void AS_GetRecords_envia_Params_DBNull_o_un_solo_valor_como_un_elemento()
        {
            Login();
            Guardar("Params", "<ROW/>");
            object parametros = DBNull.Value;
            object ownerData;
            // The server joins Params into OwnerData, so DBNull gives "SELECT|" and a single "x"
            // gives "SELECT|x".
            Leer("Params", ref parametros, out ownerData);
            Assert.Equal("SELECT|", ownerData);
            parametros = "x";
            Leer("Params", ref parametros, out ownerData);
            Assert.Equal("SELECT|x", ownerData);
        }

        [Fact]
        public void Generic_y_AS_DataRequest_envian_DBNull_como_un_elemento_vacio()
        {
            Login();
            object dataOut;
            // Generic shows the element itself: length 1 and dataOut {""}.
            Assert.Equal(1, kactus.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
            Assert.Equal("P|", kactus.AS_DataRequest("P", DBNull.Value));
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_BuscarFechaServidor_da_el_mensaje_de_inactividad()
        {
            Login();
            ReiniciarServidor();
            // No server method writes this text; unlike the calls in the reconnection test,
            // BuscarFechaServidor is expected to fail after a restart with this message.
            COMException e = Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_el_inicio_de_sesion_rechazado_da_COMException_con_su_texto()
        {
            object dataOut;
            string txtError;
            Login("", out dataOut, out txtError);
            ReiniciarServidor();
            object parametros = "";
            object ownerData;
            // The login before the restart was rejected; the read is expected to fail with exactly
            // the server's rejection text as the message.
            COMException e = Assert.Throws<COMException>(() => Leer("Empleados", ref parametros, out ownerData));
            Assert.Equal("Usuario y contraseña son obligatorios", e.Message);
        }

        #endregion
    }
}
