/*
 * Immutable record of a product's id, currency code and price, fixed at construction.
 */
namespace Store
{
    public class InAppData
    {
        public readonly string ProductId;
        public readonly string CurrencyCode;
        public readonly float Price;

        public InAppData(string productId, string currencyCode, float price)
        {
            ProductId = productId;
            CurrencyCode = currencyCode;
            Price = price;
        }
    }
}
