// Stand-in for ILVSLib's Datastore: a database on a Firebird server through FirebirdClient.
// With no user, Firebird's usual ISC_USER / ISC_PASSWORD environment variables give the login.
using System;
using System.Data;
using FirebirdSql.Data.FirebirdClient;

namespace ILVSLib.Datastores
{
    public class Datastore
    {
        private FbConnection m_Connection;

        public Datastore(string server, string database, int port, string userId, string password)
        {
            bool noLogin = string.IsNullOrEmpty(userId);
            FbConnectionStringBuilder csb = new FbConnectionStringBuilder
            {
                Database = database,
                UserID = noLogin ? Environment.GetEnvironmentVariable("ISC_USER") : userId,
                Password = noLogin ? Environment.GetEnvironmentVariable("ISC_PASSWORD") : password
            };
            if (!string.IsNullOrEmpty(server))
                csb.DataSource = server;
            if (port != 0)
                csb.Port = port;
            m_Connection = new FbConnection(csb.ToString());
            m_Connection.Open();
        }

        /// <summary>
        /// Runs a query; values are its parameters @p0, @p1, ...
        /// </summary>
        public DataTable CreateAndLoadDatatable(string name, string sql, params object[] values)
        {
            DataTable res = new DataTable(name);
            new FbDataAdapter(CreateCommand(sql, values)).Fill(res);
            return res;
        }

        public int Execute(string sql, params object[] values)
        {
            return CreateCommand(sql, values).ExecuteNonQuery();
        }

        private FbCommand CreateCommand(string sql, object[] values)
        {
            FbCommand cmd = new FbCommand(sql, m_Connection);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return cmd;
        }

        public void Close()
        {
            m_Connection.Close();
        }
    }
}
