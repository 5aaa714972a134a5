using JetBrains.Annotations;
using Utils;

namespace Store
{
    /// <summary>
    /// Immutable snapshot of a store product's price data, which is set once in the constructor.
    /// </summary>
    public class ProductDetails
    {
        private readonly string _sku;
        private readonly string _readablePrice;
        private readonly decimal _decimalPrice;
        private readonly string _isoCurrencyCode;

        /// <summary>
        /// Only the string arguments can be null. The decimal check always passes, since decimal is
        /// a value type.
        /// </summary>
        public ProductDetails(string sku, string readablePrice, decimal decimalPrice, string isoCurrencyCode)
        {
            Precondition.CheckNotNull(sku);
            Precondition.CheckNotNull(readablePrice);
            Precondition.CheckNotNull(decimalPrice);
            Precondition.CheckNotNull(isoCurrencyCode);

            _sku = sku;
            _readablePrice = readablePrice;
            _decimalPrice = decimalPrice;
            _isoCurrencyCode = isoCurrencyCode;
        }

        /// <returns>the SKU associated with this product. should not be null</returns>
        [NotNull]
        public string GetSku() { return _sku; }

        /// <returns>a localized readable representation of the SKU price. should not be null</returns>
        [NotNull]
        public string GetReadablePrice() { return _readablePrice; }

        /// <returns>the sku price in decimal</returns>
        public decimal GetDecimalPrice() { return _decimalPrice; }

        /// <returns>The iso currency code. Should not be null</returns>
        [NotNull]
        public string GetIsoCurrencyCode() { return _isoCurrencyCode; }
    }
}
