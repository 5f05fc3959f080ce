/*
 * Forms view that forwards every streaming command to the shared platform controller, passing its
 * own Content as the target. When no controller was resolved, every call does nothing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace YaseaPlugin
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class SRSStremingView : ContentView
    {
        public SRSStremingView()
        {
            InitializeComponent();
        }

        public void SetDefaultCamera()
        {
            // Content is passed on each call, so the controller acts on this view's own content
            // rather than on the wrapper.
            StreamingViewController.Instance?.SetDefaultCamera(Content);
        }

        public void StartStreaming(
            string address
        )
        {
            StreamingViewController.Instance?.StartStreaming(
                Content,
                address);
        }

        public void StopStreaming()
        {
            StreamingViewController.Instance?.StopStreaming(Content);
        }

        public void Destroy()
        {
            StreamingViewController.Instance?.Destroy(Content);
        }

        /// <summary>
        /// The callback later receives StreamingViewControllerArgs holding a state and message for
        /// this view's Content.
        /// </summary>
        public void SetCallback(Action<StreamingViewControllerArgs> stateCallbacl)
        {
            StreamingViewController.Instance?.SetCallback(Content, stateCallbacl);
        }
    }
}
