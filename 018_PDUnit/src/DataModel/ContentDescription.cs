namespace PDUnit.DataModel
{
    /// <summary>
    /// One file of an archive: its path inside the archive and the comment given with it.
    /// </summary>
    public class ContentDescription
    {
        public string Path { get; set; }
        public string Comment { get; set; }
    }
}
