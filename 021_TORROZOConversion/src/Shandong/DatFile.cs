/*
 * Holds a parsed DAT file as a header plus its blocks in order. GetNoiseFile scans those blocks in
 * order and returns the first non-empty linked noise name stored in a PRPD/PRPS or AC feature
 * header.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TORROZO.Conversion.Shandong
{
    public class DatFile
    {
        public DatfileHeader Header { get; set; }

        /// <summary>
        /// Decodes each fixed-size name field as UTF-8 and strips trailing NUL padding, so an
        /// all-padding field becomes empty and the scan moves on. Blocks whose Type matches but
        /// whose Header has another runtime type are skipped. Returns null when nothing is found.
        /// </summary>
        public string GetNoiseFile()
        {
            foreach (var block in Blocks)
            {
                switch (block.Type)
                {
                    case PatternType.HF_PRPD:
                    case PatternType.HF_PRPS:
                    case PatternType.UHF_PRPD:
                    case PatternType.UHF_PRPS:
                    case PatternType.AC_PRPD:
                    case PatternType.AC_PRPS:
                    case PatternType.TEV_PRPD:
                    case PatternType.TEV_PRPS:
                        if (block.Header is PRPD_PRPS header)
                        {
                            var res = Encoding.UTF8.GetString(header.linkedNoiseData)?.TrimEnd('\0');
                            if (!string.IsNullOrEmpty(res))
                            {
                                return res;
                            }
                        }

                        break;
                    case PatternType.AC_Feature:
                        if (block.Header is ACFeaturePattern feature)
                        {
                            var res = Encoding.UTF8.GetString(feature.linkedNoiseData)?.TrimEnd('\0');
                            if (!string.IsNullOrEmpty(res))
                            {
                                return res;
                            }
                        }
                        break;
                }
            }

            return null;
        }
        /// <summary>
        /// Get-only and created with the object, so it is never null; the parser fills it in file
        /// order.
        /// </summary>
        public List<DatFileBlock> Blocks { get; } =new List<DatFileBlock>();
    }
}
