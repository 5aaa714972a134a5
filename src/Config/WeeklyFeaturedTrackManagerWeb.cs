using System;
using System.Collections;
using JetBrains.Annotations;
using BRAROTIA.Guitar;
using UnityEngine;
using UnityEngine.Networking;
using Utils;

namespace Config
{
    /// <summary>
    /// Fetches the weekly featured track over HTTP in a coroutine run on a supplied MonoBehaviour,
    /// adding the device platform name to the endpoint. When the request finishes it saves a
    /// ConfigStorageContainer and then calls the callback. On a network or HTTP error it stores
    /// defaults and passes null. On success it parses the JSON, stores muted as the subscription
    /// flag and preview as the fourth-slide flag, and passes the track.
    /// </summary>
    public class WeeklyFeaturedTrackManagerWeb : WeeklyFeaturedTrackManager
    {
        public const int DefaultTimeoutDuration = 3;

        private const string WeeklyFeaturedTrackEndPoint =
            "https://featured-tracks.example/weekly-featured-track-learning-guitar?platform=";

        private MonoBehaviour _coroutineExecutor;
        private ConfigStorageContainer.ConfigStorage _configStorage;
        private IDeviceInfoProvider _deviceManager;

        private int _timeout;

        public WeeklyFeaturedTrackManagerWeb(MonoBehaviour coroutineExecutor, ConfigStorageContainer.ConfigStorage configStorage,
            IDeviceInfoProvider deviceManager, int timeout = DefaultTimeoutDuration)
        {
            Precondition.CheckNotNull(coroutineExecutor);
            Precondition.CheckNotNull(configStorage);
            Precondition.CheckNotNull(configStorage);

            _coroutineExecutor = coroutineExecutor;
            _configStorage = configStorage;
            _deviceManager = deviceManager;
            _timeout = timeout;
        }

        public void RequestWeeklyFeaturedTrack(Action<WeeklyFeaturedTrack> callback)
        {
            // The callback runs later from the coroutine, never within this call. If the
            // executor's object is deactivated or destroyed, Unity stops the coroutine and the
            // callback never runs.
            _coroutineExecutor.StartCoroutine(
                CreateRequestWeeklyFeaturedTrackCoroutine(_deviceManager.GetDevicePlatformName(), callback)
            );
        }

        private IEnumerator CreateRequestWeeklyFeaturedTrackCoroutine(string platformName, Action<WeeklyFeaturedTrack> callback)
        {
            var request = UnityWebRequest.Get(WeeklyFeaturedTrackEndPoint + platformName);
            request.SetRequestHeader("x-env", "prod");
            // UnityWebRequest.timeout is in seconds, so the default waits 3 seconds.
            request.timeout = _timeout;
            using (request)
            {
                yield return request.SendWebRequest();

                if (request.isNetworkError || request.isHttpError)
                {
                    // A failed request overwrites any stored config with both flags false.
                    _configStorage.SaveConfig(new ConfigStorageContainer());
                    callback(null);
                }
                else
                {
                    var jsonResult = request.downloadHandler.text;
                    var weeklyFeaturedTrack = JsonUtility.FromJson<WeeklyFeaturedTrack>(jsonResult);
                    // By constructor order, muted becomes the subscription flag and preview the
                    // fourth-slide flag.
                    _configStorage.SaveConfig(new ConfigStorageContainer(weeklyFeaturedTrack.muted, weeklyFeaturedTrack.preview));
                    callback(weeklyFeaturedTrack);
                }
            }
        }
        
    }
}
