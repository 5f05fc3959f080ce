/*
 * Severity levels for server log events: information, warning or error.
 */
namespace JalvaRel.Vibration.Data
{
    public enum ServerLogServiceCategory
    {
        Info,
        Warning,
        Error
    }
}
