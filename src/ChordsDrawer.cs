using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChordsDrawer : MonoBehaviour, IChordsDrawer
{

    /// <summary>
    /// Open-string MIDI note of each string, lowest first; a fretted note's fret number is its MIDI
    /// value minus the entry for its string. Example: 45 on string 0 is fret 5.
    /// </summary>
    public static int[] midiEmptyRef = { 40, 45, 50, 55, 59, 64 };

    private static int[] possibleStartFrets = { 1, 3, 5, 7, 9 };

    private static int[] pointFret = { 3, 5, 7, 9 };

    // Membres

    // - public

    public Text chordTitleText;
    public List<Text> fretNumberTexts;

    public Image backgroundImage;
    public Sprite topGuitarSprite;
    public Sprite guitarSprite;

    public List<StringFingerIndicator> fingersIndicators;

 
    private float yCrossPos;

	// Use this for initialization
	void Awake () {
        // Every indicator starts on the cross row, so this anchor is kept as the muted-string
        // position before any chord is drawn.
        yCrossPos = fingersIndicators[0].rectTransform.anchorMin.y;
    }
	

    public void DrawChord(IChordContainer chord)
    {
        // recupere les infos à la source
        chordTitleText.text = chord.GetChord().GetName();
        int[] midiNumbers = chord.GetMidiChord().GetMidiNumbers();
        int[] fingers = chord.GetChord().GetFingers();

        // compute max & min fret nulber
        int minFret = 24;
        int maxFret = 0;
        // Only sounding, fingered strings count toward the span; muted (0) and open (finger 0)
        // strings are skipped.
        for (int i = 0; i < midiNumbers.Length; i++)
        {
            var midi = midiNumbers[i];
            // fingers is indexed by the same string position as midiNumbers, so it must be at
            // least as long.
            if (midi > 0 && fingers[i] > 0)
            {
                var fret = midi - midiEmptyRef[i];
                minFret = Mathf.Min(fret, minFret);
                maxFret = Mathf.Max(fret, maxFret);
            }
        }

        // position... vertical
        // si on ne peut pas afficher le puis haut, on passe sur le deuxieme
        // With no fingered string (minFret still at its start value) the diagram shows the top of the neck.
        if (maxFret - minFret < 4 && minFret < 3 || minFret > maxFret)
        {
            minFret = 1;
        }
        
        // afiche les bons nombre sur l'escalier
        for (int i = 0; i < fretNumberTexts.Count; i++)
        {
            fretNumberTexts[i].text = "" + (minFret + i);
        }

        // set the background
        if (minFret == 1)
        {
            backgroundImage.sprite = topGuitarSprite;
        }
        else
        {
            backgroundImage.sprite = guitarSprite;
        }

        // Draw fingers 
        for (int z = 0; z < fingers.Length; z++)
        {
            // on les rend visible par securité
            var indic = fingersIndicators[z];

            indic.gameObject.SetActive(true);

            // recupère le doigt
            var finger = fingers[z];

            // Zero MIDI with no finger means the string is muted, so a cross is drawn on the cross
            // row.
            if (finger == 0 && midiNumbers[z] == 0)
            {
                indic.numberText.gameObject.SetActive(false);
                indic.crossImage.gameObject.SetActive(true);

                // cols muted ou vide, on utilise la position de la croix
                indic.rectTransform.anchorMin = new Vector2(indic.rectTransform.anchorMin.x, yCrossPos);
                indic.rectTransform.anchorMax = indic.rectTransform.anchorMin;
            }
            else if ( finger == 0)
            {
                indic.gameObject.SetActive(false);
            }
            else
            {
                indic.numberText.text = "" + finger; 
            

                var midi = midiNumbers[z];

                // Row offset from the first displayed fret. Example: fret 5 with minFret 3 lands
                // on row 2, which must be less than fretNumberTexts.Count.
                var fret = midi - midiEmptyRef[z] - minFret;

                //indic
                indic.numberText.gameObject.SetActive(true);

                indic.numberText.text = "" + finger;
                indic.crossImage.gameObject.SetActive(false);


                var yPos = fretNumberTexts[fret].GetComponent<RectTransform>().anchorMin.y;

                indic.rectTransform.anchorMin = new Vector2(indic.rectTransform.anchorMin.x, yPos);
                indic.rectTransform.anchorMax = indic.rectTransform.anchorMin;
                
            }
        }
    }
}
