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
        void OnPromotionalPurchase(Product item);
        void Restore(Action<bool> callback);
        void RestoreCompleted(bool isSuccess);
        void SetExtensions(IExtensionProvider extensions);
        void SetPendingIndirectPayments(List<Payment> payments);
    }
}
