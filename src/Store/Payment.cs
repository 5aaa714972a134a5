using System;
using JetBrains.Annotations;

namespace Store
{
    /// <summary>
    /// Payment is a struct, so copies share the callback but not later changes to TransactionId.
    /// </summary>
    public struct Payment
    {
        /// <summary>
        /// The product Id to buy
        /// </summary>
        [NotNull] public readonly string ProductId;
        /// <summary>
        /// The intent Id
        /// </summary>
        [NotNull] public string TransactionId;

        [CanBeNull]
        private readonly Action<Result> _callback;

        public Payment([NotNull] string productId, [CanBeNull] Action<Result> callback = null)
        {
            ProductId = productId;
            _callback = callback;
            TransactionId = String.Empty;
        }

        /// <summary>
        /// Success always reports the ProductId this payment was created with, not one taken from
        /// the store. Without a callback, nothing happens.
        /// </summary>
        public void OnSuccess()
        {
            if (_callback != null)
            {
                _callback(Result.Success(ProductId));
            }
        }

        public void OnFailure()
        {
            if (_callback != null)
            {
                _callback(Result.Failure());
            }
        }

        /// <summary>
        /// Determines whether this instance is valide.
        /// </summary>
        /// <returns><c>true</c> if this instance is valide; otherwise, <c>false</c>.</returns>
        public bool IsValid()
        {
            // A payment with a null or empty product id is invalid, and whitespace still counts as
            // valid.
            return !String.IsNullOrEmpty(ProductId);
        }

        /// <summary>
        /// Success is inferred from the product id alone, so Success with an empty string reads as
        /// a failure.
        /// </summary>
        public class Result
        {
            /// <summary>
            /// If the callback has succeed
            /// </summary>
            /// <value>bool</value>
            public bool IsSuccess => !String.IsNullOrEmpty(PurchasedProductId);

            /// <summary>
            /// The item that has been purchased if the item is buy successfully
            /// </summary>
            /// <value>string?</value>
            [CanBeNull] public string PurchasedProductId { get; private set; }

            public static Result Failure()
            {
                return new Result(null);
            }

            public static Result Success([NotNull] string purchasedProductId)
            {
                return new Result(purchasedProductId);
            }

            private Result(string purchasedProductId)
            {
                PurchasedProductId = purchasedProductId;
            }
        }
    }
}
