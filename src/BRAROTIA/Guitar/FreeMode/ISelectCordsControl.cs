using System;

namespace BRAROTIA.Guitar.FreeMode
{
    public interface ISelectCordsControl
    {
        void RefreshDetectableChord();
        void StopDetectingTouches();
        event Action<IMidiChord> OnSelectedUITouched;
    }
}
