using System;
using System.Collections.Generic;
using TORROZO.Conversion;

namespace PDUnit.Communication.TORROZO
{
    /// <summary>
    /// Tasks received from a task source.
    /// </summary>
    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs(List<TaskXml> tasks)
        {
            Tasks = tasks;
        }

        public List<TaskXml> Tasks { get; }
    }
}
