/*
 * Wraps a ClassifierSettings instance, created with defaults so it starts non-null.
 */
namespace JalvaRel.PdExpert
{
    public class TrainingResult
    {
        public ClassifierSettings Settings { get; set; } = new ClassifierSettings();
    }
}
