/*
 * Signature for handlers that receive server log events along with their
 * ServerLogServiceEventArgs.
 */
namespace JalvaRel.Vibration.Data
{
    public delegate void ServerLogServiceEventHandler(object sender, ServerLogServiceEventArgs e);
}
