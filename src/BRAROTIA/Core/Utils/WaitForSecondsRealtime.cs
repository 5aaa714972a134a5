/*
 * A yield instruction that waits a set number of seconds of real time since startup, ignoring the
 * game's time scale.
 */
using UnityEngine;

namespace BRAROTIA.Core.Utils
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _wakeUpTime;
 
        public WaitForSecondsRealtime(float timeToWaitFor)
        {
            _wakeUpTime = Time.realtimeSinceStartup + timeToWaitFor;
        }
 
        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < _wakeUpTime; }
        }
    }
}
