/*
 * Singleton component. Instance creates a GameObject on first use, and that object's Awake
 * registers it as the instance. SendEvent writes each event to the Unity log, and the installation
 * id is read or created only the first time it is requested.
 */
using System;
using System.IO;
using UnityEngine;

namespace BRAROTIA.GameEvent
{
    /// <summary>
    /// The analytics client. It lives across scenes and logs each event; the installation id is
    /// made at the first start and kept in a file.
    /// </summary>
    public class GameEventSender : MonoBehaviour, IGameEventSender
    {
        private static GameEventSender _instance;

        private string _installationId;

        public static GameEventSender Instance()
        {
            if (_instance == null)
            {
                // AddComponent runs Awake at once, which sets _instance, so the return below sees
                // the new component.
                new GameObject("GameEventSender").AddComponent<GameEventSender>();
            }
            return _instance;
        }

        public string InstallationId
        {
            get
            {
                if (_installationId == null)
                {
                    var path = Application.persistentDataPath + "/installation-id";
                    _installationId = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
                    // A missing file, or one that is empty or holds only whitespace, gets a new
                    // GUID written over it.
                    if (_installationId.Length == 0)
                    {
                        _installationId = Guid.NewGuid().ToString();
                        File.WriteAllText(path, _installationId);
                    }
                }
                return _installationId;
            }
        }

        private void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void SendEvent(EventType type, string payload)
        {
            // TrimEnd removes the trailing space when the payload is empty, so the line reads
            // "[event] ApplicationStart".
            Debug.Log(("[event] " + type + " " + payload).TrimEnd());
        }
    }
}
