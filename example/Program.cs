// Does what a COM client does with KNmCtartBD.KNmCtart:
// dotnet run --project example -- HOST PORT USER PASSWORD [SQL ...]
using System;
using KNmCtartBD;
using Midas;

public static class Program
{
    public static int Main(string[] args)
    {
        KNmCtart tServidor = new KNmCtart();
        // Host and port are set before ProgramLogin, the same order StandIn.Conectar follows.
        tServidor.Set_Appserver(args[0], args[1]);
        object tDatos;
        string tTexto;
        int tRetorno = tServidor.ProgramLogin(new object[] { args[2], args[3] }, out tDatos,
            out tTexto);
        Console.WriteLine("ProgramLogin: " + tRetorno);
        // A result of 1 is taken as a refused login: tTexto holds the reason, which is printed
        // before exiting with code 1.
        if (tRetorno == 1)
        {
            Console.WriteLine(tTexto);
            tServidor.Dispose();
            return 1;
        }
        Console.WriteLine("BuscarFechaServidor: " + tServidor.BuscarFechaServidor());
        // Arguments from index 4 on are SQL statements, and each one is run on its own.
        for (int i = 4; i < args.Length; i++)
        {
            Console.WriteLine("EjecutarSQL " + args[i] + ": "
                + tServidor.EjecutarSQL(new object[] { args[i] }, out tDatos, out tTexto));
            if (tTexto != "")
            {
                Console.WriteLine(tTexto);
            }
            // Items that are object[] rows print comma-separated; any other item, such as a count
            // of affected rows, prints as it is.
            foreach (object tFila in (object[])tDatos)
            {
                Console.WriteLine(tFila is object[] tValores ? string.Join(", ", tValores) : tFila);
            }
        }
        Console.WriteLine("AS_GetProviderNames: " + ((IAppServer)tServidor).AS_GetProviderNames());
        tServidor.Dispose();
        return 0;
    }
}
