/*
 * Turns a classification result into the list shown to the user. GetInfo walks the per-class
 * scores from highest to lowest, maps each one to a configured pattern type for HF or UHF use,
 * applies the floating-class and amplitude-threshold rules, and drops duplicates. CountAbove
 * separately sums the pulse counts of the PRPD matrix above an amplitude. ClassificationResult
 * must be set before GetInfo runs, because its IsHf and AllClasses are read unconditionally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JalvaRel.PdExpert
{
    public class PDDomainClassifierResult
    {
        public double FilterLevel { get; set; } = Double.NaN;
        public bool ThresholdsEnabled { get; set; } = true;

        public PDDomainClassifierResult(ClassificationResult classificationResult, PdExpertSettings settings, TransferMatrix tm)
        {
            ClassificationResult = classificationResult;
            Settings = settings;
            Prpd = tm;
        }

        /// <summary>
        /// Columns are amplitude bins. Each column index from 0 to width-1 is scaled through
        /// PDMatrix.Scale onto Prpd.Min..Prpd.Max, and all rows of every column whose amplitude is
        /// strictly above the threshold are added up. A null matrix counts as 0.
        /// </summary>
        public long CountAbove(double ampThreshpld)
        {
            if (Prpd == null)
                return 0;
            int height = Prpd.Matrix.GetLength(0);
            int width = Prpd.Matrix.GetLength(1);
            long p = 0;
            long mil;
            double am;
            for (int i = 0; i < width; i++)
            {
                am = PDMatrix.Scale(i, 0d, width - 1, Prpd.Min, Prpd.Max);
                if (am > ampThreshpld)
                {
                    for (int j = 0; j < height; j++)
                    {
                        mil = Prpd.Matrix[j, i];
                        p += mil;
                    }
                }
            }
            return p;
        }

        public TransferMatrix Prpd { get; }
        public ClassificationResult ClassificationResult { get; set; }
        public PdExpertSettings Settings { get; set; }
        public PatternTypeMapping SelectedOrConverted { get; set; }
       
        public List<Info> GetInfo()
        {
            List<Info> result = new List<Info>();

            // All threshold and mapping lookups below use this single usage: HF when the result is
            // flagged IsHf, UHF otherwise.
            ThresholdUsage usage = ThresholdUsage.UHF;

            if (ClassificationResult.IsHf)
                usage = ThresholdUsage.HF;

            bool first = false;

            foreach (ClassificationResult i in ClassificationResult.AllClasses.OrderByDescending(j => j.Value))
            {
                PatternTypeMapping mapping = null;

                // While nothing has been added yet, each candidate takes SelectedOrConverted
                // instead of a lookup, so a null SelectedOrConverted skips every candidate and
                // leaves the list empty. Later candidates need a mapping enabled for the usage
                // whose Class equals the result's class name.
                if (result.Count == 0)
                    mapping = SelectedOrConverted;
                else if (i.Mapping != null)
                    mapping = Settings.ClassifierMappings.FirstOrDefault(m => (m.Class == i.Mapping.Name) && (m.EnabledForUsage(usage)));

                if (mapping == null)
                    continue;

                // Only the first floating potential or floating narrow entry that has a mapping is
                // kept; once one has passed, later entries of either name are skipped.
                if (!first)
                {
                    first = i.Mapping?.Name == "2 - floating potential" || i.Mapping?.Name == "8 - floating narrow";
                }
                else if (i.Mapping?.Name == "2 - floating potential" || i.Mapping?.Name == "8 - floating narrow")
                    continue;

                if (ThresholdsEnabled)
                {
                    PatternTypeThreshold threshold = mapping.Thresholds.FirstOrDefault(d => d.Usage == usage);
                    // A mapping with Level above 0 is downgraded when the measured amplitude is
                    // below its threshold for this usage; a NaN Amplitude fails the comparison and
                    // causes no downgrade.
                    if ((mapping.Level > 0) && (threshold != null) && (ClassificationResult.Amplitude < threshold.AmpThreshold))
                    {
                        // The replacement is the same class at the highest lower level enabled for
                        // the usage; for example, with levels 1 and 2 below a level 3 mapping,
                        // level 2 is chosen.
                        mapping = Settings.ClassifierMappings
                            .Where(m => (m.Level < mapping.Level) && (m.Class == mapping.Class) && (m.EnabledForUsage(usage)))
                            .OrderByDescending(l => l.Level).FirstOrDefault();

                        // With no lower level, the external disturbance mapping is used whatever
                        // its usage; if that is missing too, the candidate is dropped below.
                        if (mapping == null)
                            mapping = Settings.ClassifierMappings.FirstOrDefault(m => m.Class == "6 - external disturbance");
                    }
                }

                if (mapping == null)
                    continue;
                // Candidates arrive in descending score order, so only the highest-scoring entry
                // per mapping class is kept, and this also holds after downgrades.
                if (result.Any(r => r.Mapping.Class == mapping.Class))
                    continue;

                // Scores are fractions, so a Value of 0.734 becomes Percent 73.4 and PercentText
                // "73 %".
                result.Add(new Info
                {
                    Mapping = mapping,
                    Percent = i.Value * 100
                });
            }
            return result;
        }

        /// <summary>
        /// Display row for one pattern type; setting Percent raises change notifications for
        /// Percent and PercentRounded.
        /// </summary>
        public class Info : INotifyPropertyChanged
        {
            private double _percent;
            public string PercentText => $"{PercentRounded} %";
            public double PercentRounded => Math.Round(Percent);

            public double Percent
            {
                get { return _percent; }
                set
                {
                    _percent = value;
                    OnPropertyChanged(nameof(Percent));
                    OnPropertyChanged(nameof(PercentRounded));
                }
            }

            public PatternTypeMapping Mapping { get; set; }

            public bool HasDescription => !String.IsNullOrEmpty(Mapping?.Description);
            public bool IsMain { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(String propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
