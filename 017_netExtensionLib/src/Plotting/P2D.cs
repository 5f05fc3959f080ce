namespace netExtensionLib.Plotting
{
    /// <summary>
    /// A point of a plotted line with a value carried beside it.
    /// </summary>
    public class P2D
    {
        public P2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Value { get; set; }
    }
}
