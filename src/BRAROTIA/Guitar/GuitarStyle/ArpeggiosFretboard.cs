/*
 * Lays out six note cells, one per string, and turns a cell trigger into FretboardTriggered with
 * that string and the fret last given to SetFretIndex. Cells are created on the first OnEnable, so
 * SetFretIndex, SetZOrder and SetFretboardSprite only work after the component has been enabled.
 * SetFretIndex also labels each cell with its note name, which GetChars spells and GetNameChars
 * turns into character sprites. Up to two fret indicator renderers are created or destroyed to
 * match the sprites passed to SetFretboardIndicators.
 */
using System;
using System.Collections.Generic;
using GuitarApplication;
using UnityEngine;

namespace BRAROTIA.Guitar.GuitarStyle
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class ArpeggiosFretboard : MonoBehaviour
    {
        public event Action<int, int> FretboardTriggered;

        [SerializeField]
        private ArpeggiosNoteCell _arpeggiosNoteCellPrefab;

        [SerializeField]
        private float _cellWidth;

        [SerializeField]
        private float _cellHeight;

        [SerializeField]
        private float _cellXPos;

        [SerializeField]
        private Vector2 _cellFeedbackPos;

        [SerializeField]
        private bool _cellFeedbackMasked;

        [SerializeField]
        private Vector2 _soloFretIndicatorPos;

        [SerializeField]
        private Vector2 _duoFretIndicator1Pos;

        [SerializeField]
        private Vector2 _duoFretIndicator2Pos;

        private const int NumberOfStrings = 6;

        private SpriteRenderer _fretIndicator1;
        private SpriteRenderer _fretIndicator2;
        private ArpeggiosNoteCell[] _arpeggiosNoteCells;
        private SpriteRenderer _renderer;
        /// <summary>
        /// Fret shown on the cells and reported with each trigger; it is 0 until SetFretIndex is
        /// called.
        /// </summary>
        private int _fretIndex;
        private bool _initialised;
        private const string FretIndicatorSortingLayer = "Backgroud";
        private const int FretIndicatorSortingOrder = 3;

        private void OnEnable()
        {
            // The guard stops a disable and re-enable from building a second set of cells and
            // event subscriptions.
            if (_initialised)
                return;
            Initialise();
            _initialised = true;
        }

        private void Initialise()
        {
            _renderer = GetComponent<SpriteRenderer>();
            _arpeggiosNoteCells = new ArpeggiosNoteCell[NumberOfStrings];
            var parentTransform = transform;
            var totalHeight = _cellHeight * NumberOfStrings;
            // Centres the stack on the parent. With a cell height of 1 the total is 6 and the
            // first centre is 2.5, so the cells sit at 2.5, 1.5, and so on down to -2.5, with
            // string 0 on top.
            var initialYPos = (totalHeight - _cellHeight) / 2f;
            for (var i = 0; i < NumberOfStrings; i++)
            {
                var newCell = Instantiate(_arpeggiosNoteCellPrefab, parentTransform);
                var yPos = initialYPos - i * _cellHeight;
                newCell.SetSize(_cellWidth, _cellHeight);
                newCell.SetLocalPos(_cellXPos, yPos);
                // The cell reports this index back through NoteCellTriggered, which is how a
                // trigger maps to a string.
                newCell.SetStringIndex(i);
                newCell.SetTriggeredFeedbackContainerPos(_cellFeedbackPos.x, _cellFeedbackPos.y);
                newCell.SetMasked(_cellFeedbackMasked);
                newCell.NoteCellTriggered += ArpeggiosNoteCellOnNoteCellTriggered;
                _arpeggiosNoteCells[i] = newCell;
            }
        }

        public void SetFretboardSprite(Sprite sprite)
        {
            _renderer.sprite = sprite;
        }

        public void SetFretboardIndicators(Sprite indicator1, Sprite indicator2)
        {
            // Each indicator renderer exists only while its sprite is non-null: a null sprite
            // destroys an existing renderer, and a non-null one creates the renderer if it is
            // missing.
            if (indicator1 == null && _fretIndicator1 != null)
            {
                Destroy(_fretIndicator1.gameObject);
                _fretIndicator1 = null;
            }

            if (indicator1 != null && _fretIndicator1 == null)
            {
                _fretIndicator1 = InstantiateFretIndicator();
            }

            if (indicator2 == null && _fretIndicator2 != null)
            {
                Destroy(_fretIndicator2.gameObject);
                _fretIndicator2 = null;
            }

            if (indicator2 != null && _fretIndicator2 == null)
            {
                _fretIndicator2 = InstantiateFretIndicator();
            }

            if (_fretIndicator1 == null && _fretIndicator2 == null)
                return;

            // A lone indicator, first or second, takes the solo position.
            if (_fretIndicator2 == null)
            {
                _fretIndicator1.sprite = indicator1;
                _fretIndicator1.gameObject.transform.localPosition = _soloFretIndicatorPos;
            }
            else if (_fretIndicator1 == null)
            {
                _fretIndicator2.sprite = indicator2;
                _fretIndicator2.gameObject.transform.localPosition = _soloFretIndicatorPos;
            }
            else
            {
                _fretIndicator1.sprite = indicator1;
                _fretIndicator2.sprite = indicator2;
                _fretIndicator1.gameObject.transform.localPosition = _duoFretIndicator1Pos;
                _fretIndicator2.gameObject.transform.localPosition = _duoFretIndicator2Pos;
            }
        }

        private SpriteRenderer InstantiateFretIndicator()
        {
            // The new object is parented to the fretboard, so the configured indicator positions
            // are local to it; SetFretboardIndicators assigns its sprite afterwards.
            var fretIndicatorGameObject = new GameObject();
            fretIndicatorGameObject.transform.parent = gameObject.transform;
            var newRenderer = fretIndicatorGameObject.AddComponent<SpriteRenderer>();
            newRenderer.sortingLayerName = FretIndicatorSortingLayer;
            newRenderer.sortingOrder = FretIndicatorSortingOrder;
            // Like masked cells, the indicator draws only inside a sprite mask.
            newRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            return newRenderer;
        }

        public void SetFretIndex(int index)
        {
            // The fret is stored so later triggers report it; every label is rebuilt because each
            // string has its own base value.
            _fretIndex = index;
            for (int i = 0; i < NumberOfStrings; i++)
            {
                var midiNote = GetNoteNumber(i, _fretIndex);
                var nameChars = GetNameChars(midiNote);
                _arpeggiosNoteCells[i].SetNoteName(nameChars[0], nameChars[1], nameChars[2]);
            }
        }

        public void SetZOrder(int order)
        {
            for (int i = 0; i < NumberOfStrings; i++)
            {
                // Order is applied as the local z position of each cell, as
                // ArpeggiosNoteCell.SetOrder shows.
                _arpeggiosNoteCells[i].SetOrder(order);
            }
        }

        private void ArpeggiosNoteCellOnNoteCellTriggered(int stringIndex)
        {
            FretboardTriggered?.Invoke(stringIndex, _fretIndex);
        }

        private static int GetNoteNumber(int stringIndex, int fretIndex)
        {
            // Same mapping as ArpeggiosEngine.GetNoteNumber, so the label matches the note that
            // Play sounds for the same string and fret.
            var emptyChordMidiNumber = ChordsDrawer.midiEmptyRef[stringIndex];
            return emptyChordMidiNumber + fretIndex;
        }

        private Sprite[] GetNameChars(int midiNote)
        {
            var nameChars = GetChars(midiNote);
            Dictionary<char, Sprite> sprites = ApplicationGraph.GetCharSprites();
            // A character with no sprite, including the '\0' that fills unused slots, leaves its
            // sprite null. A null third sprite is what makes the cell lay out a two-character
            // name.
            sprites.TryGetValue(nameChars[0], out var sprite1);
            sprites.TryGetValue(nameChars[1], out var sprite2);
            sprites.TryGetValue(nameChars[2], out var sprite3);
            return new[] {sprite1, sprite2, sprite3};
        }

        private char[] GetChars(int midiNote)
        {
            // Note 36 comes out as c2. For note 64, val is 28, which gives semitone 4 and octave 2
            // + 28 / 12 = 4, spelled e4. Note 61 gives val 25, semitone 1 and octave 4, spelled
            // c#4.
            var val = midiNote - 36;
            // The C# remainder keeps the sign, so a note below 36 gives a negative semitone and
            // lands in the default case, unless it is a whole number of octaves below.
            var semitone = val % 12;
            var octave = 2 + val / 12;
            var str = new[] {'\0', '\0', '\0'};
            int depth;
            switch (semitone)
            {
                case 0:
                    str[0] = 'c';
                    depth = 1;
                    break;
                case 1:
                    str[0] = 'c';
                    str[1] = '#';
                    depth = 2;
                    break;
                case 2:
                    str[0] = 'd';
                    depth = 1;
                    break;
                case 3:
                    str[0] = 'd';
                    str[1] = '#';
                    depth = 2;
                    break;
                case 4:
                    str[0] = 'e';
                    depth = 1;
                    break;
                case 5:
                    str[0] = 'f';
                    depth = 1;
                    break;
                case 6:
                    str[0] = 'f';
                    str[1] = '#';
                    depth = 2;
                    break;
                case 7:
                    str[0] = 'g';
                    depth = 1;
                    break;
                case 8:
                    str[0] = 'g';
                    str[1] = '#';
                    depth = 2;
                    break;
                case 9:
                    str[0] = 'a';
                    depth = 1;
                    break;
                case 10:
                    str[0] = 'a';
                    str[1] = '#';
                    depth = 2;
                    break;
                case 11:
                    str[0] = 'b';
                    depth = 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("unsupported semitone: " + midiNote);
            }

            // Depth is the slot after the letter, or after the sharp. 48 is '0', so octave 4
            // writes '4', and any slot past it stays '\0'.
            str[depth] = (char) (48 + octave);
            return str;
        }
    }
}
