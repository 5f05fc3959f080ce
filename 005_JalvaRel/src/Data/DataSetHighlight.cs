namespace JalvaRel.Data
{
    /// <summary>
    /// How a data set or folder is highlighted in a list.
    /// </summary>
    public enum DataSetHighlight
    {
        None,
        Warning,
        Alarm
    }
}
