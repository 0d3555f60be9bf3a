/*
 * Carries one progress report: the object and level that raised it, the stage, the result, a
 * description, a percentage and a completion message.
 */
using System;
namespace DBBuilder
{
    public class PrinotecCopyDbToolsTaskProgressionEvent : EventArgs
    {
        #region Evenements's enums

        /// <summary>
        /// Ordered from the broadest level, the manager, down to the finest, a single copied row.
        /// </summary>
        public enum Level
        {
            Unknown = 0,

            Manager = 1,

            Group = 2,

            Task = 3,

            SubTask = 4,

            CopyRow = 5

        }

        public enum Stage
        {
            Unknown = 0,

            Loading = 1,

            Loaded = 2,

            Running = 3,

            Done = 4
        }

        public enum Result
        {
            Unknown = 0,

            Success = 1,

            Error = 2
        }

        #endregion

        #region Properties

        public object TaskObject { get; set; } 
            
        public string Description { get; set; } 
            
        public Level TaskLevel { get; set; } 
            
        public Stage TaskStage { get; set; }

        public Result TaskResult { get; set; } 
            
        /// <summary>
        /// Integer percent filled by integer division in the task code, so values are truncated,
        /// e.g. 2 of 3 tables gives 66.
        /// </summary>
        public int ProgressPercent { get; set; } 
            
        public string DoneMsg { get; set; }

        #endregion

        /// <summary>
        /// Every property starts at a neutral value, so initializers set only what a report needs,
        /// and the strings start empty rather than null.
        /// </summary>
        public PrinotecCopyDbToolsTaskProgressionEvent() 
            : base()
        {
            this.TaskObject = null;
            this.TaskLevel = Level.Unknown;
            this.TaskStage = Stage.Unknown;
            this.TaskResult = Result.Unknown;
            this.Description = "";
            this.ProgressPercent = 0;
            this.DoneMsg = "";
        }

        /// <summary>
        /// to debug a quick trace
        /// </summary>
        /// <returns></returns>
        public string QuickDescr()
        {
            // Leaves out TaskObject and ProgressPercent; fields are joined with commas, so a
            // description containing commas blurs the field boundaries.
            return String.Format("{0},{1},{2},{3},{4}",
                this.TaskLevel, this.TaskStage, this.Description, this.TaskResult, this.DoneMsg);
        }

    }
}
