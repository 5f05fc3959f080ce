/*
 * Holds a replaceable signature verifier, which defaults to EcdsaVerify, and a product identifier
 * string.
 */
namespace Classification
{
    public static class ProductId
    {
        public static IDSAVerify DSAVerify { get; set; } = new EcdsaVerify();
        public static string Value { get; set; }
    }
}
