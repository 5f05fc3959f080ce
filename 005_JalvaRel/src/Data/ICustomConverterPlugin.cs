/*
 * A plugin with a display name that converts data within a given context and caller mode.
 */
namespace JalvaRel.Data
{
    public interface ICustomConverterPlugin
    {
        string DisplayName { get; }

        void Convert(CustomConverterContext context, CustomConverterCaller caller);
    }
}
