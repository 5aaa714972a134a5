/*
 * Creates a fixed set of Unity-backed players at construction, each named by its position, and
 * hands them out by index.
 */
using System;
using UnityEngine;

namespace BRAROTIA.Audio.Internal.UnityEngine {

    public class UnityEngineMultiPlayer : MultiPlayerUnit {

        // Unity's Audio Source cannot be accessed outside the main thread. 
        private readonly Player[] _players;

        public UnityEngineMultiPlayer(MonoBehaviour monoBehaviour, int nbPlayers) {
            _players = new Player[nbPlayers];
            for (int i = 0; i < nbPlayers; i++) {
                // Names run unity-engine-player-0, -1 and so on; UnityEnginePlayer puts the name
                // into each loaded clip's name.
                var playerName = "unity-engine-player-" + i;
                var player = new UnityEnginePlayer(monoBehaviour, playerName);
                _players[i] = player;
            }
        }

        /// <summary>
        /// Accepts 0 to Length - 1; with 3 players, index 3 or -1 throws ApplicationException.
        /// </summary>
        public Player GetPlayer(int index) {
            if (index < 0 || index >= _players.Length) {
                throw new ApplicationException("Index must be in range [0;" + _players.Length + "] Found: " + index);
            }
            return _players[index];
        }
    }
}
