/*
 * Assigns envelope types (front, back, noise) to channels and writes them onto envelopes. A
 * formula comes from one of two places: the built-in Default table, chosen by the number of
 * distinct channels in GetDefaultFormula, or a semicolon-separated text read by Parse. Apply then
 * joins envelopes to the formula by channel. GetDefaultFormula and Apply act only when at least
 * one envelope still has type None.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.PdExpert
{
    public class EnvelFormula
    {
        /// <summary>
        /// Maps channel index to type. GetDefaultFormula assigns a Default entry by reference, so
        /// changing that formula's dictionary also changes the shared default.
        /// </summary>
        public Dictionary<int, EnvelType> Formula { get; private set; } = new Dictionary<int, EnvelType>();
        /// <summary>
        /// Defaults exist only for three and five distinct channels; any other count finds no
        /// table.
        /// </summary>
        static EnvelFormula()
        {
            Default = new Dictionary<int, Dictionary<int, EnvelType>>();
            Default.Add(3,new Dictionary<int, EnvelType>(){ { 0, EnvelType.Front }, { 1, EnvelType.Back }, { 2, EnvelType.Noise }});
            Default.Add(5,new Dictionary<int, EnvelType>(){ { 0, EnvelType.Front }, { 1, EnvelType.Back },
                { 2, EnvelType.Front }, { 3, EnvelType.Back }, { 4, EnvelType.Noise } });
        }
        public static Dictionary<int, Dictionary<int, EnvelType>> Default { get; }
        private static void OutError(Exception e)
        {
        }
        public static EnvelFormula GetDefaultFormula(IEnumerable<Envel> envel)
        {
            try
            {
                if (envel.Any(f => f.Type == EnvelType.None))
                {
                    // Counts distinct channel numbers, not envelopes. Channels 0,1,1,2 give 3 and
                    // select the Front/Back/Noise table, while 4 distinct channels find no entry
                    // and return null.
                    if (Default.TryGetValue(envel.Select(e => e.Channel).Distinct().Count(), out var table))
                        return new EnvelFormula() { Formula = table };
                }
                return null;
            }
            catch (Exception e)
            {
                OutError(e);
                return null;
            }
        }
        public void Apply(IEnumerable<Envel> envel)
        {
            try
            {
                if (envel.Any(f => f.Type == EnvelType.None))
                {
                    // Inner join on Channel: an envelope whose channel is absent from Formula
                    // keeps its type. Every matched envelope is overwritten, including ones that
                    // already had a type.
                    foreach (var i in envel.Join(Formula, a => a.Channel, b => b.Key, (a, b) => new { E = a, F = b }))
                    {
                        i.E.Type = i.F.Value;
                    }
                }
            }
            catch
            {

            }
        }
        public static EnvelFormula Parse(string text)
        {
            EnvelFormula envelFormula = new EnvelFormula();
            if (string.IsNullOrEmpty(text))
            {
                return envelFormula;
            }
            // Trim applies only to the whole text, so inner spaces survive. "f; b" yields "F" and
            // " B", and " B" matches no case. An empty part such as the middle of "F;;N" also
            // falls through.
            string[] parts = text.Trim().ToUpperInvariant().Split(';');
            for (int i = 0; i < parts.Length; i++)
            {
                switch (parts[i])
                {
                    case "F":
                        envelFormula.Formula.Add(i, EnvelType.Front);
                        continue;
                    case "B":
                        envelFormula.Formula.Add(i, EnvelType.Back);
                        continue;
                    case "N":
                        envelFormula.Formula.Add(i, EnvelType.Noise);
                        continue;
                }
                // Reached for any token other than F, B or N, since those cases continue past it.
                // Every position therefore gets an entry, and keys equal positions: "F;X;N" gives
                // 0 Front, 1 None, 2 Noise.
                envelFormula.Formula.Add(i, EnvelType.None);
            }
            return envelFormula;
        }
    }
}
