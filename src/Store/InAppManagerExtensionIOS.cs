/*
 * iOS implementation of the in-app manager extension, built on Unity IAP's Apple extensions.
 * SetExtensions must supply those extensions before Restore or OnPromotionalPurchase run. Restore
 * asks Apple to restore transactions. When pending indirect payments remain, it parks the callback
 * until RestoreCompleted is called, and any Restore made while a callback is parked fails at once.
 * Validator builds a production receipt validator, and transaction events send the App Store
 * receipt.
 */
using System;
using System.Collections.Generic;
using BRAROTIA.GameEvent;
using UnityEngine.Purchasing;

namespace Store
{
    public class InAppManagerExtensionIOS : InAppManagerExtension
    {
        private Payment _pendingInitialisationPayment;
        /// <summary>
        /// Set through SetPendingIndirectPayments. Restore reads its count when Apple's restore
        /// succeeds, so the list must be set by then.
        /// </summary>
        private List<Payment> _pendingIndirectPayments;
        private Action<bool> _onRestoreCompletedCallback;
        private IExtensionProvider _extensions;
        
        public void Restore(Action<bool> callback)
        {
            if (_onRestoreCompletedCallback != null)
            {
                callback(false);
                return;
            }

            _extensions.GetExtension<IAppleExtensions>().RestoreTransactions(success =>
            {
                if (!success)
                {
                    callback(false);
                    return;
                }
            
                // With no pending payments left, nothing else has to finish, so the restore
                // reports success right away.
                if (_pendingIndirectPayments.Count == 0) 
                {
                    // Restore is complete
                    callback(true);
                    return;
                }
            
                // Until RestoreCompleted is called, the Restore process is not finished.
                _onRestoreCompletedCallback = callback;
            });
        }

        public void RestoreCompleted(bool isSuccess)
        {
            if (_onRestoreCompletedCallback != null)
            {
                // The parked callback gets true whatever isSuccess holds. The field is then
                // cleared so a later Restore can proceed. With no callback parked, this does
                // nothing.
                _onRestoreCompletedCallback(true);
                _onRestoreCompletedCallback = null;
            }
        }
        
        public IReceiptValidator Validator(UnityEngine.MonoBehaviour monoBehaviour, string endAppId, string endAppKey)
        {
            var eventInstallationId = GameEventSender.Instance().InstallationId;
            // endInstallationId is passed as an empty string, and the service comes from
            // GetVerifyReceiptURLType, which returns production.
            return new BRAROTIAReceiptValidator(
                monoBehaviour: monoBehaviour,
                endAppId: endAppId, 
                endAppKey: endAppKey,
                eventInstallationId: eventInstallationId,
                deviceInfoProvider: Utils.Device.Default(),
                endInstallationId: string.Empty,
                service: GetVerifyReceiptURLType()
            );
        }
        
        private BRAROTIAReceiptValidator.VerifyReceiptURLType GetVerifyReceiptURLType()
        {
            return BRAROTIAReceiptValidator.VerifyReceiptURLType.production;
        }

        public void OnPromotionalPurchase(Product item)
        {
            _extensions.GetExtension<IAppleExtensions>().ContinuePromotionalPurchases();
        }
        
        public void SendTransactionEvents(string productId, string transactionId)
        {
            // The event body is the App Store receipt, wrapped in a ReceiptEvent and serialized to
            // JSON.
            var receiptObject = new ReceiptEvent()
            {
                receipt = InAppReceiptVerificator.AppStoreReceipt
            };

            GameEventSender.Instance().SendEvent(EventType.InappReceipt, receiptObject.ToJSONString());
        }

        public string GetTransactionId(PurchaseEventArgs e)
        {
            // Uses Unity IAP's transaction id directly, whereas the Android extension uses the
            // purchase token.
            return e.purchasedProduct.transactionID;
        }

        public void SetPendingIndirectPayments(List<Payment> pendingIndirectPayments)
        {
            _pendingIndirectPayments = pendingIndirectPayments;
        }

        public void SetExtensions(IExtensionProvider extensions)
        {
            _extensions = extensions;
        }
    }
}
