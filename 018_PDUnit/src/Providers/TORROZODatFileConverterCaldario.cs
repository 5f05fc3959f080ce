using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.Data;
using PDUnit.DataModel;
using TORROZO.Conversion;

namespace PDUnit.Providers
{
    /// <summary>
    /// Converts the datasets of a task point into DAT files of the FTP task system's format
    /// (TORROZO.Conversion.DatFileConverter, whose Caldario copy is left out): UHF and HF datasets become PRPD/PRPS files named after their
    /// time; other kinds have no pattern there and are left out. Like TORROZODatFileConverter, the
    /// latest noise file recorded before a dataset is linked to it and added to usedNoise.
    /// </summary>
    public static class TORROZODatFileConverterCaldario
    {
        private const string MAN = "TORROZO";
        private const string MOD = "PD74i";
        private const string VER = "1.0.0.0";

        public static async Task<List<DatFile>> Convert(MeasurementTask task, List<DatFile> noiseFiles, List<DatFile> usedNoise, PdExpertResultProvider provider)
        {
            var result = new List<DatFile>();
            foreach (var file in task.Files)
            {
                if (!File.Exists(file))
                    continue;
                var ext = Path.GetExtension(file).TrimStart('.');
                if (ext != "mshf" && ext != "msrt")
                    continue;

                var entry = new StorageEntry(null, file, StorageEntryType.File);
                var mc = await entry.TryGetMatrix(3);
                var m = mc?.FirstOrDefault();
                if (m == null)
                    continue;

                var noiseFile = noiseFiles.Where(n => n.Time < entry.Time).OrderByDescending(i => i.Time).FirstOrDefault();
                if (noiseFile != null && !usedNoise.Contains(noiseFile)) usedNoise.Add(noiseFile);

                var device = new PdChannelCollection<IComplexPulse>();
                var channel = new PdChannel<IComplexPulse>(m.Channel, device) { IsEnabled = true };
                device.Add(m.Channel, channel);
                device.Matrix = mc;
                device.Period = m.Freq > 0 ? 1d / m.Freq : 0.02;

                var expert = await GetPdExpertResult(device, m, provider);
                var node = GetNode(task);
                var data = await Task.Run(() => TORROZO.Conversion.DatFileConverter.ConvertPRPD(device, channel, node, node, entry.Time, expert));
                result.Add(new DatFile { Data = data, Name = entry.Time.ToString("yyyyMMddHHmmssfff") + ".dat", Time = entry.Time });
            }
            return result;
        }

        /// <summary>Station, equipment and test position of the point, from its task groups.</summary>
        private static UserCodeICU GetNode(MeasurementTask task)
        {
            var sub = task[TaskGroup.SubGroup];
            var eq = task[TaskGroup.EqGroup];
            return new UserCodeICU
            {
                DeviceFirmwareVersion = VER,
                DeviceManufacturer = MAN,
                DeviceModel = MOD,
                DeviceSerialNo = task.GetParam("SN"),
                StandardVersion = VER,
                SubstationCode = sub?.Id,
                SubstationName = sub?.Name,
                HVEquipmentCode = eq?.Id,
                HVEquipmentName = eq?.Name,
                TestPositionCode = task.Id,
                TestPositionName = task.Name
            };
        }

        /// <summary>
        /// Expert probabilities for UHF matrices, by the defect mapping of
        /// TORROZODatFileConverter.GetPDType.
        /// </summary>
        private static async Task<Dictionary<PDType, byte>> GetPdExpertResult(PdChannelCollection<IComplexPulse> device, IPdMatrix matrix, PdExpertResultProvider provider)
        {
            var result = new Dictionary<PDType, byte>();
            try
            {
                if (matrix.MeasurementType != MeasurementType.UHF || provider == null)
                    return result;
                var infos = await provider.ProcessAsync(device, null);
                foreach (var g in infos.GroupBy(i => i.Source.Defect.Id))
                {
                    result[TORROZODatFileConverter.GetPDType(g.Key)] = (byte)g.First().Source.Reliability;
                }
            }
            catch
            {
            }
            return result;
        }
    }
}
