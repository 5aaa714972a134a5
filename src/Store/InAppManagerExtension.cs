/*
 * Per-platform hooks for the purchase flow: validator creation, transaction id extraction and
 * reporting, restore, store extension setup and pending indirect payments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Store
{
    public interface InAppManagerExtension
    {
        IReceiptValidator Validator(MonoBehaviour mono, string endAppId, string endAppKey);
        void SendTransactionEvents(string productId, string transactionId);
        string GetTransactionId(PurchaseEventArgs e);
        void Restore(Action<bool> callback);
        void SetExtensions(IExtensionProvider extensions);
        void SetPendingIndirectPayments(List<Payment> payments);
    }
}
