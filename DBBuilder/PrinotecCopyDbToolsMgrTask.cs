/*
 * Runs one clear or copy operation over a comma-separated list of table names, using the target
 * and source connections of a DbNetCopy. Progress goes out through TaskProgress at three levels:
 * one Task event at the start, a SubTask running event and a SubTask done event per table, and
 * CopyRow events while rows are read. Each table is handled on its own; a failure is recorded in
 * that table's done event and the loop moves on to the next table. Execute returns true only when
 * no table failed.
 */
using System;
#region usings

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JalbeTra;
using System.Data;
#endregion

namespace DBBuilder
{
    /// <summary>
    /// Task for Tables handling : clear|copy
    /// </summary>
    public class PrinotecCopyDbToolsMgrTask
    {
        #region Sub types

        /// <summary>
        /// The loader parses an XML element's local name into this enum, so ClearTables and
        /// CopyTables must match the element names exactly; Unknown tasks are never created by the
        /// loader.
        /// </summary>
        public enum TaskTypeEnum
        {
            Unknown,

            ClearTables,

            CopyTables
        }

        #endregion

        #region Properties

        public TaskTypeEnum TaskType { get; private set; }

        /// <summary>
        /// Raw comma-separated names from the Tables attribute; Execute splits it on each call
        /// without trimming, so "A, B" yields "A" and " B" with its leading space.
        /// </summary>
        public string TablesList { get; private set; }

        #endregion

        #region ctor

        public PrinotecCopyDbToolsMgrTask(TaskTypeEnum taskType, string tablesList)
        {
            this.TaskType = taskType;
            this.TablesList = tablesList;
        }

        #endregion

