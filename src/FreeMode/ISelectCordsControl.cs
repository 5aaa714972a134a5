/*
 * Contract for chord-selection controls that refresh their detectable chord and report touched
 * chords.
 */
using System;
using UnityEngine;


namespace FreeMode
{
	public interface ISelectCordsControl
	{
		void RefreshDetectableChord();
		void StopDetectingTouches();
		event Action<IMidiChord> OnSelectedUITouched;
	}
}
