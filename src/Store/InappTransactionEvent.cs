/*
 * A serializable event with a transaction id and a product id, written to JSON by Unity's
 * JsonUtility from its public fields.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Store
{
    [Serializable]
    public class InappTransactionEvent
    {
        [OptionalField] public string transaction_identifier;
        public string product_identifier;

        public InappTransactionEvent()
        {
        }

        public string ToJSONString() =>
            JsonUtility.ToJson(this);
    }
}
