namespace PDUnit.ViewModels
{
    /// <summary>
    /// A value (A) with the index (I) it had before sorting.
    /// </summary>
    public class ab<TI, TA>
    {
        public ab(TI i, TA a)
        {
            I = i;
            A = a;
        }

        public TI I { get; }

        public TA A { get; }
    }
}
