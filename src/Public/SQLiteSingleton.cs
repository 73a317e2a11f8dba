/*
 * Runs SQL against a SQLite file: each call opens its own connection through Open, which creates
 * the tables when the file is missing, and disposes that connection when done. The single instance
 * holds no state, so calls share nothing but the file.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace AutoWriteTechnic.Public
{
    //dbSource 为数据库文件路径；文件不存在时按表结构新建
    public class SQLiteSingleton
    {
        private static readonly SQLiteSingleton instance = new SQLiteSingleton();

        private SQLiteSingleton()
        {
        }

        public static SQLiteSingleton GetInstance()
        {
            return instance;
        }

        public DataSet SelectData(string dbSource, string sql)
        {
            using (SQLiteConnection conn = Open(dbSource))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, conn))
            {
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        public int InsertData(string dbSource, string sql, params object[] values)
        {
            // Inserts and single-statement updates share one path; the count returned is the
            // number of rows affected.
            return UpdateData(dbSource, sql, values);
        }

        //values 依次绑定到 sql 中的 @p0、@p1……
        public int UpdateData(string dbSource, string sql, params object[] values)
        {
            using (SQLiteConnection conn = Open(dbSource))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Names are positional: values[0] becomes @p0 and values[1] becomes @p1, so
                    // the argument order must match the SQL; a string that contains quotes is
                    // passed intact.
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                }
                return cmd.ExecuteNonQuery();
            }
        }

        public int DeleteData(string dbSource, string sql)
        {
            // No values are bound, so sql must already be complete text.
            return UpdateData(dbSource, sql);
        }

        //一个事务内执行，返回影响的行数
        public int UpdateData(string dbSource, List<string> sqls)
        {
            int rows = 0;
            using (SQLiteConnection conn = Open(dbSource))
            using (SQLiteTransaction tran = conn.BeginTransaction())
            {
                foreach (string sql in sqls)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn, tran))
                    {
                        rows += cmd.ExecuteNonQuery();
                    }
                }
                // Reached only if every statement succeeded; an exception skips Commit, and
                // disposing the transaction rolls it back.
                tran.Commit();
            }
            return rows;
        }

        private SQLiteConnection Open(string dbSource)
        {
            // Checked before opening, because opening creates an empty file; an existing file is
            // used as it is, whether or not it has the tables.
            bool isNew = !File.Exists(dbSource);
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbSource);
            conn.Open();
            if (isNew)
            {
                using (SQLiteCommand cmd = new SQLiteCommand(SQLConst.SQL_CREATE_TABLES, conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            return conn;
        }
    }
}
