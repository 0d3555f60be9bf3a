// Stand-in for the Jet OLE DB provider (System.Data.OleDb), which works on Windows only, with only
// what JalbeTra's DbNetData calls. It hands the SQL work to SQLite: the file named by the connection
// string's data source is a SQLite database file; the provider and password keys are ignored.
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : SqliteConnection
    {
        /// <summary>
        /// A missing file is an error, as it is for Jet.
        /// </summary>
        public OleDbConnection(string connectionString)
            : base(new SqliteConnectionStringBuilder
            {
                DataSource = (string)new DbConnectionStringBuilder { ConnectionString = connectionString }["data source"],
                Mode = SqliteOpenMode.ReadWrite,
                Pooling = false
            }.ToString())
        {
        }

        public override SqliteCommand CreateCommand()
        {
            return new OleDbCommand { Connection = this };
        }
    }

    public class OleDbCommand : SqliteCommand
    {
        /// <summary>
        /// Jet's "DELETE * FROM" is read as "DELETE FROM".
        /// </summary>
        public override string CommandText
        {
            get { return base.CommandText; }
            set { base.CommandText = Regex.Replace(value ?? "", @"^\s*DELETE\s+\*\s+FROM\b", "DELETE FROM", RegexOptions.IgnoreCase); }
        }
    }
}
