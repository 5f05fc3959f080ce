using Xunit;

// Xamarin.Forms keeps Device.PlatformServices in one static: the page tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
