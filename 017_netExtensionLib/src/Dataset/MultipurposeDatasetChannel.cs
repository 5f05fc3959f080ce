/*
 * Holds the named parameters of one MultipurposeDataset channel. The typed Add helpers build
 * parameters through MultipurposeDatasetParameter factories and all insert through TryAdd, so an
 * existing key is never overwritten.
 */
using System.Collections.Generic;

namespace netExtensionLib.Dataset
{
    public class MultipurposeDatasetChannel
    {
        /// <summary>
        /// When set on a channel of the dataset passed to CreateDatasetsWithDistinctParameters,
        /// that channel's parameters are copied even if unchanged. Save does not write this flag,
        /// so parsed or cloned channels have it false.
        /// </summary>
        public bool IsPermanent { get; set; } = false;

        public Dictionary<string, MultipurposeDatasetParameter> Parameters { get; } = new Dictionary<string, MultipurposeDatasetParameter>();

        public MultipurposeDatasetChannel(MultipurposeDataset parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Back-reference to the owning dataset, set by the constructor.
        /// </summary>
        public MultipurposeDataset Parent { get; set; }

        public void TryAdd(string key, MultipurposeDatasetParameter param)
        {
            // Null or empty keys and keys already present are silently ignored, so the first value
            // stored for a key wins.
            if (string.IsNullOrEmpty(key) || Parameters.ContainsKey(key)) return;
            Parameters.Add(key, param);
        }

        public void Remove(string key)
        {
            // Missing or empty keys are a no-op.
            if (string.IsNullOrEmpty(key) || !Parameters.ContainsKey(key)) return;
            Parameters.Remove(key);
        }

        public void AddInt(string key, int value) => TryAdd(key, MultipurposeDatasetParameter.CreateInt(this, value));
        public void AddUInt(string key, uint value) => TryAdd(key, MultipurposeDatasetParameter.CreateUInt(this, value));
        public void AddFloat(string key, float value) => TryAdd(key, MultipurposeDatasetParameter.CreateFloat(this, value));
        public void AddShort(string key, short value) => TryAdd(key, MultipurposeDatasetParameter.CreateShort(this, value));
        public void AddUShort(string key, ushort value) => TryAdd(key, MultipurposeDatasetParameter.CreateUShort(this, value));
        public void AddSByte(string key, sbyte value) => TryAdd(key, MultipurposeDatasetParameter.CreateSByte(this, value));
        public void AddByte(string key, byte value) => TryAdd(key, MultipurposeDatasetParameter.CreateByte(this, value));
        public void AddByteArray(string key, byte[] value) => TryAdd(key, MultipurposeDatasetParameter.CreateByteArray(this, value));
        public void AddFloatArray(string key, float[] value) => TryAdd(key, MultipurposeDatasetParameter.CreateFloatArray(this, value));
        public override string ToString() => $"Parameter count = {Parameters.Count}";
    }
}
