namespace PDUnit.Droid
{
    /// <summary>
    /// The main activity's no-history flag: while enabled, the app closes when it leaves the
    /// screen; CloseApplication turns it off while another app (camera, gallery) is in front.
    /// </summary>
    public class NoHistoryWatcher
    {
        public bool IsEnabled { get; set; } = true;
    }
}
