using System;

namespace Store
{
    public interface IReceiptValidator
    {
        void Validate(string appReceipt, Action<VerifyReceiptResult> completion);
    }

    /// <summary>Apple's verifyReceipt status codes; Unknown is never sent by the server.</summary>
    public enum ReceiptStatus
    {
        Unknown = -1,
        Ok = 0,
        JsonNotReadable = 21000,
        MalformedOrMissingData = 21002,
        ReceiptCouldNotBeAuthenticated = 21003,
        SecretNotMatching = 21004,
        TestReceipt = 21007
    }
}
