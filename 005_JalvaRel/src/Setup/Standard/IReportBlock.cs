namespace JalvaRel.Setup.Standard
{
    /// <summary>
    /// Marks a setup block that can be listed in a settings report.
    /// </summary>
    public interface IReportBlock
    {
    }
}
