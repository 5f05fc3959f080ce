namespace JalvaRel.IO.Core
{
    /// <summary>
    /// What a reader reports through its Result event (a register map, an F73 result).
    /// </summary>
    public interface IExecutionResult
    {
    }
}
