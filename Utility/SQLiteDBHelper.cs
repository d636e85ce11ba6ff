/*
 * Runs SQL against a local SQLite file through static methods. Each query method builds its
 * command in CreateCommand, which either joins the open transaction on its shared connection or
 * opens a fresh connection, and ends in Release, which closes only such a fresh connection.
 * ExecuteReader is the one method that skips Release and leaves the closing to the reader it
 * returns. GetId combines MAX over a table's key column with an in-process record of the ids it
 * has already issued, so several ids can be taken before any insert.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Utility
{
    /// <summary>
    /// 本地SQLite数据库访问。Between BeginTrans and CommitTrans or RollbackTrans every call, from any
    /// thread, runs on the one shared connection and transaction; outside them each call opens its
    /// own connection. A store that does not exist yet is created from schema.sql.
    /// </summary>
    public static class SQLiteDBHelper
    {
        /// <summary>
        /// A relative data source, so the file is looked up from the process's current directory;
        /// OpenConnection parses this same string to decide whether the schema must be created, and
        /// GetId uses it in its keys.
        /// </summary>
        public static string connectionString = "Data Source=caakee.dll";

        private static SQLiteConnection transConnection = null;
        private static SQLiteTransaction transaction = null;
        /// <summary>
        /// Highest id GetId has issued, keyed by connection string plus "|" plus table name, so
        /// another database file starts its own count; guarded by locking this table.
        /// </summary>
        private static Hashtable lastIds = new Hashtable();

        /// <summary>
        /// 打开连接，数据库文件不存在时按schema.sql创建
        /// </summary>
        private static SQLiteConnection OpenConnection()
        {
            string file = new SQLiteConnectionStringBuilder(connectionString).DataSource;
            // Checked before Open, because opening a missing file creates it empty and the check
            // would then find it.
            bool create = !File.Exists(file);
            SQLiteConnection conn = new SQLiteConnection(connectionString);
            conn.Open();
            if (create)
            {
                // The schema comes from the embedded resource Utility.schema.sql and is run as one
                // command on the new connection.
                using (StreamReader sr = new StreamReader(typeof(SQLiteDBHelper).Assembly.GetManifestResourceStream("Utility.schema.sql")))
                using (SQLiteCommand cmd = new SQLiteCommand(sr.ReadToEnd(), conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            return conn;
        }

        private static SQLiteCommand CreateCommand(string sql, SQLiteParameter[] param)
        {
            // While a transaction is open the shared connection is reused so the command takes
            // part in it; otherwise the command gets a connection of its own.
            SQLiteConnection conn = transaction != null ? transConnection : OpenConnection();
            SQLiteCommand cmd = new SQLiteCommand(sql, conn);
            // Stays null outside a transaction, and Release reads this to tell whether it owns the
            // connection.
            cmd.Transaction = transaction;
            if (param != null)
            {
                cmd.Parameters.AddRange(param);
            }
            return cmd;
        }

        /// <summary>
        /// Closes the command's connection unless it belongs to the open transaction.
        /// </summary>
        private static void Release(SQLiteCommand cmd)
        {
            cmd.Parameters.Clear();
            // A command without a transaction has its own connection from CreateCommand, so it is
            // closed here; the shared one stays open until EndTrans.
            if (cmd.Transaction == null)
            {
                cmd.Connection.Close();
            }
            cmd.Dispose();
        }

        public static void BeginTrans()
        {
            transConnection = OpenConnection();
            transaction = transConnection.BeginTransaction();
        }

        public static void CommitTrans()
        {
            // Precondition: BeginTrans must have run, since the transaction is used with no null
            // check here.
            transaction.Commit();
            EndTrans();
        }

        public static void RollbackTrans()
        {
            // The null check makes a rollback with no open transaction, such as after a commit, do
            // nothing, so it can sit in a catch block.
            if (transaction != null)
            {
                transaction.Rollback();
                EndTrans();
            }
        }

        private static void EndTrans()
        {
            // Cleared before the close so that later calls go back to opening their own
            // connections.
            transaction = null;
            transConnection.Close();
            transConnection = null;
        }

        public static int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(sql, null);
        }

        public static int ExecuteNonQuery(string sql, SQLiteParameter[] param)
        {
            SQLiteCommand cmd = CreateCommand(sql, param);
            try
            {
                return cmd.ExecuteNonQuery();
            }
            finally
            {
                Release(cmd);
            }
        }

        /// <summary>
        /// 返回第一行第一列，没有行时返回null
        /// </summary>
        public static object ExecuteScalar(string sql, SQLiteParameter[] param)
        {
            SQLiteCommand cmd = CreateCommand(sql, param);
            try
            {
                return cmd.ExecuteScalar();
            }
            finally
            {
                Release(cmd);
            }
        }

        public static DataTable ExecuteDataTable(string sql)
        {
            return ExecuteDataTable(sql, null);
        }

        public static DataTable ExecuteDataTable(string sql, SQLiteParameter[] param)
        {
            SQLiteCommand cmd = CreateCommand(sql, param);
            try
            {
                DataTable table = new DataTable();
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                {
                    // Fill reads every row before Release closes the connection, so the table
                    // stays usable afterwards.
                    adapter.Fill(table);
                }
                return table;
            }
            finally
            {
                Release(cmd);
            }
        }

        /// <summary>
        /// 返回已经移到第一行的reader；outside a transaction closing the reader closes its connection
        /// </summary>
        public static SQLiteDataReader ExecuteReader(string sql, SQLiteParameter[] param)
        {
            SQLiteCommand cmd = CreateCommand(sql, param);
            // Outside a transaction the connection must outlive this method, so CloseConnection
            // hands its closing to the reader; inside one it must stay open for the commands that
            // follow.
            SQLiteDataReader reader = cmd.ExecuteReader(cmd.Transaction == null ? CommandBehavior.CloseConnection : CommandBehavior.Default);
            // The result of Read is discarded, so an empty result comes back without notice;
            // callers read the first row's columns at once, and HasRows still tells whether there
            // was one.
            reader.Read();
            return reader;
        }

        /// <summary>
        /// 取得新的主键值：the key column is the table name without its last "s" plus "_id" (vouchers
        /// gives voucher_id); every call returns a larger id, also before anything is inserted.
        /// </summary>
        public static int GetId(string tableName)
        {
            // Drops exactly one last character, whatever it is: "vouchers" gives voucher_id, but
            // "tally" would give tall_id.
            string key = tableName.Substring(0, tableName.Length - 1) + "_id";
            object max = ExecuteScalar("SELECT MAX(" + key + ") FROM " + tableName, null);
            // MAX over an empty table gives DBNull, so the first id is 1; a maximum of 41 gives
            // 42.
            int id = (max == null || max == DBNull.Value ? 0 : Convert.ToInt32(max)) + 1;
            lock (lastIds)
            {
                string issued = connectionString + "|" + tableName;
                // If an earlier call issued 42 and nothing was inserted, MAX is still 41 and id is
                // 42 again, so it becomes 43, and 43 is stored for the next call.
                if (lastIds.ContainsKey(issued) && (int)lastIds[issued] >= id)
                {
                    id = (int)lastIds[issued] + 1;
                }
                lastIds[issued] = id;
            }
            return id;
        }
    }
}
