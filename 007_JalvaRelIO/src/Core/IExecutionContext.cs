namespace JalvaRel.IO.Core
{
    /// <summary>
    /// What a reader is given to execute (a register map, an F73 condition).
    /// </summary>
    public interface IExecutionContext
    {
    }
}
