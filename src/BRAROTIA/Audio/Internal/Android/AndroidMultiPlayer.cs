/*
 * Builds one AndroidPlayer for each index over the shared native multi-player unit when
 * constructed; GetPlayer returns a player by index and throws IndexOutOfRangeException outside 0
 * to count-1.
 */
using System;
using BRAROTIA.Audio.Internal.Android.Mgae;

namespace BRAROTIA.Audio.Internal.Android
{
    public class AndroidMultiPlayer : MultiPlayerUnit
    {
        private readonly Player[] _players;

        public AndroidMultiPlayer(
            BRAROTIA.Audio.Internal.Android.Mgae.MultiPlayerUnit multiPlayerUnit,
            int nbPlayers
        )
        {
            // With nbPlayers 0 the array is empty and every GetPlayer call throws.
            _players = new Player[nbPlayers];
            for (var index = 0; index < nbPlayers; index++)
            {
                var player = new AndroidPlayer(index, multiPlayerUnit);
                _players[index] = player;
            }
        }

        #region Methods

        public Player GetPlayer(int index)
        {
            if (index < 0 || index >= _players.Length)
            {
                throw new IndexOutOfRangeException(
                    "Player index range: [0; " + _players.Length + "] Found: " + index
                );
            }

            return _players[index];
        }

        #endregion
    }
}
