namespace TORROZO.Conversion
{
    /// <summary>
    /// The measuring unit's own node: the converters read its device and substation fields.
    /// </summary>
    public class UserCodeICU : LogicalNode
    {
    }
}
