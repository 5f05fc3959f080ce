using Xamarin.Forms;

namespace TouchTracking
{
    /// <summary>
    /// Touch tracking effect: the platform part reports each touch of the element through
    /// OnTouchAction. Capture keeps a finger's moves with the element after it leaves it.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        public TouchEffect() : base("PDUnit.TouchEffect")
        {
        }

        public event TouchActionEventHandler TouchAction;

        public bool Capture { set; get; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
