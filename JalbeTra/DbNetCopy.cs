using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace JalbeTra
{
    /// <summary>
    /// Copies tables from the source connection into the target connection, and keeps a summary row
    /// for each table copied.
    /// </summary>
    public class DbNetCopy : IDisposable
    {
        #region Sub types

        public class SourceRowReadEventArgs : EventArgs
        {
            /// <summary>
            /// Count of rows read so far from the source table.
            /// </summary>
            public long RowsRead { get; internal set; }
        }

        public delegate void SourceRowReadHandler(object sender, SourceRowReadEventArgs e);

        #endregion

        private readonly DataTable _summary = new DataTable("Summary");

        #region Properties

        public DbNetData SourceConnection { get; private set; }

        public DbNetData TargetConnection { get; private set; }

        public CopyOptions CopyOption { get; set; }

        public CopyModes CopyMode { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised once for each row read from the source table.
        /// </summary>
        public event SourceRowReadHandler OnSourceRowRead;

        #endregion

        #region Ctor

        public DbNetCopy(DbNetData source, DbNetData target)
        {
            this.SourceConnection = source;
            this.TargetConnection = target;
            _summary.Columns.Add("SourceTableName", typeof(string));
            foreach (var name in new[] { "RecordsRead", "RecordsAdded", "RecordsUpdated", "Exceptions" })
            {
                _summary.Columns.Add(name, typeof(long));
            }
        }

        #endregion

        #region Public methodes

        public bool CopyTable(string sourceTable, string targetTable)
        {
            return this.CopyTable(sourceTable, targetTable, null);
        }

        /// <summary>
        /// Copies the given columns (every column when columns is null): each row read is appended
        /// to the target table with its values kept as they are. A row that cannot be added is
        /// counted in Exceptions and the copy goes on. True only when every row was added.
        /// </summary>
        public bool CopyTable(string sourceTable, string targetTable, ArrayList columns)
        {
            if (this.CopyOption != CopyOptions.AppendPreserveVersionField)
                throw new NotSupportedException(String.Format("Option de copie non prise en charge : {0}", this.CopyOption));

            long read = 0, added = 0, exceptions = 0;
            DbCommand insert = this.TargetConnection.Command;
            try
            {
                string selected = columns == null ? "*" : String.Join(", ", columns.Cast<object>().Select(c => DbNetData.Bracket(c.ToString())));
                DbDataReader reader = this.SourceConnection.ExecuteReader("SELECT " + selected + " FROM " + DbNetData.Bracket(sourceTable));

                var names = new string[reader.FieldCount];
                var values = new string[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    names[i] = DbNetData.Bracket(reader.GetName(i));
                    values[i] = "@p" + i;
                    DbParameter parameter = insert.CreateParameter();
                    parameter.ParameterName = values[i];
                    insert.Parameters.Add(parameter);
                }
                insert.CommandText = String.Format("INSERT INTO {0} ({1}) VALUES ({2})", DbNetData.Bracket(targetTable),
                    String.Join(", ", names), String.Join(", ", values));

                while (reader.Read())
                {
                    ++read;
                    var handler = this.OnSourceRowRead;
                    if (handler != null) handler(this, new SourceRowReadEventArgs { RowsRead = read });

                    try
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            insert.Parameters[i].Value = reader.GetValue(i);
                        }
                        insert.ExecuteNonQuery();
                        ++added;
                    }
                    catch (Exception)
                    {
                        ++exceptions;
                    }
                }
            }
            finally
            {
                this.SourceConnection.CloseReader();
                insert.Parameters.Clear();
                _summary.Rows.Add(sourceTable, read, added, 0L, exceptions);
            }
            return exceptions == 0;
        }

        /// <summary>
        /// One row for each CopyTable call: SourceTableName, RecordsRead, RecordsAdded,
        /// RecordsUpdated, Exceptions.
        /// </summary>
        public DataTable SummaryDataTable()
        {
            return _summary;
        }

        public void Dispose()
        {
            this.SourceConnection.Dispose();
            this.TargetConnection.Dispose();
        }

        #endregion
    }
}
