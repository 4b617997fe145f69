using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using ClientGateway;
using Midas;
using Xunit;

// Runs the gateway as the desktop client does, against the stand-in application server hosted here.
public class AppServerGatewayTests : IDisposable
{
    readonly int port = FreePort();
    readonly AppServerGateway gateway = new AppServerGateway();
    ServiceHost host;
    object reply, ownerData;
    string error;
    int count;

    /// <summary>
    /// xUnit makes a new instance for each test, so each test has its own port, host and gateway.
    /// </summary>
    public AppServerGatewayTests()
    {
        host = AppServerService.Start(port);
        gateway.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        // Abort ends the host at once, without waiting for sessions that are still open.
        host.Abort();
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var free = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return free;
    }

    int Login(string user)
    {
        return gateway.ProgramLogin(new object[] { user, "secret" }, out reply, out error);
    }

    // Drops the gateway's channel: the server goes away and comes back on the same port. Under
    // Mono the next call on the old channel then fails with a TimeoutException.
    void Restart()
    {
        host.Close();
        host = AppServerService.Start(port);
    }

    static string ServerOutput(Action call)
    {
        var before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { call(); } finally { Console.SetOut(before); }
        return output.ToString();
    }

    [Fact]
    public void ProgramLoginAnswersWithTheServersReply()
    {
        Assert.Equal(0, Login("ana"));
        Assert.Equal(new object[] { "ana" }, reply);
        Assert.Equal(1, Login(""));
        Assert.Equal("The user is empty", error);
    }

    [Fact]
    public void ReadsThroughIAppServer()
    {
        Login("ana");
        IAppServer server = gateway;
        server.AS_ApplyUpdates("Read", new byte[] { 7, 8 }, 0, out count, ref ownerData);
        object prms = 5;
        Assert.Equal(new byte[] { 7, 8 }, server.AS_GetRecords("Read", -1, out count, 0, null, ref prms, ref ownerData));
        // The count is the stored packet's 2 bytes.
        Assert.Equal(2, count);
        Assert.Equal("", prms);
        prms = DBNull.Value;
        Assert.Null(server.AS_GetRecords("None", -1, out count, 0, "", ref prms, ref ownerData));
        Assert.Null(server.AS_GetParams("None", ref ownerData));
        Assert.Equal(42, server.AS_RowRequest("Read", 42, 0, ref ownerData));
        Assert.Equal(1, server.AS_DataRequest("Read", DBNull.Value));
        // The provider list is shared by every session and test, so only membership is checked.
        Assert.Contains("Read", ((string)server.AS_GetProviderNames()).Split(','));
    }

    [Fact]
    public void WritesThroughIAppServer()
    {
        Login("ana");
        IAppServer server = gateway;
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Write", new byte[] { 1, 2, 3 }, 0, out count, ref ownerData));
        Assert.Equal(0, count);
        object prms = "";
        Assert.Equal(new byte[] { 1, 2, 3 }, server.AS_GetRecords("Write", -1, out count, 0, "", ref prms, ref ownerData));
        prms = "codigo=7";
        // AS_Execute stores prms under the provider name, and AS_GetParams reads it back.
        server.AS_Execute("Write", "UPDATE", ref prms, ref ownerData);
        Assert.Equal("codigo=7", server.AS_GetParams("Write", ref ownerData));
    }

    [Fact]
    public void GenericSendsDBNullAsAnEmptyString()
    {
        Login("ana");
        // Generic echoes what it receives and returns its length, so 1 and a reply of one empty
        // string show how DBNull is sent.
        Assert.Equal(1, gateway.Generic(DBNull.Value, out reply));
        Assert.Equal(new object[] { "" }, reply);
    }

