/*
 * Value handed to the streaming state callback: a state plus a free-text message, both fixed at
 * construction.
 */
using Xamarin.Forms;

namespace YaseaPlugin
{
    public class StreamingViewControllerArgs
    {
        public StreamingViewControllerArgs(
            StreamingViewControllerState state,
            string message
        )
        {
            State = state;
            Message = message;
        }

        public StreamingViewControllerState State { get; }

        public string Message { get; }
    }

    /// <summary>
    /// Only the names are defined here; the platform controller's implementation decides which
    /// values it reports and when.
    /// </summary>
    public enum StreamingViewControllerState
    {
        Connected,
        RtmpDisconnected,
        NetworkWeak,
        NetworkResume,
        RtmpStopped,
        RtmpConnecting,
        RtmpConnected,
        Error,
        Starting, Started, Stopped, Stopping, Busy, NetworkResumed
    }
}
