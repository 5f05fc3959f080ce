using Android.Hardware.Camera2;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace YaseaPlugin.Android
{
    /// <summary>
    /// Bridges the shared app to StreamingView. Each call takes the view wrapper and does nothing
    /// when the item does not wrap a StreamingView.
    /// </summary>
    public class StreamingViewController : IStreamingViewController
    {
        /// <summary>
        /// Returns false for null, for non-wrapper items, and for wrappers holding another view
        /// type.
        /// </summary>
        private bool Get(object item, out StreamingView sv)
        {
            sv = null;
            NativeViewWrapper wrapper = item as NativeViewWrapper;
            if(wrapper != null)
            {
                sv = wrapper.NativeView as StreamingView;
            }
            return sv != null;
        }
        /// <summary>
        /// async void, so callers cannot await it. Start runs off the UI thread, and a false result
        /// from TryStart is discarded.
        /// </summary>
        public async void StartStreaming(object item, string path)
        {
            try
            {
                if (Get(item, out var sv))
                {
                    await Task.Run(() => sv.TryStart(path));
                }
            }
            catch(Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
            }
        }

        /// <summary>
        /// Same as StartStreaming: the call runs off the UI thread and the TryStop result is
        /// ignored.
        /// </summary>
        public async void StopStreaming(object item)
        {
            try
            {
                if (Get(item, out var sv))
                {
                    await Task.Run(() => sv.TryStop());
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
            }
        }

        public void SetDefaultCamera(object item)
        {
            try
            {
                if (Get(item, out var sv))
                {
                    sv.SetDefaultCamera();
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
            }
        }

        public void Destroy(object item)
        {
            try
            {
                if (Get(item, out var sv))
                {
                    sv.Destroy();
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
            }
        }

        /// <summary>
        /// Replaces any earlier callback. Passing null stops state reports.
        /// </summary>
        public void SetCallback(object item, Action<StreamingViewControllerArgs> stateCallback)
        {
            try
            {
                if (Get(item, out var sv))
                {
                    sv.StateCallback = stateCallback;
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
            }
        }
    }
}
