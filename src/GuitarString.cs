/*
 * Plucking restarts a coroutine that shakes the string image vertically around the position
 * captured in Awake and then puts it back. The mute mark and the string and shadow sprites are
 * switched directly.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One string: its image and shadow, a damped vibration when plucked, and a mute mark.
/// </summary>
public class GuitarString : MonoBehaviour
{
    [SerializeField] private Image _string = null;
    [SerializeField] private Image _shadow = null;
    [SerializeField] private GameObject _muteIndicator = null;
    [SerializeField] private float _oscillationDuration = 0.5f;
    [SerializeField] private float _oscillationAmplitude = 3f;
    [SerializeField] private float _oscillationFrequency = 40f;

    private Coroutine _oscillation;
    /// <summary>
    /// Captured once in Awake; every oscillation moves around this point and returns the string to
    /// it.
    /// </summary>
    private Vector3 _restPosition;

    private void Awake()
    {
        _restPosition = _string.transform.localPosition;
    }

    public void StartOscillation()
    {
        // A running shake is stopped first, so two coroutines never write the position at once and
        // the new shake starts at full amplitude.
        if (_oscillation != null)
        {
            StopCoroutine(_oscillation);
        }
        _oscillation = StartCoroutine(Oscillate());
    }

    private IEnumerator Oscillate()
    {
        for (float time = 0f; time < _oscillationDuration; time += Time.deltaTime)
        {
            // Falls linearly from 1 to 0 over the duration. With the default 0.5 s and amplitude
            // 3, at 0.25 s the factor is 0.5 and the peak offset is 1.5 units.
            float damping = 1f - time / _oscillationDuration;
            float offset = (float)(_oscillationAmplitude * damping * Math.Sin(2 * Math.PI * _oscillationFrequency * time));
            _string.transform.localPosition = new Vector3(_restPosition.x, _restPosition.y + offset, _restPosition.z);
            yield return null;
        }
        // The loop can end at any phase of the sine, so the rest position is restored explicitly.
        _string.transform.localPosition = _restPosition;
        _oscillation = null;
    }

    public void ShowMuteIndicator()
    {
        _muteIndicator.SetActive(true);
    }

    public void HideMuteIndicator()
    {
        _muteIndicator.SetActive(false);
    }

    public void ChangeStringAsset(Sprite sprite)
    {
        _string.sprite = sprite;
    }

    public void ChangeStringShadowAsset(Sprite sprite)
    {
        _shadow.sprite = sprite;
    }
}
