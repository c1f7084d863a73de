// Stand-in for the application server's IKBpParfvWCF service: each session logs in, then answers
// from the in-memory SQLite database, where a provider is the table of that name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KBpParfvBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KBpParfvServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    class KBpParfvWCF : IKBpParfvWCF
    {
        static readonly SqliteConnection db = Open();
        string user, company;

        static SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            return connection;
        }

        // A query gives its rows (at most max where max >= 0), each an object[]; a statement gives {rows affected}.
        static object[] Run(string sql, IEnumerable<object> arguments, int max = -1)
        {
            lock (db)
                using (SqliteCommand command = new SqliteCommand(sql, db))
                {
                    foreach (object argument in arguments)
                        command.Parameters.Add(new SqliteParameter { Value = argument });
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.FieldCount == 0)
                            return new object[] { reader.RecordsAffected };
                        List<object> rows = new List<object>();
                        while ((max < 0 || rows.Count < max) && reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            for (int i = 0; i < row.Length; i++)
                                row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                            rows.Add(row);
                        }
                        return rows.ToArray();
                    }
                }
        }

        static object[] Run(string sql, params object[] arguments)
        {
            return Run(sql, (IEnumerable<object>)arguments);
        }

        // The non-empty items of a MIDAS Params value, to bind in order.
        static IEnumerable<object> Arguments(object value)
        {
            return (value as object[] ?? new[] { value }).Where(item => item != null && !"".Equals(item));
        }

        static object[] Columns(string table)
        {
            return Run("PRAGMA table_info(" + table + ")").Select(row => ((object[])row)[1]).ToArray();
        }

        void CheckLogin()
        {
            if (user == null)
                throw new FaultException("La sesión no ha ingresado: llame primero ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "El usuario está vacío";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            return 0;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = null;
            pStError = "";
            try
            {
                pDataOUT = Run((string)pDataIN[0], pDataIN.Skip(1));
                return 0;
            }
            catch (SqliteException e)
            {
                pStError = e.Message;
                return 1;
            }
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            return Run("SELECT name FROM sqlite_master WHERE type = 'table'").Select(row => ((object[])row)[0]).ToArray();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return Columns(ProviderName);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            object[] rows = Run(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText, Arguments(Params), Count);
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            List<object> errors = new List<object>();
            foreach (object[] row in (object[])Delta)
                try
                {
                    Run("INSERT INTO " + ProviderName + " VALUES (" + string.Join(", ", row.Select(value => "?")) + ")", row);
                }
                catch (SqliteException e)
                {
                    errors.Add(e.Message);
                }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : errors.ToArray();
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            object[] rows = Run("SELECT * FROM " + ProviderName + " WHERE " + Columns(ProviderName)[0] + " = ?", new[] { Row }, 1);
            return rows.FirstOrDefault();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            OwnerData = Run(CommandText, Arguments(Params))[0];
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Data;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = (string)pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataOUT.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Run("CREATE TABLE IF NOT EXISTS SALIDAS (CODIGO, USUARIO, FECHA)");
            Run("INSERT INTO SALIDAS VALUES (?, ?, ?)", pStCodProg, user, DateTime.Now);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            Run("CREATE TABLE IF NOT EXISTS RMT (DATOS)");
            Run("INSERT INTO RMT VALUES (?)", string.Join("|", pDataIN));
            return Convert.ToInt32(((object[])Run("SELECT COUNT(*) FROM RMT")[0])[0]);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(program => ((object[])Run("SELECT PATH FROM PROGRAMAS WHERE CODIGO = ?", program).FirstOrDefault() ?? new object[1])[0]).ToArray();
        }
    }
}
