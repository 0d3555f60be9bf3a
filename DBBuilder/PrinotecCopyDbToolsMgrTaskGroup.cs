/*
 * Holds the tasks built from one Task element, under its group id and display name, keeping them
 * in the order they were appended. OnTaskProgress raises TaskProgress with the group as sender;
 * the manager subscribes to it.
 */
using System;
#region usings

using System.Collections.Generic;

#endregion

namespace DBBuilder
{
    public class PrinotecCopyDbToolsMgrTaskGroup
    {
        public PrinotecCopyDbToolsMgrTaskGroup(string groupId, string name)
        {
            this.GroupId = groupId;
            this.Name = name;
            // Starts empty; the manager appends the group only if at least one task was added.
            this.TasksList = new List<PrinotecCopyDbToolsMgrTask>();
        }

        public string GroupId { get; private set; }

        public string Name { get; private set; }

        public List<PrinotecCopyDbToolsMgrTask> TasksList { get; private set; }

        public void AppendTask(PrinotecCopyDbToolsMgrTask t)
        {
            this.TasksList.Add(t);
        }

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
