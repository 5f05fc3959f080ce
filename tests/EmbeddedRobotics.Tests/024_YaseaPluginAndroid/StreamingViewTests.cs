using System;
using System.Diagnostics;
using System.Threading;
using Xamarin.Forms.Platform.Android;
using Xunit;
using YaseaPlugin;
using YaseaPlugin.Android;

namespace EmbeddedRobotics.Tests.YaseaPluginAndroid
{
    public class StreamingViewTests
    {
        private static void Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void SrsStreamingViewDrivesItsStreamingViewOnceThePluginIsInitialized()
        {
            Headless.Init();
            YaseaPluginManager.Init(new FormsAppCompatActivity());

            var view = new SRSStremingView();
            var streamingView = (StreamingView)((NativeViewWrapper)view.Content).NativeView;

            view.StopStreaming();
            Until(() => streamingView.IsStopped);
            view.StartStreaming("rtmp://127.0.0.1/live/test");
            Until(() => !streamingView.IsStopped);
        }
    }
}
