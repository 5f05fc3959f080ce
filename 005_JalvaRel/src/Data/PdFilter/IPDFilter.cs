/*
 * Declares a switchable, titled pulse filter that holds its settings and channel relations and is
 * applied to a device's pulses through Filter.
 */
namespace JalvaRel.Data.PdFilter
{
    public interface IPDFilter : IFilterId
    {
        bool IsChecked { set; get; }
        string Title { get; }
        void Filter(IPdDevice<IComplexPulse> items);
        BaseFilterSettings Settings { get; set; }
        FilterChannelRelationCollection Relations { get; set; }
    }
}
