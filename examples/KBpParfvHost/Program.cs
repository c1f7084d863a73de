// Plays the Delphi MIDAS client's part: creates KBpParfv, logs in and calls it.
// dotnet run --project examples/KBpParfvHost -- <host> <port> <user> <password> [sql …]
using System;
using System.Linq;
using System.Runtime.InteropServices;
using KBpParfvBD;

// Prints nested object[] recursively, so a row set shows as "[[1, uno]]". Anything else goes
// through Convert.ToString, which gives "" for null.
static string Show(object value) =>
    value is object[] items ? "[" + string.Join(", ", items.Select(Show)) + "]" : Convert.ToString(value);

KBpParfv server = new KBpParfv();
try
{
    server.Set_Appserver(args[0], args[1]);
    int login = server.ProgramLogin(new object[] { args[2], args[3] }, out object data, out string error);
    Console.WriteLine("ProgramLogin: " + login + " " + Show(data) + " " + error);
    Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
    // Every argument after the user and password is run as its own SQL statement.
    foreach (string sql in args.Skip(4))
    {
        int result = server.EjecutarSQL(new object[] { sql }, out object rows, out error);
        Console.WriteLine(sql + " -> " + (result == 0 ? Show(rows) : error));
    }
    Console.WriteLine("AS_GetProviderNames: " + Show(server.AS_GetProviderNames()));
}
catch (COMException e)
{
    Console.WriteLine(e.Message);
}
server.Dispose();
