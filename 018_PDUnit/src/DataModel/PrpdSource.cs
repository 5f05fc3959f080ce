/*
 * Bundles a MatrixCollection and an IPdMatrix as two independently settable properties.
 */
using JalvaRel.Data;

namespace PDUnit.DataModel
{
    public class PrpdSource
    {

        public MatrixCollection MatrixSource { get; set; }
        public IPdMatrix Matrix { get; set; }
    }
}
