
/*
 * Maps measurement types to a recommended insulation-status category and to fixed chart scale
 * limits. GetFixedScaleFloat wraps GetFixedScale and only narrows its bounds to float.
 */
namespace JalvaRel.Data
{
    public static class CommonPdExtensions
    {
        /// <summary>
        /// Рекомендуемый экспертом статус диагностируемой изоляции
        /// </summary>
        /// <param name="type">Тип измерения</param>
        /// <returns>ExpertUsage</returns>
        public static ExpertUsage GetExpertUsage(MeasurementType type)
        {
            // Any type other than the five listed cases stays Undefined.
            var result = ExpertUsage.Undefined;
            switch (type)
            {
                case MeasurementType.ACO_mV:
                    result = ExpertUsage.AE;
                    break;
                case MeasurementType.dBmV:
                    result = ExpertUsage.TEV;
                    break;
                case MeasurementType.ACO_dBmkV:
                    result = ExpertUsage.AA;
                    break;
                case MeasurementType.UHF:
                    result = ExpertUsage.UHF;
                    break;
                case MeasurementType.HF:
                    result = ExpertUsage.HF;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Both out bounds stay null whenever no fixed scale applies.
        /// </summary>
        public static bool GetFixedScaleFloat(MeasurementType type, double ampFactor, bool unipolar, out float? min, out float? max)
        {
            min = null;
            max = null;

            if (GetFixedScale(type, ampFactor, unipolar, out var dmin, out var dmax))
            {
                if (dmin.HasValue)
                    min = (float)dmin.Value;
                if (dmax.HasValue)
                    max = (float)dmax.Value;
                // True only when at least one bound was set, which matches the result
                // GetFixedScale already gave.
                return min.HasValue || max.HasValue;
            }
            return false;
        }


        /// <summary>
        /// Unipolar charts get fixed maxima for ACO_dBmkV and dBmV (60) and for UHF (-40). Bipolar
        /// charts get one only for ACO_mV, equal to ampFactor, so ampFactor 2.5 gives a maximum of
        /// 2.5. min is never set here, and any other type, including ACO_mV when unipolar, returns
        /// false with both bounds null.
        /// </summary>
        public static bool GetFixedScale(MeasurementType type, double ampFactor, bool unipolar, out double? min, out double? max)
        {
            // фиксированные макисмумы, всё равно включено автомасштабирование
            min = null; 
            max = null;
            if (unipolar)
            {
                switch (type)
                {
                    case MeasurementType.ACO_dBmkV:
                        max = 60;
                        break;
                    case MeasurementType.dBmV:
                        max = 60;
                        break;
                    case MeasurementType.UHF:
                        max = -40;
                        break;
                }
            }
            else
            {
                switch (type)
                {
                    case MeasurementType.ACO_mV:
                        max = 1 * ampFactor;
                        break;
                }
            }
            return min.HasValue||max.HasValue;
        }
        
    }
}
