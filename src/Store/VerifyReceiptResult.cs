/*
 * Pairs a receipt status with its receipt info token. A result is valid only when the status is Ok
 * and the info is present.
 */
using Newtonsoft.Json.Linq;

namespace Store
{    
    public struct VerifyReceiptResult
    {
        public ReceiptStatus ReceiptStatus;
        public JToken ReceiptInfo;

        public bool IsValid() =>
            ReceiptStatus == ReceiptStatus.Ok && ReceiptInfo != null;

        /// <summary>
        /// Any status other than these four counts as not explicitly wrong, so a result can be
        /// neither valid nor explicitly wrong.
        /// </summary>
        public bool IsExplicitWrong() =>
            ReceiptStatus == ReceiptStatus.JsonNotReadable ||
            ReceiptStatus == ReceiptStatus.MalformedOrMissingData ||
            ReceiptStatus == ReceiptStatus.ReceiptCouldNotBeAuthenticated ||
            ReceiptStatus == ReceiptStatus.SecretNotMatching;
    }
}
