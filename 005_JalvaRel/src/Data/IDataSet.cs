/*
 * One stored recording: its time, containing folder, file name, name and description, its raw data
 * blocks and its highlight.
 */
using System;
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public interface IDataSet
    {
        DateTime Time { get; }

        IFolder Folder { get; }

        string FileName { get; }

        string Name { get; }

        string Description { get; }

        IEnumerable<IDataBlock> GetDataBlocks();

        DataSetHighlight GetHighLight();
    }
}
