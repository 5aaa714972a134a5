/*
 * Shows a vertical column of shortcut buttons, built from a prefab in Start with one button per
 * FastAccessorDescriptor. It maps the first touch that falls inside its rectangle to a button.
 * Update normalizes the touch so y runs from 0 at the top to 1 at the bottom.
 * sendEventForNormalTouchPos then highlights the button under the finger and raises
 * onFastAccessorSelect with that button's ChordId on every frame the touch stays inside.
 * updateHighlightedButton works the other way, highlighting from the table's top row.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChordsFastAccessor : MonoBehaviour, IChordsFastAccessor
{
    public RectTransform rectTransform;
    public Camera canvasCamera;
    public List<FastAccessorDescriptor> allFastAccessor;
    public GameObject fastAccessorButtonPrefab;

    private List<ChordsFastAccessorButton> allFastAccessorButton = new List<ChordsFastAccessorButton>();

    public event OnFastAccessorSelectChord onFastAccessorSelect;

    // Use this for initialization
    void Start ()
    {
        foreach (var desc in allFastAccessor)
        {
            var obj = Instantiate(fastAccessorButtonPrefab, transform);
            var button = obj.GetComponent<ChordsFastAccessorButton>();
            button.updateWithDescriptor(desc);
            allFastAccessorButton.Add(button);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (Input.touchCount <= 0)
        {
            return;
        }

        var touchPos = Input.GetTouch(0).position;

        if (!RectTransformUtility.RectangleContainsScreenPoint(rectTransform, touchPos, canvasCamera))
        {
            return;
        }

        Vector2 localTouchPos;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, touchPos, canvasCamera, out localTouchPos);

        var rect = rectTransform.rect;

        var width = rect.size.x;
        var height = rect.size.y;

        // The y axis is flipped so it grows downward. For a height of 200, a local y of 100 at the
        // top edge gives InverseLerp 1 and a result of 0, and a local y of -100 gives 1.
        var normalTouchPos = new Vector2(Mathf.InverseLerp(-width / 2f, width / 2f, localTouchPos.x),
            1.0f - Mathf.InverseLerp(-height / 2f, height / 2f, localTouchPos.y)
        );

        sendEventForNormalTouchPos(normalTouchPos);
        
	}

    void sendEventForNormalTouchPos(Vector2 normalTouchPos)
    {
        // For example, 4 buttons give a slot of 0.25, and y = 0.6 gives index 2, the third button
        // from the top. An exact y of 1.0 gives index 4, which matches no button, so every button
        // is unhighlighted and no event is raised.
        var buttonHeight = 1.0f / allFastAccessorButton.Count;
        var index = Mathf.FloorToInt(normalTouchPos.y / buttonHeight);

        // Starts at -1 so the first increment makes it 0 for the first button.
        var currentIndex = -1f;
        // send the selected
        foreach(var button in allFastAccessorButton)
        {
            currentIndex++;

            if (currentIndex == index)
            {
                button.highlighted();

                if (onFastAccessorSelect != null)
                {
                    onFastAccessorSelect.Invoke(button.descriptor.ChordId);
                }
            }
            else
            {
                button.unhighlighted();
            }
        }
    }

    public void updateHighlightedButton(int topDisplayChordId)
    {

        var hasHighlighted = false;
        // Scans backward so the first match is the last button whose ChordId is at most the top
        // row. With ids 0, 10 and 20 and a top row of 15, only the id 10 button is highlighted. If
        // the top row is below every id, none is highlighted.
        for (int i = allFastAccessorButton.Count - 1; i >= 0; i--)
        {
            var button = allFastAccessorButton[i];

            if (topDisplayChordId >= button.descriptor.ChordId && !hasHighlighted)
            {
                button.highlighted();
                hasHighlighted = true;
            }
            else
            {
                button.unhighlighted();
            }
        }
    }
}
