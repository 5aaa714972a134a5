/*
 * Builds a serializable record of a purchase-button click holding the click's origin, product,
 * currency and price, and turns it into JSON with Unity's JsonUtility. The public constructor
 * converts its Sources value through the StringValue extension, so the JSON carries a text label
 * instead of an enum number.
 */
using System;
using UnityEngine;

namespace BRAROTIA.GameEvent
{
    [Serializable]
    public class ClickBuyEvent
    {
        public enum Sources
        {
            IntroCarousel,
            Store,
            InHouseAdsStore
        }
        
        /// <summary>
        /// Kept as a string because JsonUtility writes public fields as they are, so this text is
        /// what appears in the JSON.
        /// </summary>
        public string source;
        public string productId;
        public string currencyCode;
        public float price;

        public ClickBuyEvent(Sources source, string productId, string currencyCode, float price)
            : this(source.StringValue(), productId, currencyCode, price) {}
        
        private ClickBuyEvent(string source, string productId, string currencyCode, float price)
        {
            this.source = source;
            this.productId = productId;
            this.currencyCode = currencyCode;
            this.price = price;
        }

        public string ToJsonString()
        {
            return JsonUtility.ToJson(this);
        }
    }

    public static class Extension
    {
        public static string StringValue(this ClickBuyEvent.Sources source)
        {
            switch (source)
            {
                case ClickBuyEvent.Sources.IntroCarousel:
                    return "INTRO_CAROUSEL_LAST_SLIDE";
                case ClickBuyEvent.Sources.Store:
                    return "STORE";
                case ClickBuyEvent.Sources.InHouseAdsStore:
                    return "STORE_SPLASH";
                default:
                    // Only an enum value outside the three named members reaches here, for example
                    // a cast integer, and then the public constructor throws before any field is
                    // set.
                    throw new ArgumentOutOfRangeException(nameof(source), source, null);
            }
        }
    }
}
