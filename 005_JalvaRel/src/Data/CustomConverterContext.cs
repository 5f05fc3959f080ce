namespace JalvaRel.Data
{
    /// <summary>
    /// What an ICustomConverterPlugin converts; no caller reads members yet.
    /// </summary>
    public class CustomConverterContext
    {
    }
}
