/*
 * Adds helpers that turn a purchased Product into a transaction event holding its transaction and
 * product ids, and that pick a validation endpoint for a receipt URL type.
 */
using UnityEngine.Purchasing;
using static Store.BRAROTIAReceiptValidator;

namespace Store
{
    public static class Extensions
    {
        public static InappTransactionEvent ToEvent(this Product product)
        {
            return new InappTransactionEvent {
                transaction_identifier = product.transactionID,
                product_identifier = product.definition.id
            };
        }

        /// <summary>
        /// Only production gets the production URL; any other value gets the development one.
        /// </summary>
        public static string URLString(this VerifyReceiptURLType type) =>
            type == VerifyReceiptURLType.production
                ? "https://validation.example/0.4/in_app/validation/ios"
                : "https://dev.validation.example/0.4/in_app/validation/ios";
    }
}
