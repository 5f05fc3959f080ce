/*
 * Signature for handlers that receive ApplicationUpdaterEventArgs together with their sender.
 */
using UpdateInstaller;

namespace PDUnit.Droid
{
    public delegate void ApplicationUpdaterEventHandler(object sender, ApplicationUpdaterEventArgs e);
}
