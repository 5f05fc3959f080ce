namespace TORROZO.Conversion
{
    /// <summary>
    /// Level of a TaskXml node: main task, substation, equipment, test point, and the levels of
    /// the other providers' task trees.
    /// </summary>
    public enum TaskXmlGroup : byte
    {
        Task,
        Substation,
        Equipment,
        Point,
        AcidProject,
        SubstationPlan,
        A,
        M,
        O
    }
}
