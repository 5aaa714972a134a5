/*
 * Declares a control that raises an event carrying the chord whose selected UI element was
 * touched.
 */
using System;

namespace BRAROTIA.Guitar.FreeMode
{
    public interface ISelectCordsControl
    {
        event Action<IMidiChord> OnSelectedUITouched;
    }
}
