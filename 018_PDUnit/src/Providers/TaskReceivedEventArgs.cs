using PDUnit.DataModel;
using System;

namespace PDUnit.Providers
{
    /// <summary>
    /// 监听端口接收数据事件参数
    /// </summary>
    public class TaskReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TaskReceivedEventArgs(MeasurementTaskList tasks)
        {
            Tasks = tasks;
        }

        /// <summary>
        /// 接收数据列表
        /// </summary>
        public MeasurementTaskList Tasks { get; }
    }
}
