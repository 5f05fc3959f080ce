namespace PDUnit.ViewModels
{
    /// <summary>
    /// What the file browser offers: opening stored measurements, and saving the result it was
    /// opened with into the chosen folder.
    /// </summary>
    public class FileBrowserMode
    {
        public FileBrowserMode(bool canOpen, bool canSave)
        {
            CanOpen = canOpen;
            CanSave = canSave;
        }

        public bool CanOpen { get; }

        public bool CanSave { get; }

        /// <summary>
        /// Browsing the archive.
        /// </summary>
        public static FileBrowserMode Default => new FileBrowserMode(true, false);
    }
}
