/*
 * Takes batches of in-app purchase transactions from iOS native code as JSON and forwards them to
 * an IGameEventSender. Each message is parsed into AllTransactionParam, and each transaction is
 * serialized again on its own and sent as an InappTransaction event. Start checks that a sender
 * has been set, so Initialize has to run before the component's first Start.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Utils;

namespace BRAROTIA.GameEvent
{
    [Serializable]
    public class AllTransactionParam
    {
        /// <summary>
        /// JsonUtility matches JSON keys to field names exactly, so these snake_case names must
        /// stay identical to the keys in the native message.
        /// </summary>
        public SKPaymentTransactionParam[] allTransactionParam; 
    }

    [Serializable]
    public class SKPaymentTransactionParam
    {
        public string transaction_identifier;
        public string product_identifier;
        public double transaction_date;
        public string transaction_state;
        public OriginalSKPaymentTransactionParam original_transaction;

        public string ToJSONString()
        {
            return JsonUtility.ToJson(this);
        }
    }

    [Serializable]
    public class OriginalSKPaymentTransactionParam
    {
        public string transaction_identifier;
        public string product_identifier;
        public double transaction_date;
        public string transaction_state;
    }

    // Receive iOS events and pass them to the online game event sender.
    public class iOSNativeInappEventSender : MonoBehaviour
    {
        public IGameEventSender gameEventSender { get; private set; }
        
        [DllImport("__Internal")]
        private static extern void inapp_game_event_sender_start();
        
        void Start()
        {
            Precondition.CheckNotNull(gameEventSender);
        }

        public void Initialize(IGameEventSender gameEventSender)
        {
            this.gameEventSender = gameEventSender;
            // The sender is assigned before the object is activated, so the null check in Start
            // sees it when Unity runs Start after activation.
            gameObject.SetActive(true);
        }
        
        
        // called by iOS native code
        public void onPaymentQueueUpdateTransaction(string message) {
            var allTransactionParam = JsonUtility.FromJson<AllTransactionParam>(message);

            foreach (var transaction in allTransactionParam.allTransactionParam)
            {
                // Each event payload holds one transaction together with its nested
                // original_transaction, not the whole batch.
                gameEventSender.SendEvent(EventType.InappTransaction, transaction.ToJSONString());
            }
        }
    }
}
