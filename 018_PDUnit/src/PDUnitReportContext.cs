namespace PDUnit
{
    /// <summary>
    /// What an IPDunitReport plugin is handed when it reports. No plugin is part of the app and
    /// nothing calls Report, so it carries nothing yet.
    /// </summary>
    public class PDUnitReportContext
    {
    }
}
