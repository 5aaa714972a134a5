/*
 * On each enable, gives the chord strings the default chord list built with the argument 6.
 */
using UnityEngine;

namespace BRAROTIA.Guitar.GuitarStyle
{
    public class ChordsScreen : MonoBehaviour
    {
        [SerializeField] private ChordsStrings _chordsStrings;

        private void OnEnable()
        {
            _chordsStrings.SetupChordProvider(SelectedChordsList.DefaultList(6));
        }
    }
}
