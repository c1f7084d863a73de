using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KBpParfvBD.Tests
{
    public class KBpParfvTests : IClassFixture<Server>
    {
        readonly Server server;

        public KBpParfvTests(Server server)
        {
            this.server = server;
        }

        KBpParfv Connect(string user)
        {
            KBpParfv client = new KBpParfv();
            client.Set_Appserver("localhost", server.Port);
            Assert.Equal(user == "" ? 1 : 0, client.ProgramLogin(new object[] { user, "clave" }, out object data, out string error));
            return client;
        }

        static object[] Sql(KBpParfv client, params object[] input)
        {
            Assert.Equal(0, client.EjecutarSQL(input, out object rows, out string error));
            return (object[])rows;
        }

        [Fact]
        public void ProgramLoginWithNoServerReturnsTheConnectionError()
        {
            KBpParfv client = new KBpParfv();
            // FreePort stops its listener before returning, so nothing answers on this port and
            // the login has to fail.
            string port = Server.FreePort();
            client.Set_Appserver("localhost", port);

            Assert.Equal(1, client.ProgramLogin(new object[] { "usuario", "clave" }, out object data, out string error));
            Assert.Contains("net.tcp://localhost:" + port + "/KBpParfvWCF", error);
        }

        [Fact]
        public void ProgramLoginReturnsTheUserAndRefusesAnEmptyOne()
        {
            KBpParfv client = new KBpParfv();
            client.Set_Appserver("localhost", server.Port);
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out object data, out string error));
            Assert.Equal(new object[] { "ana" }, data);

            KBpParfv refused = Connect("");
            COMException fault = Assert.Throws<COMException>(() => refused.Generic(new object[0], out object output));
            Assert.Contains("ProgramLogin", fault.Message);
        }

        [Fact]
        public void EjecutarSQLRunsStatementsAndQueriesAndReturnsTheirErrors()
        {
            KBpParfv client = Connect("ana");
            Sql(client, "CREATE TABLE SQL1 (A, B)");
            Assert.Equal(new object[] { 1 }, Sql(client, "INSERT INTO SQL1 VALUES (?, ?)", 1, "uno"));
            // The integer comes back from SQLite as a long, hence 1L rather than 1.
            Assert.Equal(new object[] { new object[] { 1L, "uno" } }, Sql(client, "SELECT * FROM SQL1 WHERE A = ?", 1));

            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT * FROM NINGUNA" }, out object rows, out string error));
            Assert.Contains("NINGUNA", error);
        }

        [Fact]
        public void AS_GetProviderNamesListsTheTables()
        {
            KBpParfv client = Connect("ana");
            Sql(client, "CREATE TABLE NAMES1 (A)");
            // Contains rather than Equal, because tables made by other tests are in the same
            // database.
            Assert.Contains("NAMES1", (object[])client.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParamsListsTheColumns()
        {
            KBpParfv client = Connect("ana");
            Sql(client, "CREATE TABLE PARAMS1 (A, B)");
            object owner = null;
            Assert.Equal(new object[] { "A", "B" }, client.AS_GetParams("PARAMS1", ref owner));
        }

        [Fact]
        public void AS_ApplyUpdatesReturnsDBNullOrTheFailedRows()
        {
            KBpParfv client = Connect("ana");
            Sql(client, "CREATE TABLE APPLY1 (A, B)");
            object owner = null;
            object delta = new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("APPLY1", delta, -1, out int errors, ref owner));
            Assert.Equal(0, errors);

            // {4} has one value for a two-column table, so only its INSERT fails; each row is
            // tried separately, so row 3 is still added, giving 3 rows in all.
            delta = new object[] { new object[] { 3, "tres" }, new object[] { 4 } };
            Assert.Single((object[])client.AS_ApplyUpdates("APPLY1", delta, -1, out errors, ref owner));
            Assert.Equal(1, errors);
            Assert.Equal(3, Sql(client, "SELECT * FROM APPLY1").Length);
        }

        [Fact]
        public void AS_GetRecordsReadsTheProviderOrTheCommandWithItsParams()
        {
            KBpParfv client = Connect("ana");
            Sql(client, "CREATE TABLE RECORDS1 (A, B)");
            Sql(client, "INSERT INTO RECORDS1 VALUES (1, 'uno'), (2, 'dos')");
            object parameters = DBNull.Value, owner = null;
            // A null command is expected to read the whole provider table, and Count 1 stops the
            // reader after the first row.
            object rows = client.AS_GetRecords("RECORDS1", 1, out int count, 0, null, ref parameters, ref owner);
            Assert.Equal(new object[] { new object[] { 1L, "uno" } }, rows);
            Assert.Equal(1, count);

            parameters = new object[] { 2 };
            rows = client.AS_GetRecords("RECORDS1", -1, out count, 0, "SELECT B FROM RECORDS1 WHERE A = ?", ref parameters, ref owner);
            Assert.Equal(new object[] { new object[] { "dos" } }, rows);
            // The ref Params argument is expected to come back as an empty string.
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_RowRequestFindsTheRowByItsFirstColumn()
        {
            KBpParfv client = Connect("ana");
            Sql(client, "CREATE TABLE ROW1 (A, B)");
            Sql(client, "INSERT INTO ROW1 VALUES (1, 'uno'), (2, 'dos')");
            object owner = null;
            Assert.Equal(new object[] { 2L, "dos" }, client.AS_RowRequest("ROW1", 2, 0, ref owner));
            Assert.Null(client.AS_RowRequest("ROW1", 3, 0, ref owner));
        }

        [Fact]
        public void AS_ExecuteReturnsTheRowsAffected()
        {
            KBpParfv client = Connect("ana");
            Sql(client, "CREATE TABLE EXECUTE1 (A, B)");
            Sql(client, "INSERT INTO EXECUTE1 VALUES (1, 'uno'), (2, 'dos')");
            object parameters = new object[] { "cero", 2 }, owner = null;
            client.AS_Execute("EXECUTE1", "UPDATE EXECUTE1 SET B = ? WHERE A <= ?", ref parameters, ref owner);
            Assert.Equal(2, owner);
        }

        [Fact]
        public void AS_DataRequestSendsTheDataOrAnEmptyItemForDBNull()
        {
            KBpParfv client = Connect("ana");
            Assert.Equal(new object[] { "a", 1 }, client.AS_DataRequest("P", new object[] { "a", 1 }));
            Assert.Equal(new object[] { "" }, client.AS_DataRequest("P", DBNull.Value));
        }

        [Fact]
        public void GenericAnswersWithTheUserAndTheCompanyOfAsignaEmpresa()
        {
            KBpParfv client = Connect("ana");
            client.AsignaEmpresa(new object[] { "EMP1" });
            Assert.Equal(4, client.Generic(new object[] { "x", 2 }, out object data));
            Assert.Equal(new object[] { "ana", "EMP1", "x", 2 }, data);

            // DBNull.Value arrives as one empty item, so the reply is user, company and "", a
            // length of 3.
            Assert.Equal(3, client.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "ana", "EMP1", "" }, data);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersTime()
        {
            Assert.InRange(Connect("ana").BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasRecordsTheProgramAndTheUser()
        {
            KBpParfv client = Connect("luis");
            client.ActualizarSalidas("SAL1");
            Assert.Equal(new object[] { new object[] { "luis" } }, Sql(client, "SELECT USUARIO FROM SALIDAS WHERE CODIGO = 'SAL1'"));
        }

        [Fact]
        public void BuscarPathProgramaArregloFindsEachProgramsPath()
        {
            KBpParfv client = Connect("ana");
            Sql(client, "CREATE TABLE IF NOT EXISTS PROGRAMAS (CODIGO, PATH)");
            Sql(client, "INSERT INTO PROGRAMAS VALUES ('P1', '/bin/p1')");
            client.BuscarPathProgramaArreglo(new object[] { "P1", "P9" }, "", "", "", out object paths);
            Assert.Equal(new object[] { "/bin/p1", null }, paths);
        }

        [Fact]
        public void GenerarRMTAddsARowAndReturnsTheCount()
        {
            KBpParfv client = Connect("ana");
            int count = client.GenerarRMT(new object[] { "a", 1 });
            Assert.Equal(count + 1, client.GenerarRMT(new object[] { "b", 2 }));
            Assert.Contains(new object[] { "b|2" }, Sql(client, "SELECT DATOS FROM RMT"));
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KBpParfv client = Connect("ana");
            client.Dispose();
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }

        [Fact]
        public void AS_GetRecordsAndEjecutarSQLReconnectAfterALostConnection()
        {
            KBpParfv client = Connect("ana");
            // Killing the process drops every session and the database; the next Start listens
            // again on the same Port.
            server.Kill();
            try
            {
                COMException lost = Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "SELECT 0" }, out object rows, out string error));
                // While the server is down, EjecutarSQL is expected to throw a COMException naming
                // the endpoint, not to return status 1.
                Assert.Contains("net.tcp://localhost:" + server.Port + "/KBpParfvWCF", lost.Message);
            }
            finally
            {
                // Restarting in finally leaves a running server for the other tests even when the
                // assertions above fail.
                server.Start();
            }
            object parameters = DBNull.Value, owner = null;
            Assert.Equal(new object[] { new object[] { 1L } }, client.AS_GetRecords("", -1, out int count, 0, "SELECT 1", ref parameters, ref owner));

            server.Kill();
            // This time no failed call comes between the restart and the query, so EjecutarSQL
            // itself has to notice the lost channel and reconnect.
            server.Start();
            Assert.Equal(new object[] { new object[] { 2L } }, Sql(client, "SELECT 2"));
        }
    }
}
