using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace JalbeTra
{
    /// <summary>
    /// One open connection to a database, with the one command object that every statement on it
    /// reuses.
    /// </summary>
    public class DbNetData : IDisposable
    {
        private readonly DbConnection _connection;

        #region Properties

        public DbCommand Command { get; private set; }

        /// <summary>
        /// The data reader of the last query. A caller may close it before it reuses Command.
        /// </summary>
        public DbDataReader Reader { get; private set; }

        #endregion

        #region Ctor

        /// <summary>
        /// Opens the connection. Only DataProvider.OleDb is served.
        /// </summary>
        public DbNetData(string connectionString, DataProvider provider)
        {
            switch (provider)
            {
                case DataProvider.OleDb:
                    _connection = new OleDbConnection(connectionString);
                    break;
                default:
                    throw new NotSupportedException(String.Format("Fournisseur de données non pris en charge : {0}", provider));
            }
            _connection.Open();
            this.Command = _connection.CreateCommand();
        }

        #endregion

        #region Public methodes

        /// <summary>
        /// tableName comes as it goes into SQL, already bracketed. True when a query on it succeeds.
        /// </summary>
        public bool TableExists(string tableName)
        {
            try
            {
                this.ExecuteReader("SELECT * FROM " + tableName + " WHERE 1=0");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                this.CloseReader();
            }
        }

        /// <summary>
        /// The column schema of the plain-named table, one row per column with its "ColumnName".
        /// </summary>
        public DataTable GetSchemaTable(string tableName)
        {
            try
            {
                return this.ExecuteReader("SELECT * FROM " + Bracket(tableName) + " WHERE 1=0").GetSchemaTable();
            }
            finally
            {
                this.CloseReader();
            }
        }

        public void Dispose()
        {
            this.CloseReader();
            this.Command.Dispose();
            _connection.Dispose();
        }

        #endregion

        #region Internal methodes

        /// <summary>
        /// Runs a query on Command and keeps its reader in Reader, after closing the one before.
        /// </summary>
        internal DbDataReader ExecuteReader(string sql)
        {
            this.CloseReader();
            this.Command.CommandText = sql;
            this.Reader = this.Command.ExecuteReader();
            return this.Reader;
        }

        internal void CloseReader()
        {
            if (this.Reader != null && !this.Reader.IsClosed)
                this.Reader.Close();
        }

        /// <summary>
        /// Closing brackets are doubled so the name stays one bracketed identifier.
        /// </summary>
        internal static string Bracket(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        #endregion
    }
}