    [Fact]
    public void BuscarFechaServidorGivesTheServersDate()
    {
        Login("ana");
        Assert.InRange(gateway.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidasReachesTheSession()
    {
        Login("ana");
        Assert.Contains("ActualizarSalidas ana NOM01", ServerOutput(() => gateway.ActualizarSalidas("NOM01")));
    }

    [Fact]
    public void BuscarPathProgramaArregloGivesEachProgramsPath()
    {
        Login("ana");
        gateway.BuscarPathProgramaArreglo(new object[] { "NOM01", "CON02" }, "", "A", "ana", out reply);
        Assert.Equal(new object[] { "NOM01.exe", "CON02.exe" }, reply);
    }

    [Fact]
    public void GenerarRMTAnswersTheServer()
    {
        Login("ana");
        Assert.Equal(3, gateway.GenerarRMT(new object[] { "a", "b", "c" }));
    }

    [Fact]
    public void AsignaEmpresaReachesTheSession()
    {
        Login("ana");
        Assert.Contains("AsignaEmpresa ana 12", ServerOutput(() => gateway.AsignaEmpresa(new object[] { 12 })));
    }

    [Fact]
    public void EjecutarSQLAnswersTheServer()
    {
        Login("ana");
        Assert.Equal(1, gateway.EjecutarSQL(new object[] { "SELECT 1" }, out reply, out error));
        Assert.Equal(new object[] { "SELECT 1" }, reply);
        Assert.Equal("", error);
    }

    [Fact]
    public void ProcesarProcesarAjusteAndProgresoAnswerTheServer()
    {
        Login("ana");
        Assert.Equal(2, gateway.Procesar(new object[] { "p", 1 }, out reply, out error));
        Assert.Equal(new object[] { "p", 1 }, reply);
        Assert.Equal(1, gateway.ProcesarAjuste(new object[] { "a" }, out reply, out error));
        Assert.Equal(new object[] { "a" }, reply);
        Assert.Equal(1, gateway.Progreso(new object[] { 50 }, out reply, out error));
        Assert.Equal(new object[] { 50 }, reply);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Login("ana");
        gateway.Dispose();
        // After Dispose the gateway is expected to raise COMException instead of reaching the
        // server.
        Assert.Throws<COMException>(() => gateway.BuscarFechaServidor());
    }

    [Fact]
    public void ServerFaultsReachTheCallerAsComExceptions()
    {
        IAppServer server = gateway;
        object prms = "";
        var calls = new Action[]
        {
            () => server.AS_ApplyUpdates("Fault", new byte[0], 0, out count, ref ownerData),
            () => server.AS_GetRecords("Fault", -1, out count, 0, "", ref prms, ref ownerData),
            () => server.AS_DataRequest("Fault", DBNull.Value),
            () => server.AS_GetProviderNames(),
            () => server.AS_GetParams("Fault", ref ownerData),
            () => server.AS_RowRequest("Fault", 1, 0, ref ownerData),
            () => server.AS_Execute("Fault", "", ref prms, ref ownerData),
            () => gateway.Generic(DBNull.Value, out reply),
            () => gateway.BuscarFechaServidor(),
            () => gateway.ActualizarSalidas("NOM01"),
            () => gateway.BuscarPathProgramaArreglo(new object[0], "", "", "", out reply),
            () => gateway.GenerarRMT(new object[0]),
            () => gateway.AsignaEmpresa(new object[] { 1 }),
            () => gateway.EjecutarSQL(new object[0], out reply, out error),
            () => gateway.Procesar(new object[0], out reply, out error),
            () => gateway.ProcesarAjuste(new object[0], out reply, out error),
            () => gateway.Progreso(new object[0], out reply, out error),
        };
        foreach (var call in calls)
            Assert.Equal("The session has not logged in", Assert.Throws<COMException>(call).Message);
    }

    [Fact]
    public void DroppedChannelIsRetriedAfterLoggingInAgain()
    {
        Login("ana");
        Restart();
        // The new host has no logged-in session, so this succeeds only if the gateway reconnects
        // and logs in again before retrying.
        Assert.Equal(1, gateway.EjecutarSQL(new object[] { "SELECT 2" }, out reply, out error));
        Assert.Equal(new object[] { "SELECT 2" }, reply);
        gateway.AS_ApplyUpdates("Retry", new byte[] { 9 }, 0, out count, ref ownerData);
        Restart();
        object prms = "";
        Assert.Equal(new byte[] { 9 }, gateway.AS_GetRecords("Retry", -1, out count, 0, "", ref prms, ref ownerData));
    }

    [Fact]
    public void DroppedChannelIsNotRetriedByGenericOrAS_Execute()
    {
        Login("ana");
        Restart();
        // These two calls are expected to fail with a COMException on the dropped channel instead
        // of logging in again.
        Assert.Throws<COMException>(() => gateway.Generic(DBNull.Value, out reply));
        object prms = "";
        Assert.Throws<COMException>(() => gateway.AS_Execute("Drop", "", ref prms, ref ownerData));
    }

    [Fact]
    public void WithTheServerGoneProgramLoginAndProcesarReturnTheError()
    {
        // Under Mono a net.tcp channel connects when it is made, and after one failed call on it the
        // next fails with an IOException: each call gets a fresh channel to a server that then goes.
        Login("ana");
        host.Close();
        // With no server, ProgramLogin is expected to return 0 rather than 1 and leave the cause
        // in error.
        Assert.Equal(0, Login("ana"));
        Assert.NotEmpty(error);
        host = AppServerService.Start(port);
        // Calling Set_Appserver again points the gateway at the new host before the next login.
        gateway.Set_Appserver("localhost", port.ToString());
        Login("ana");
        host.Close();
        Assert.Equal(0, gateway.Procesar(new object[0], out reply, out error));
        Assert.NotEmpty(error);
    }

    [Fact]
    public void RefusedLoginDuringRetryRaisesItsError()
    {
        Login("");
        Restart();
        Assert.Equal("The user is empty", Assert.Throws<COMException>(() => gateway.EjecutarSQL(new object[0], out reply, out error)).Message);
    }
}
