namespace Classification
{
    public static class ProductId
    {
        public static IDSAVerify DSAVerify { get; set; }
        public static string Value { get; set; }
    }
}
