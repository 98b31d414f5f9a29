/*
 * Runs each KNmFamvc client call against a KNmFamvcWCF host opened in the same process on a fresh
 * net.tcp port, so requests really cross WCF both ways. Each test gets its own host in the
 * constructor, makes clients through Conectado or Ingresado, and Dispose closes those clients and
 * then the host. The server keeps provider rows and params in static dictionaries, so they outlive
 * a host and are shared by every test in the run, while user and company belong to one session.
 * Server faults are expected to reach the caller as COMException carrying the server's message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmFamvcBD.Tests
{
    public class KNmFamvcTests : IDisposable
    {
        /// <summary>
        /// Shared by all instances; xUnit builds one instance per test, so each test takes the next
        /// port, e.g. 8623 for the first and 8624 for the second.
        /// </summary>
        static int puerto = 8623;
        readonly string Direccion = "net.tcp://localhost:" + puerto++;
        ServiceHost host;

        /// <summary>
        /// Every client made through Conectado, so Dispose can close it.
        /// </summary>
        readonly List<KNmFamvc> clientes = new List<KNmFamvc>();
        /// <summary>
        /// Shared out and ref targets for the calls; owner stays null unless a call writes it back.
        /// </summary>
        object data_out, owner;
        string error;

        // A host of its own for each test: Mono's listener can lose a new connection while it drops a closed one.
        public KNmFamvcTests()
        {
            host = KNmFamvcWCF.Abrir(Direccion);
        }

        public void Dispose()
        {
            clientes.ForEach(c => c.Dispose());
            host.Close();
        }

        // Each client is used as soon as it is made: Mono's server waits on a connection that has not yet spoken.
        KNmFamvc Conectado()
        {
            KNmFamvc cliente = new KNmFamvc();
            cliente.Set_Appserver(Direccion, "KNmFamvcWCF");
            clientes.Add(cliente);
            return cliente;
        }

        KNmFamvc Ingresado(string usuario)
        {
            KNmFamvc cliente = Conectado();
            // Login must return 0, so a test built on Ingresado stops here if the server refuses
            // the user.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { usuario, "clave" }, out data_out, out error));
            return cliente;
        }

        [Fact]
        public void ProgramLogin_ConectaEIngresa()
        {
            KNmFamvc cliente = Conectado();
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out data_out, out error));
            Assert.Equal(new object[] { "ana" }, data_out);
            // An empty user name gives return code 1 and the error text rather than a fault.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "", "clave" }, out data_out, out error));
            Assert.Equal("Usuario vacio", error);
        }

        [Fact]
        public void Proveedores_EscribeYLee()
        {
            KNmFamvc cliente = Ingresado("ana");
            object parametros = new object[] { "p1" };
            int errores, recs;
            // The server answers null from AS_ApplyUpdates; the client is expected to give
            // DBNull.Value in its place.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("clientes", new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, -1, out errores, ref owner));
            // Contains rather than equality, since the static provider list may hold names written
            // elsewhere in the run.
            Assert.Contains("clientes", ((string)cliente.AS_GetProviderNames()).Split(','));

            object p = DBNull.Value;
            // Count 1 takes only the first stored row; the server rejects a null CommandText, so
            // this call succeeding means the client does not pass the null through.
            object rta = cliente.AS_GetRecords("clientes", 1, out recs, 0, null, ref p, ref owner);
            Assert.Equal(new object[] { new object[] { 1, "uno" } }, rta);
            Assert.Equal(1, recs);
            // p went out as DBNull.Value and is expected back as an empty string.
            Assert.Equal("", p);
            cliente.AS_GetRecords("clientes", -1, out recs, 0, "", ref parametros, ref owner);
            // Count -1 returns every row; 2 holds only while nothing else in the run writes the
            // clientes provider, whose rows are static on the server.
            Assert.Equal(2, recs);

            // The previous call could replace parametros through ref, so it is set again before
            // AS_Execute stores it.
            parametros = new object[] { "p1" };
            cliente.AS_Execute("clientes", "update", ref parametros, ref owner);
            // AS_GetParams gives back what AS_Execute stored for the same provider name.
            Assert.Equal(new object[] { "p1" }, cliente.AS_GetParams("clientes", ref owner));
        }

        [Fact]
        public void PeticionesPropias_DevuelvenLoEnviado()
        {
            KNmFamvc cliente = Ingresado("ana");
            // The server echoes Data, so this shows DBNull.Value is sent as an array holding one
            // empty string.
            Assert.Equal(new object[] { "" }, cliente.AS_DataRequest("clientes", DBNull.Value));
            Assert.Equal(new object[] { 7 }, cliente.AS_RowRequest("clientes", new object[] { 7 }, 1, ref owner));
        }

        [Fact]
        public void BuscarFechaServidor_DaLaFechaDelServidor()
        {
            KNmFamvc cliente = Ingresado("ana");
            // Server and test read the same machine clock, so a minute each way covers the time
            // the call takes.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ServiciosDePrograma()
        {
            KNmFamvc cliente = Ingresado("ana");
            cliente.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "", "U", "ana", out data_out);
            Assert.Equal(new object[] { "NM01.exe", "NM02.exe" }, data_out);
            cliente.ActualizarSalidas("NM01");
            Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));
            cliente.AsignaEmpresa(new object[] { "E01" });
            cliente.EjecutarSQL(new object[] { "select 1" }, out data_out, out error);
            // The company set by AsignaEmpresa stays in the session and comes back third from
            // EjecutarSQL.
            Assert.Equal("E01", ((object[])data_out)[2]);
        }

        [Fact]
        public void Generic_EnviaVacioPorDBNull()
        {
            KNmFamvc cliente = Ingresado("ana");
            // DBNull.Value goes out as a one-element array, so the server counts 1 and echoes it
            // back.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out data_out));
            Assert.Equal(new object[] { "" }, data_out);
        }

        [Fact]
        public void EjecutarSQL_DevuelveTextoUsuarioYEmpresa()
        {
            KNmFamvc cliente = Ingresado("ana");
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "select 1" }, out data_out, out error));
            // Without AsignaEmpresa the session's company is still null.
            Assert.Equal(new object[] { "select 1", "ana", null }, data_out);
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "" }, out data_out, out error));
            Assert.Equal("Texto SQL vacio", error);
        }

        [Fact]
        public void Dispose_CierraLaConexion()
        {
            KNmFamvc cliente = Ingresado("ana");
            cliente.Dispose();
            // After Dispose a call is expected to fail as COMException rather than as a WCF
            // exception.
            Assert.Throws<COMException>(() => cliente.Generic(new object[] { 1 }, out data_out));
        }

        [Fact]
        public void FallasDelServidor_LleganComoCOMException()
        {
            object p = DBNull.Value;
            int recs;
            KNmFamvc cliente = Conectado();
            // Before any login the server's session check faults, and its message, which names
            // ProgramLogin, reaches the caller.
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => cliente.Generic(new object[] { 1 }, out data_out)).Message);
            cliente.ProgramLogin(new object[] { "ana", "clave" }, out data_out, out error);
            // The fault text arrives unchanged, exactly the server's message with the provider
            // name.
            Assert.Equal("Proveedor desconocido: nadie", Assert.Throws<COMException>(() => cliente.AS_GetRecords("nadie", -1, out recs, 0, "", ref p, ref owner)).Message);
        }

        [Fact]
        public void SesionPerdida_IngresaDeNuevoDondeHayReintento()
        {
            object p = DBNull.Value;
            int recs, errores;
            // Five clients of one user, each in a session of its own; only rechazado's latest
            // login fails.
            KNmFamvc lector = Ingresado("luis"), escritor = Ingresado("luis"), sql = Ingresado("luis"), generico = Ingresado("luis"), rechazado = Ingresado("luis");
            // Stored in the server's static dictionary, so this row survives the host restart
            // below.
            lector.AS_ApplyUpdates("perdida", new object[] { new object[] { 1 } }, -1, out errores, ref owner);
            Assert.Equal(1, rechazado.ProgramLogin(new object[] { "", "clave" }, out data_out, out error));

            // A new host at the same address has no logged-in session, so every next call first
            // meets the server's session fault.
            host.Close();
            host = KNmFamvcWCF.Abrir(Direccion);

            // Still reading the 1 row means AS_GetRecords is expected to log in again and repeat
            // the call.
            lector.AS_GetRecords("perdida", -1, out recs, 0, "", ref p, ref owner);
            Assert.Equal(1, recs);
            Assert.Equal(DBNull.Value, escritor.AS_ApplyUpdates("perdida", new object[] { new object[] { 2 } }, -1, out errores, ref owner));
            // The repeated login used the same user, as luis comes back as the second value.
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 1" }, out data_out, out error));
            Assert.Equal("luis", ((object[])data_out)[1]);
            // Generic is expected not to retry: its fault ends with a message asking the user to
            // log in again.
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(() => generico.Generic(new object[] { 1 }, out data_out)).Message);
            // rechazado's last login data had an empty user, so logging in again fails with the
            // login's own error text.
            Assert.Equal("Usuario vacio", Assert.Throws<COMException>(() => rechazado.AS_GetRecords("perdida", -1, out recs, 0, "", ref p, ref owner)).Message);
        }
    }
}
