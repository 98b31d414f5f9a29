// Does what the Delphi client does through COM: connects, logs in and calls the library.
using System;
using KNmFamvcBD;

class Program
{
    static void Main(string[] args)
    {
        // owner and p are passed by ref; p starts as DBNull.Value, as the tests also pass it when
        // there are no params.
        object data_out, owner = null, p = DBNull.Value;
        string error;
        int errores, recs;
        KNmFamvc cliente = new KNmFamvc();
        // Without an argument it uses the same address the server listens on by default;
        // KNmFamvcWCF is joined to it as the service path.
        cliente.Set_Appserver(args.Length > 0 ? args[0] : "net.tcp://localhost:8523", "KNmFamvcWCF");
        Console.WriteLine("ProgramLogin: " + cliente.ProgramLogin(new object[] { "ana", "clave" }, out data_out, out error) + " " + string.Join(",", (object[])data_out));
        // Called after login, since the server rejects calls from a session that has not logged
        // in; EjecutarSQL later returns this company as its third value.
        cliente.AsignaEmpresa(new object[] { "E01" });
        Console.WriteLine("AS_ApplyUpdates: " + cliente.AS_ApplyUpdates("clientes", new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, -1, out errores, ref owner) + "errores " + errores);
        // Count -1 asks for every stored row of the provider.
        object[] filas = (object[])cliente.AS_GetRecords("clientes", -1, out recs, 0, null, ref p, ref owner);
        foreach (object[] fila in filas)
            Console.WriteLine("AS_GetRecords: " + string.Join(",", fila));
        Console.WriteLine("AS_GetProviderNames: " + cliente.AS_GetProviderNames());
        Console.WriteLine("BuscarFechaServidor: " + cliente.BuscarFechaServidor());
        Console.WriteLine("EjecutarSQL: " + cliente.EjecutarSQL(new object[] { "select * from clientes" }, out data_out, out error) + " " + string.Join(",", (object[])data_out));
        cliente.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "", "U", "ana", out data_out);
        Console.WriteLine("BuscarPathProgramaArreglo: " + string.Join(",", (object[])data_out));
        cliente.Dispose();
    }
}
