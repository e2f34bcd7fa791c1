/*
 * Keeps one SQLite connection open from construction to Dispose and runs SQL text built by the
 * caller over it. Each call uses its own short-lived command or adapter. When the database file is
 * absent at construction, the newly created file is filled by running the schema script once.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace NortaVex
{
    /// <summary>
    /// 数据库访问：打开 SQLite 数据库文件，文件不存在时按 NortaVex.sql 建立。
    /// </summary>
    public class dba : IDisposable
    {
        public SQLiteConnection con;
        public SQLiteCommand command;

        public dba(string _dbFile, string _schemaFile)
        {
            // Checked before Open, because opening a missing file creates it empty, and the check
            // would then never see the database as new.
            bool create = !File.Exists(_dbFile);
            con = new SQLiteConnection("Data Source=" + _dbFile);
            con.Open();
            command = con.CreateCommand();
            if (create)
            {
                // The whole script goes as one command text. If it throws, the file already
                // exists, so the next construction will skip the schema.
                Execute(File.ReadAllText(_schemaFile));
            }
        }

        private int Execute(string _sql)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(_sql, con))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 返回第一行第一列的整数，没有记录时为 0
        /// </summary>
        public int ReadValue(string _sql)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(_sql, con))
            {
                object value = cmd.ExecuteScalar();
                // SQLite returns integers as long. Convert.ToInt32 narrows them, throwing
                // OverflowException outside int range, and also parses numeric text.
                return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
            }
        }

        public int InsertTable(string _sql)
        {
            return Execute(_sql);
        }

        public int DeleteTable(string _sql)
        {
            return Execute(_sql);
        }

        public DataTable ReadTable(string _name, string _sql)
        {
            DataTable table = new DataTable(_name);
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(_sql, con))
            {
                adapter.Fill(table);
            }
            return table;
        }

        /// <summary>
        /// 压缩数据库文件
        /// </summary>
        public void ExecuteZip()
        {
            // VACUUM rebuilds the file on this connection to reclaim free pages, and it cannot run
            // inside an open transaction.
            Execute("VACUUM");
        }

        public void Dispose()
        {
            command.Dispose();
            con.Dispose();
        }
    }
}