        /// <summary>
        /// dbnc is shared by every table in the list, so the per-table row handler is added and
        /// removed around each copy.
        /// </summary>
        public bool Execute(DbNetCopy dbnc)
        {
            // Captured by the per-table lambda and set whenever a table fails; it is never reset,
            // so one failed table makes the whole call return false.
            bool errs = false;
            List<string> tablesList = this.TablesList.Split(',').ToList();

            if (tablesList.Count == 0)
                return true;


            this.OnTaskProgress(
                new PrinotecCopyDbToolsTaskProgressionEvent
                {
                    TaskObject = this,
                    TaskLevel = PrinotecCopyDbToolsTaskProgressionEvent.Level.Task,
                    TaskStage = PrinotecCopyDbToolsTaskProgressionEvent.Stage.Running,
                    TaskResult = PrinotecCopyDbToolsTaskProgressionEvent.Result.Unknown,
                    Description = String.Format("Traitement({0}) des tables ({1}) : {2}", TaskType, tablesList.Count, this.TablesList),
                    ProgressPercent = 0,
                    DoneMsg = ""
                });

            // 1-based table position, incremented before reporting, so with three tables the
            // percentages are 33, 66 and 100 by integer division.
            int ii = 0;
            
            tablesList.ForEach(tblName =>
            {
                ++ii;
                // Sub task start
                this.OnTaskProgress(
                    new PrinotecCopyDbToolsTaskProgressionEvent
                    {
                        TaskObject = this,
                        TaskLevel = PrinotecCopyDbToolsTaskProgressionEvent.Level.SubTask,
                        TaskStage = PrinotecCopyDbToolsTaskProgressionEvent.Stage.Running,
                        TaskResult = PrinotecCopyDbToolsTaskProgressionEvent.Result.Unknown,
                        Description = String.Format("Traitement({0}) de la table {1}", TaskType, tblName),
                        ProgressPercent = 100 * ii / tablesList.Count,
                        DoneMsg = ""
                    });

                // Start task
                var isSubTaskOk = false;
                string subErrMsg = "";
                switch (this.TaskType)
                {
                    case TaskTypeEnum.ClearTables:
                        // delete records
                        try
                        {
                            // Closing brackets are doubled so the name stays inside the brackets,
                            // e.g. a]b becomes [a]]b]. Rows are removed from the target connection
                            // only.
                            dbnc.TargetConnection.Command.CommandText = String.Format("DELETE * from [{0}]", tblName.Replace("]", "]]"));
                            dbnc.TargetConnection.Command.ExecuteNonQuery();
                            isSubTaskOk = true;
                            subErrMsg = "";
                        }
                        catch (Exception ex)
                        {
                            isSubTaskOk = false;
                            subErrMsg = ex.Message;
                        }
                        if (!isSubTaskOk) { errs = true; }

                        break;

                    case TaskTypeEnum.CopyTables:

                        // Any exception from here, including the schema lookups and the copy
                        // itself, is caught below and becomes this table's error message.
                        try
                        {
                            // check if the dest table is exist
                            if (!dbnc.TargetConnection.TableExists("[" + tblName.Replace("]", "]]") + "]"))
                            {
                                isSubTaskOk = false;
                                subErrMsg = "La table " + tblName + " introuvable dans la BDD Destination !";
                                // Nothing is counted or copied for this table.
                                errs = true;
                                break;
                            }

                            #region Counting source records for current tbl 

                            // Stays 0 when ExecuteScalar returns null, which sends the table to
                            // the no-records branch where it counts as success.
                            int recsTotal = 0;

                            // prerequisit: close opened reader to allowe ExecuteOnScal
                            if (dbnc.SourceConnection.Reader != null && !dbnc.SourceConnection.Reader.IsClosed)
                                dbnc.SourceConnection.Reader.Close();

                            dbnc.SourceConnection.Command.CommandText = "select count(*) from [" + tblName.Replace("]", "]]") + "]";
                            // The count is taken from the source before copying, and it is the
                            // total used for the row percentages.
                            var oTotRecs = dbnc.SourceConnection.Command.ExecuteScalar();
                            if (oTotRecs != null)
                            {
                                recsTotal = Convert.ToInt32(oTotRecs);
                            }
                            #endregion
                            
                            #region Start the copy process for the current target table

                            if (recsTotal > 0)
                            {
                                // Capteur du comptage des enregs lus
                                DbNetCopy.SourceRowReadHandler rowReadHandler = (o, e) =>
                                {
                                    // Percent of source rows read so far, e.g. 50 of 200 gives 100
                                    // * 50 / 200 = 25.
                                    this.OnTaskProgress(
                                        new PrinotecCopyDbToolsTaskProgressionEvent
                                        {
                                            TaskObject = this,
                                            TaskLevel = PrinotecCopyDbToolsTaskProgressionEvent.Level.CopyRow,
                                            TaskStage = PrinotecCopyDbToolsTaskProgressionEvent.Stage.Running,
                                            TaskResult = PrinotecCopyDbToolsTaskProgressionEvent.Result.Unknown,
                                            Description = String.Format("Lecture d'enreg. ({0}/{1}) de la table {2}", e.RowsRead,
                                                recsTotal, tblName),
                                            ProgressPercent = 100 * (int)e.RowsRead / recsTotal,
                                            DoneMsg = ""
                                        });
                                };
                                // Subscribed only for this table and removed in the finally below,
                                // so handlers from earlier tables do not keep firing on the shared
                                // dbnc.
                                dbnc.OnSourceRowRead += rowReadHandler;

                                try
                                {
                                    // Column names come from the source and target schema tables;
                                    // they are compared as objects, so string names match by value
                                    // and case-sensitively.
                                    var sourceColumns =
                                        dbnc.SourceConnection.GetSchemaTable(tblName)
                                            .Select()
                                            .Select(sc => sc["ColumnName"]);
                                    var destColumns =
                                        dbnc.TargetConnection.GetSchemaTable(tblName)
                                            .Select()
                                            .Select(sc => sc["ColumnName"]);

                                    // True when every source column exists in the target; extra
                                    // target columns do not matter. Example: source A,B against
                                    // target A,B,C copies the whole table, while source A,B,D
                                    // copies only A and B through the column-list overload.
                                    if (!sourceColumns.Any(c => !destColumns.Contains(c)))
                                    {
                                        // Copiage des enregs (full staff)
                                        // Becareful : on a test dev DB, we encountred "system.overflowexception" catched by library
                                        // when converting from sqlDATETIME [1/1/2001 12:00:00 AM] to OLEDB [1/28/2015 4:49:02 p.m]...
                                        isSubTaskOk = dbnc.CopyTable(tblName, tblName);
                                    }
                                    else
                                    {
                                        // optimized fields approach : copy source columns which are in common with target ones
                                        ArrayList al = new ArrayList();
                                        // Keeps the source column order, filtered to names the
                                        // target also has.
                                        al.AddRange(sourceColumns.Where(c => destColumns.Contains(c)).ToList<object>());
                                        isSubTaskOk = dbnc.CopyTable(tblName, tblName, al);
                                    }
                                }
                                finally
                                {
                                    dbnc.OnSourceRowRead -= rowReadHandler;
                                }

                                // On success, reports the source row count taken before the copy, not
                                // a count returned by CopyTable; on failure, the rows CopyTable could not add.
                                subErrMsg = isSubTaskOk
                                    ? String.Format("Effectué avec succès, {0} copié(s)", recsTotal)
                                    : String.Format("Échec, {0} enreg(s) non copié(s)", dbnc.SummaryDataTable().Select().Last()["Exceptions"]);
                            }
                            else
                            {
                                // An empty source table needs no copy and is reported as a
                                // success.
                                isSubTaskOk = true;
                                subErrMsg = "Effectué avec succès, Pas d'enregs à copier";
                            }
                            #endregion

                        }
                        catch (Exception ex)
                        {
                            isSubTaskOk = false;
                            subErrMsg = ex.Message;
                        }
                        if (!isSubTaskOk) { errs = true; }

                        break;
                }
                // end task

                // Sub task end
                this.OnTaskProgress(new PrinotecCopyDbToolsTaskProgressionEvent
                {
                    TaskObject = this,
                    TaskLevel = PrinotecCopyDbToolsTaskProgressionEvent.Level.SubTask,
                    TaskStage = PrinotecCopyDbToolsTaskProgressionEvent.Stage.Done,
                    TaskResult = isSubTaskOk ? PrinotecCopyDbToolsTaskProgressionEvent.Result.Success : PrinotecCopyDbToolsTaskProgressionEvent.Result.Error,
                    Description = String.Format("Traitement({0}) de la table {1}", TaskType, tblName),
                    ProgressPercent = 100 * ii / tablesList.Count,
                    DoneMsg = subErrMsg
                });
            });

            // True only if no table set errs, whatever order the failures came in.
            return !errs;
        }

        #region Events

        public EventHandler<PrinotecCopyDbToolsTaskProgressionEvent> TaskProgress;

        /// <summary>
        /// Copies the delegate to a local before the null check, so the call uses the same
        /// invocation list that was tested.
        /// </summary>
        protected virtual void OnTaskProgress(PrinotecCopyDbToolsTaskProgressionEvent e)
        {
            var eh = this.TaskProgress;
            if (eh != null) eh(this, e);
        }

        #endregion
    }
}
