/*
 * Loads a task definition XML file into task groups and passes progress from the tasks it creates
 * on to its own TaskProgress listeners. LoadFromFile raises a Loading event, parses the file,
 * rebuilds TaskGroups, then raises a Loaded event carrying the group count. Each Task element
 * becomes a group holding its ClearTables and CopyTables entries. The manager subscribes
 * OnGrpTaskProgress to every task and group it builds, so their events come back out of this
 * object with the manager as sender.
 */
using System;
#region usings

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


#endregion

namespace DBBuilder
{
    /// <summary>
    /// Task Manager
    /// </summary>
    public class PrinotecCopyDbToolsMgr
    {
        #region Sub Types

        #endregion

        #region Properties

        public string Description { get; private set; }

        /// <summary>
        /// Filled only by AppendTaskGroup; groups keep file order, and Task elements with the same
        /// GroupId become separate groups.
        /// </summary>
        public List<PrinotecCopyDbToolsMgrTaskGroup> TaskGroups { get; private set; }

        #endregion

        #region Ctor

        /// <summary>
        /// The list starts empty. LoadFromFile clears it, so loading a second file keeps only its own
        /// groups.
        /// </summary>
        public PrinotecCopyDbToolsMgr()
        {
            this.TaskGroups = new List<PrinotecCopyDbToolsMgrTaskGroup>();
        }

        #endregion

        #region Public methodes

        public void AppendTaskGroup(PrinotecCopyDbToolsMgrTaskGroup tg)
        {
            this.TaskGroups.Add(tg);
        }

        /// <summary>
        /// Re-raises a task or group event unchanged: only the sender becomes the manager, while
        /// e.TaskObject still points at the object that reported.
        /// </summary>
        public void OnGrpTaskProgress(Object sender, PrinotecCopyDbToolsTaskProgressionEvent e)
        {
            this.OnTaskProgress(e);
        }

        public void LoadFromFile(string filePath)
        {
            var se = new PrinotecCopyDbToolsTaskProgressionEvent
            {
                TaskObject = this,
                TaskLevel = PrinotecCopyDbToolsTaskProgressionEvent.Level.Manager,
                TaskStage = PrinotecCopyDbToolsTaskProgressionEvent.Stage.Loading,
                TaskResult = PrinotecCopyDbToolsTaskProgressionEvent.Result.Unknown,
                Description = String.Format("Chargement des tâches"),
                ProgressPercent = 0,
                DoneMsg = ""
            };
            // lancer l'evenement
            this.OnTaskProgress(se);
            // The file is read before the list is cleared, so if it cannot be read or parsed the
            // exception leaves the previous groups in place.
            var rootEl = XElement.Load(filePath);
            this.TaskGroups.Clear();
            // The string converts to an XName with no namespace, so a root element in an XML
            // namespace does not match; then no groups load and the Loaded event still reports
            // success with 0 groups.
            if (rootEl.Name == "Tasks")
            {
                this.Description = (String) rootEl.Attribute("Description");
                // parcourir les Task Element
                rootEl.Elements().Where(e => e.Name == "Task").ToList().ForEach(taskEl =>
                {
                    var taskName = (String) taskEl.Attribute("Name");
                    var grpId = (String) taskEl.Attribute("GroupId");

                    // A Task element without a non-blank Name and GroupId is skipped with all its
                    // children.
                    if (String.IsNullOrWhiteSpace(taskName) || String.IsNullOrWhiteSpace(grpId))
                        return;

                    var tg = new PrinotecCopyDbToolsMgrTaskGroup(grpId, taskName);

                    // parcours des tâches
                    taskEl.Elements().Where(e => e.Name == "ClearTables" || e.Name == "CopyTables").ToList().ForEach(taskChildEl =>
                    {
                        var tblsList = (String) taskChildEl.Attribute("Tables");
                        if (String.IsNullOrWhiteSpace(tblsList))
                            return;

                        PrinotecCopyDbToolsMgrTask.TaskTypeEnum taskType;
                        // Only ClearTables and CopyTables children reach this point and both names
                        // parse, so each child with a non-blank Tables attribute becomes exactly
                        // one task.
                        if (Enum.TryParse(taskChildEl.Name.LocalName, out taskType))
                        {
                            if (taskType != PrinotecCopyDbToolsMgrTask.TaskTypeEnum.Unknown)
                            {
                                var mgrTask = new PrinotecCopyDbToolsMgrTask(taskType, tblsList);
                                tg.AppendTask(mgrTask);
                                // s'abonner à l'event de la tâche
                                mgrTask.TaskProgress += this.OnGrpTaskProgress;
                            }
                        }
                    });

                    // Append task's group if and only if it contains a task
                    if (tg.TasksList.Count > 0)
                        this.AppendTaskGroup(tg);

                    // s'abonner à l'event du groupe
                    tg.TaskProgress += this.OnGrpTaskProgress;
                });
            }

            se = new PrinotecCopyDbToolsTaskProgressionEvent
            {
                TaskObject = this,
                TaskLevel = PrinotecCopyDbToolsTaskProgressionEvent.Level.Manager,
                TaskStage = PrinotecCopyDbToolsTaskProgressionEvent.Stage.Loaded,
                TaskResult = PrinotecCopyDbToolsTaskProgressionEvent.Result.Success,
                Description = String.Format("Chargement des tâches"),
                ProgressPercent = 0,
                DoneMsg = String.Format("Effectué avec succès {0} groupes de tâches chargée(s)", this.TaskGroups.Count)
            };
            // lancer l'evenement
            this.OnTaskProgress(se);
        }

        #endregion

        #region Events

        public EventHandler<PrinotecCopyDbToolsTaskProgressionEvent> TaskProgress;

        protected virtual void OnTaskProgress(PrinotecCopyDbToolsTaskProgressionEvent e)
        {
            var eh = this.TaskProgress;
            if (eh != null) eh(this, e);
        }

        #endregion
    }
}
