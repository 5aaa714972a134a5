/*
 * Wraps a receipt string so JsonUtility can write it as JSON.
 */
using System;
using UnityEngine;

namespace Store
{
    [Serializable]
    public class ReceiptEvent
    {
        public string receipt;

        public ReceiptEvent()
        {
        }

        public string ToJSONString() =>
            JsonUtility.ToJson(this);
    }
}
