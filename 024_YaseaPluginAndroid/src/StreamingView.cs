using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using YaseaPlugin.Android;
using Android.Content;
using Android.Graphics.Drawables;
using Net.Sydabex.Yasea;
using Microsoft.Win32.SafeHandles;
using Android.Hardware.Camera2;
using Java.Net;
using Java.IO;
using Android.Views;
using Java.Lang;

namespace YaseaPlugin.Android
{
    /// <summary>
    /// Camera preview view that owns one SrsPublisher and receives its RTMP, record and encode
    /// callbacks, turning them into StreamingViewControllerState values for StateCallback.
    /// </summary>
    public class StreamingView : SrsCameraView, Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener, SrsRecordHandler.ISrsRecordListener, SrsEncodeHandler.ISrsEncodeListener
    {
        public StreamingView(Context context) :
            base(context)
        {
            Initialize();
        }
        protected override void OnDetachedFromWindow()
        {
            // Clears every child of the parent container, not only this view, before the base
            // detach runs.
            if (this.Parent is ViewGroup viewGroup)
                viewGroup.RemoveAllViews();

            base.OnDetachedFromWindow();
        }


        public Action<StreamingViewControllerArgs> StateCallback { get; set; }
        protected virtual void OnStateChanged(StreamingViewControllerState state, string message = null)
        {
            StateCallback?.Invoke(new StreamingViewControllerArgs(state, message));
        }

        public SrsPublisher Publisher { get; private set; }
        /// <summary>
        /// Handlers are attached before StartCamera so that callbacks raised while the camera opens
        /// reach this view. Preview is 640x360 while output is 360x640, so width and height are
        /// swapped for a portrait stream.
        /// </summary>
        private void Initialize()
        {
            Publisher = new SrsPublisher(this);
            Publisher.SetEncodeHandler(new SrsEncodeHandler(this));
            Publisher.SetRtmpHandler(new Com.Github.Alnerex.Simplertmp.RtmpHandler(this));
            Publisher.SetRecordHandler(new SrsRecordHandler(this));
            Publisher.SetPreviewResolution(640, 360);
            Publisher.SetOutputResolution(360, 640);
            Publisher.SetVideoHDMode();
            Publisher.StartCamera();
        }

        /// <summary>
        /// TryStart and TryStop take this lock, so a start and a stop never interleave on the
        /// publisher.
        /// </summary>
        public object StartStopLock { get; } = new object();
        public bool IsStopped { get; private set; } = false;

        /// <summary>
        /// Publishing begins before the camera restarts. IsStopped is cleared only when both calls
        /// succeed; if either throws, the method returns false and IsStopped keeps its earlier
        /// value.
        /// </summary>
        public bool TryStart(string path)
        {
            lock(StartStopLock)
            {
                try
                {
                    Publisher.StartPublish(path);
                    Publisher.StartCamera();
                    IsStopped = false;
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// IsStopped becomes true in finally, so even a failed stop counts as stopped and
        /// HandleException will not queue another stop.
        /// </summary>
        public bool TryStop()
        {
            lock (StartStopLock)
            {
                try
                {
                    Publisher.StopPublish();
                    Publisher.StopCamera();
                    return true;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    IsStopped = true;
                }
            }
        }

        /// <summary>
        /// Takes the first id CameraManager reports and parses it as an integer for
        /// SwitchCameraFace. With no cameras, nothing changes.
        /// </summary>
        public void SetDefaultCamera()
        {
            var cameraManager = (CameraManager)this.Context.GetSystemService(Context.CameraService);
            var cameraIds = cameraManager.GetCameraIdList();
            if(cameraIds.Length > 0)
                Publisher.SwitchCameraFace(Convert.ToInt32(cameraIds[0]));
        }

        protected void OnEncoderSwitch(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// After Destroy, errors are no longer reported and StateCallback is dropped, but the
        /// publisher keeps running until TryStop is called.
        /// </summary>
        public bool IsDistroyed { get; private set; }
        public void Destroy()
        {
            IsDistroyed = true;
            StateCallback = null;
        }

        /// <summary>
        /// Called on library callback threads. It reports Error once per failure, then sets
        /// IsStopped before starting TryStop on a worker thread, so repeated errors queue at most
        /// one stop until the next successful TryStart. Any exception thrown here is swallowed.
        /// </summary>
        private void HandleException(Java.Lang.Exception e)
        {
            // Ignore error
            try
            {
                if (IsDistroyed)
                    return;

                OnStateChanged(StreamingViewControllerState.Error, e.Message);
                if(!IsStopped)
                {
                    IsStopped = true;
                    Task.Factory.StartNew(TryStop);
                }
            }
            catch
            {
            }
        }

        public void OnRtmpConnecting(string message) => OnStateChanged(StreamingViewControllerState.Starting, message);

        public void OnRtmpConnected(string message) => OnStateChanged(StreamingViewControllerState.Started, message);

        public void OnRtmpVideoStreaming()
        {
        }
        
        public void OnRtmpAudioStreaming()
        {
        }

        public void OnRtmpStopped() => OnStateChanged(StreamingViewControllerState.Stopped);

        /// <summary>
        /// A disconnect is reported as Stopping; Stopped comes from OnRtmpStopped.
        /// </summary>
        public void OnRtmpDisconnected() => OnStateChanged(StreamingViewControllerState.Stopping);

        public void OnRtmpVideoFpsChanged(double fps)
        {
            System.Console.WriteLine($"Output Fps: {fps}");
        }
        
        /// <summary>
        /// Integer division picks the unit: 1500 bps gives 1.5 kbps, 999 bps prints as 999 bps.
        /// </summary>
        public void OnRtmpVideoBitrateChanged(double bitrate)
        {
            int rate = (int)bitrate;
            if ((rate / 1000) > 0)
                System.Console.WriteLine($"Video bitrate: {bitrate / 1000d} kbps");
            else
                System.Console.WriteLine($"Video bitrate: {rate} bps");
        }

        public void OnRtmpAudioBitrateChanged(double bitrate)
        {
            int rate = (int)bitrate;
            if ((rate / 1000) > 0)
                System.Console.WriteLine($"Audio bitrate: {bitrate / 1000d} kbps");
            else
                System.Console.WriteLine($"Audio bitrate: {rate} bps");
        }

        public void OnRtmpSocketException(SocketException e) => HandleException(e);

        public void OnRtmpIOException(IOException e) => HandleException(e);

        public void OnRtmpIllegalArgumentException(IllegalArgumentException e) => HandleException(e);

        public void OnRtmpIllegalStateException(IllegalStateException e) => HandleException(e);

        public void OnRecordPause()
        {
            
        }

        public void OnRecordResume()
        {
            
        }

        public void OnRecordStarted(string msg)
        {
            
        }

        public void OnRecordFinished(string msg)
        {
            
        }

        public void OnRecordIOException(IOException e) => HandleException(e);

        public void OnRecordIllegalArgumentException(IllegalArgumentException e) => HandleException(e);

        /// <summary>
        /// A weak network is reported as Busy.
        /// </summary>
        public void OnNetworkWeak() => OnStateChanged(StreamingViewControllerState.Busy);

        public void OnNetworkResume() => OnStateChanged(StreamingViewControllerState.NetworkResumed);

        public void OnEncodeIllegalArgumentException(IllegalArgumentException e) => HandleException(e);
    }
}
