/*
 * Signature for handlers that receive UpdaterMessageEventArgs together with their sender.
 */
namespace UpdateInstaller
{
    public delegate void UpdaterMessageEventHandler(object sender, UpdaterMessageEventArgs e);
}
