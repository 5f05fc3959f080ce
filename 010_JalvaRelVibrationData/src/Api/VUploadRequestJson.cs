/*
 * Upload body holding a list of datasets; UploadDatasets fills in Auth before posting.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class VUploadRequestJson : VBaseRequestJson
    {
        [JsonPropertyName("datasets")]
        public List<VValueList> Datasets { get; set; } = new List<VValueList>();

        /// <summary>
        /// Appends a new dataset and returns it, so the caller can fill its Values afterwards.
        /// </summary>
        public VValueList AddDataset(DateTime time, long source, long folder)
        {
            var result = new VValueList()
            {
                Time = time,
                Source = source,
                Folder = folder
            };
            Datasets.Add(result);
            return result;
        }
    }
}
