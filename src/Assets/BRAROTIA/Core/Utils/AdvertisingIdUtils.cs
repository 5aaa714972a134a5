using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.BRAROTIA.Core.Utils
{
    public static class AdvertisingIdUtils
    {
        private static string _advertisingId = null;

        /// <summary>
        /// Result is cached after the first reply, even when it is empty or an error was reported;
        /// concurrent first calls each start a request.
        /// </summary>
        public static void GetAsyncAdvertisingId(Action<string> callback)
        {
            if (_advertisingId == null)
            {
                // The tracking flag and error are ignored. Where the platform takes no request, the
                // callback gets an empty id at once.
                if (!Application.RequestAdvertisingIdentifierAsync(
                    delegate(string advertisingId, bool trackingEnabled, string error)
                    {
                        _advertisingId = advertisingId;
                        callback(_advertisingId);
                    }
                ))
                {
                    callback(string.Empty);
                }
            }
            else
            {
                callback(_advertisingId);
            }
        }

    }
}
