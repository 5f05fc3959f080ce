using JalvaRel.Engine.Abstractions;

namespace PrpsDX.ViewModels
{
    /// <summary>
    /// A view that shows a PRPS scene; its size is the viewport the camera controller rotates in.
    /// </summary>
    public interface IPRPSControl : IViewport
    {
        void Init(int pixelWidth, int pixelHeight);
    }
}
