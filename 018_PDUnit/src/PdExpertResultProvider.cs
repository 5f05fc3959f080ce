using JalvaRel.Data;
using JalvaRel.PdExpert;
using PDUnit.DataModel;
using PDUnit.Online;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PDUnit
{
    /// <summary>
    /// Runs the PD expert (008) on a stored measurement's matrices and gives one PdExpertInfo per
    /// defect found: State is the defect's severity (0 not dangerous, 1 light, 2 dangerous).
    /// </summary>
    public class PdExpertResultProvider
    {
        private readonly PdExpert _expert = new PdExpert();

        public PdExpertResultProvider(PdExpertSettings settings)
        {
            Settings = settings;
        }

        public PdExpertSettings Settings { get; }

        /// <summary>
        /// entry (may be null) gives the device type (attribute DT) the rules may depend on.
        /// </summary>
        public async Task<List<PdExpertInfo>> ProcessAsync(PdChannelCollection<IComplexPulse> device, StorageEntry entry)
        {
            string deviceType = null;
            if (entry != null)
            {
                if (entry.Attributes == null)
                    await entry.CheckAttributesAsync();
                deviceType = entry.Attributes?["DT"];
            }

            return await Task.Run(() =>
            {
                var result = new List<PdExpertInfo>();
                var analysis = _expert.Analize(device, Settings, deviceType, null);
                foreach (var domain in analysis.All)
                {
                    foreach (var item in domain.DefectDescription.SelectMany(d => d.Items).Where(i => i.IsDefect && i.Defect != null))
                    {
                        result.Add(new PdExpertInfo
                        {
                            Channel = domain.Channel,
                            Name = item.Defect.Name,
                            Description = item.Defect.Description,
                            State = (int)item.Defect.Severity,
                            Source = new ResultDescription
                            {
                                Domain = domain,
                                Defect = item.Defect,
                                Channel = domain.Channel,
                                Reliability = item.DefectReliability,
                                PowerFromGroup = item.DefectPower,
                                Parameters = item.Parameters
                            }
                        });
                    }
                }
                return result;
            });
        }
    }
}
