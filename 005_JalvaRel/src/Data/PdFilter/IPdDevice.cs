/*
 * Declares identity and string-based settings persistence contracts that filter types build on.
 */
namespace JalvaRel.Data.PdFilter
{
    public interface IFilterId
    {
        /// <summary>
        /// В диапазоне [0, 31]
        /// </summary>
        int Id { get; }
    }

    public interface IFilterSave: IFilterId
    {
        string SaveSettings();
        void LoadSettings(string settings);
    }
}
