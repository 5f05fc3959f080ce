namespace netExtensionLib.Equations
{
    /// <summary>
    /// One equation f(x) = 0 of a system solved by NewtonMethod.
    /// </summary>
    public delegate double NewtonEquation(double[] x);
}
