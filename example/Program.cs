// Does the desktop client's part: creates the gateway, points it at the application server and
// makes a few calls through it. Arguments: host port user password.
using System;
using ClientGateway;

static class Program
{
    static int Main(string[] args)
    {
        var gateway = new AppServerGateway();
        gateway.Set_Appserver(args[0], args[1]);
        object reply;
        string error;
        var login = gateway.ProgramLogin(new object[] { args[2], args[3] }, out reply, out error);
        Console.WriteLine("Login: " + login + " " + (login == 1 ? error : string.Join(",", (object[])reply)));
        if (login == 1) return 1;
        Console.WriteLine("Server date: " + gateway.BuscarFechaServidor());
        int errorCount, recsOut;
        object ownerData = null, prms = DBNull.Value;
        gateway.AS_ApplyUpdates("Clientes", new byte[] { 1, 2, 3 }, 0, out errorCount, ref ownerData);
        var packet = (byte[])gateway.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref prms, ref ownerData);
        Console.WriteLine("Packet read back: " + BitConverter.ToString(packet));
        object rows;
        gateway.EjecutarSQL(new object[] { "SELECT 1" }, out rows, out error);
        Console.WriteLine("Statement sent back: " + ((object[])rows)[0]);
        gateway.Dispose();
        return 0;
    }
}
