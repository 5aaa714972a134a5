/*
 * Android implementation of the in-app manager extension. It takes the Google Play purchase token
 * as the transaction id, sends transaction events as a small JSON string, and leaves the
 * promotional, extension and pending-payment hooks empty. Validator always throws, and Restore
 * always reports false at once.
 */
using System;
using System.Collections.Generic;
using BRAROTIA.GameEvent;
using Store.Android;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Store
{
    public class InAppManagerExtensionAndroid : InAppManagerExtension
    {
        public IReceiptValidator Validator(MonoBehaviour monoBehaviour, string endAppId, string endAppKey)
        {
            throw new Exception("This function should not be call for Android platform.");
        }

        public void SendTransactionEvents(string productId, string transactionId)
        {
            // With transactionId t1 and productId p1, the text is {"transaction_identifier": "t1",
            // "product_identifier": "p1"}.
            var jsonReceipt = "{\"transaction_identifier\": \"" + transactionId + "\", \"product_identifier\": \"" + productId + "\"}";
            GameEventSender.Instance().SendEvent(EventType.InappTransaction, jsonReceipt);
        }

        public string GetTransactionId(PurchaseEventArgs e)
        {
            // The receipt is parsed through its nested Payload JSON, and the purchase token serves
            // as the transaction id.
            var googlePlayReceipt = GooglePlaySubInfos.GetGooglePlaySubInfosFromJsonString(e.purchasedProduct.receipt);
            return googlePlayReceipt.PurchaseToken;
        }

        public void OnPromotionalPurchase(Product item)
        {
        }

        public void Restore(Action<bool> callback)
        {
            callback(false);
        }

        public void RestoreCompleted(bool isSuccess)
        {
        }

        public void SetExtensions(IExtensionProvider extensions)
        {
        }

        public void SetPendingIndirectPayments(List<Payment> pendingIndirectPayments)
        {
        }
    }
}
