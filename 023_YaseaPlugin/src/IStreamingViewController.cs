/*
 * Contract for the platform controller that drives streaming on a native view passed in as an
 * object; each call names the view it acts on.
 */
using System;

namespace YaseaPlugin
{
    public interface IStreamingViewController
    {
        /// <summary>
        /// Path receives the destination address given to SRSStremingView.StartStreaming.
        /// </summary>
        void StartStreaming(
            object item,
            string path
        );

        void StopStreaming(
            object item
        );
        
        void SetDefaultCamera(
            object item
        );

        void Destroy(object item);

        void SetCallback(
            object item,
            Action<StreamingViewControllerArgs> stateCallback
        );
    }
}
