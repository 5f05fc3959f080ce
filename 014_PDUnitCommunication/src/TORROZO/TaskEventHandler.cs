namespace PDUnit.Communication.TORROZO
{
    /// <summary>
    /// Task-related delegate for the <see cref="TaskEventArgs"/> arguments.
    /// </summary>
    public delegate void TaskEventHandler(object sender, TaskEventArgs e);
}
