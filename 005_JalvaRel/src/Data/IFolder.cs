/*
 * A tree node of stored data: parent Owner, child Folders, DataSets, full and attachment paths,
 * channel names keyed by number, and a highlight.
 */
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public interface IFolder
    {
        string DeviceType { get; }

        string GetFullPath();

        string Name { get; }

        IFolder Owner { get; }

        IEnumerable<IFolder> Folders { get; }

        IEnumerable<IDataSet> DataSets { get; }

        string Description { get; }

        string GetAttachmentPath();

        Dictionary<uint, string> ChannelNames();

        DataSetHighlight GetHighLight();
    }
}
