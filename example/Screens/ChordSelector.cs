// The host's part: builds the chord selector screen as its scene and prefabs would (objects, components,
// Inspector references and button events); no app logic lives here.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static GuitarHost.Build;

namespace GuitarHost
{
    public static class ChordSelectorScreens
    {
        // Positions are screen pixels (the canvas has no camera). Rows of the index strip: the first row of each letter in the browsable chord list.
        static readonly (int row, string name)[] IndexEntries =
            { (0, "F"), (3, "G"), (5, "A"), (6, "C"), (11, "D"), (12, "E"), (14, "B") };

        /// <summary>
        /// The root starts inactive and is shown only when a button activates it. The colors set
        /// here are: cells in translucent dark grey with white text, the selected cell nearly
        /// opaque white with black text, and added chords in orange text.
        /// </summary>
        public static ChordsSelector Build(Transform parent)
        {
            var root = Inactive("ChordsSelector", parent);

            // The index comes first in the scene's object order: its Start makes its buttons before the
            // selector's Start opens the table, which highlights the button of the top row.
            var index = BuildIndex(root.transform);
            var selector = root.AddComponent<ChordsSelector>();
            selector.cellBackgroundBlurMaterial = new Material();
            selector.chordsSelectorTableBackground = Child("TableBackground", root.transform).AddComponent<Image>();
            selector.chordsFastAccessorBackground = Child("IndexBackground", root.transform).AddComponent<Image>();
            selector.chordsDrawerBackground = Child("DrawerBackground", root.transform).AddComponent<Image>();
            selector.cellBackgroundColor = new Color(0.1f, 0.1f, 0.1f, 0.6f);
            selector.cellSelectedBackgroundColor = new Color(1f, 1f, 1f, 0.9f);
            selector.cellSelectedTextColor = new Color(0f, 0f, 0f);
            selector.cellTextColor = new Color(1f, 1f, 1f);
            selector.cellAddedTextColor = new Color(1f, 0.6f, 0f);

            selector.tableView = BuildTable(root.transform);
            selector.chordsfastAccessor = index;
            selector.chordsDrawer = BuildDrawer(root.transform);
            // The back button is added last and calls the selector's own handler.
            Button(root.transform, "BackButton", selector.OnBackButtonClick);
            return selector;
        }

        static TableView BuildTable(Transform parent)
        {
            var go = Child("Table", parent);
            // The table is centred at (600, 540) and spans 600 by 700 pixels; with 100-pixel
            // cells, seven rows fill its height.
            Rect(go, 600f, 540f, 600f, 700f);
            var table = go.AddComponent<TableView>();
            table.content = (RectTransform)Child("Content", go.transform).transform;
            table.cellHeight = 100f;

            // One prefab serves every row. Its add and remove buttons sit on children, while a
            // Button on the cell object itself selects the row.
            var cellObject = StandIn.Prefab("Cell");
            Rect(cellObject, 0f, 0f, 600f, 100f);
            var cell = cellObject.AddComponent<ChordsSelectorTableViewCell>();
            cell.backgroundImage = cellObject.AddComponent<Image>();
            cell.chordNameText = Child("Name", cellObject.transform).AddComponent<Text>();
            cell.addButton = Button(cellObject.transform, "AddButton", cell.onAddButtonClick);
            cell.removeButton = Button(cellObject.transform, "RemoveButton", cell.onRemoveButtonClick);
            cellObject.AddComponent<Button>().onClick.AddListener(cell.onSelectButtonClick);
            table.cellPrefab = cell;
            return table;
        }

        static ChordsFastAccessor BuildIndex(Transform parent)
        {
            var go = Child("Index", parent);
            // The index strip is 80 pixels wide at x 1000, between the table and the drawer. Each
            // entry's ChordId holds the row from IndexEntries, so "G" points at row 3.
            Rect(go, 1000f, 540f, 80f, 700f);
            var accessor = go.AddComponent<ChordsFastAccessor>();
            accessor.rectTransform = (RectTransform)go.transform;
            accessor.allFastAccessor = new List<FastAccessorDescriptor>();
            foreach (var (row, name) in IndexEntries)
                accessor.allFastAccessor.Add(new FastAccessorDescriptor { ChordId = row, fastAccessorName = name });

            // Index buttons are transparent with white text, and when highlighted they flip to a
            // white background with black text.
            var buttonObject = StandIn.Prefab("IndexButton");
            var button = buttonObject.AddComponent<ChordsFastAccessorButton>();
            button.backgroundImage = buttonObject.AddComponent<Image>();
            button.fastAccessorNameText = Child("Name", buttonObject.transform).AddComponent<Text>();
            button.backgroundColor = new Color(0f, 0f, 0f, 0f);
            button.textColor = new Color(1f, 1f, 1f);
            button.backgroundColorWhenHighlighted = new Color(1f, 1f, 1f);
            button.textColorWhenHighlighted = new Color(0f, 0f, 0f);
            accessor.fastAccessorButtonPrefab = buttonObject;
            return accessor;
        }

        static ChordsDrawer BuildDrawer(Transform parent)
        {
            var go = Child("Drawer", parent);
            // The drawer is centred at x 1450, to the right of the index strip, and is 600 by 700
            // pixels.
            Rect(go, 1450f, 540f, 600f, 700f);
            var drawer = go.AddComponent<ChordsDrawer>();
            drawer.backgroundImage = go.AddComponent<Image>();
            drawer.topGuitarSprite = new Sprite("chords_diagram_top");
            drawer.guitarSprite = new Sprite("chords_diagram");
            drawer.chordTitleText = Child("Name", go.transform).AddComponent<Text>();
            drawer.fretNumberTexts = new List<Text>();
            // Five fret labels are anchored down the left side, at heights 0.8, 0.63, 0.46, 0.29
            // and 0.12.
            for (int i = 0; i < 5; i++)
            {
                var fret = Child("Fret" + i, go.transform);
                ((RectTransform)fret.transform).anchorMin = new Vector2(0f, 0.8f - 0.17f * i);
                drawer.fretNumberTexts.Add(fret.AddComponent<Text>());
            }
            drawer.fingersIndicators = new List<StringFingerIndicator>();
            // Six string markers sit at the top, at x 0.1, 0.26, 0.42, 0.58, 0.74 and 0.9. Setting
            // anchorMax equal to anchorMin pins each one to a single point.
            for (int i = 0; i < 6; i++)
            {
                var mark = Child("String" + i, go.transform);
                var indicator = mark.AddComponent<StringFingerIndicator>();
                indicator.rectTransform = (RectTransform)mark.transform;
                indicator.rectTransform.anchorMin = new Vector2(0.1f + 0.16f * i, 0.95f);
                indicator.rectTransform.anchorMax = indicator.rectTransform.anchorMin;
                indicator.numberText = Child("Number", mark.transform).AddComponent<Text>();
                indicator.crossImage = Child("Cross", mark.transform).AddComponent<Image>();
                drawer.fingersIndicators.Add(indicator);
            }
            return drawer;
        }


        /// <summary>
        /// localPosition is the centre, and the rect extends half the size each way: 600 by 700
        /// gives Rect(-300, -350, 600, 700).
        /// </summary>
        static void Rect(GameObject go, float x, float y, float width, float height)
        {
            var rectTransform = (RectTransform)go.transform;
            rectTransform.localPosition = new Vector3(x, y, 0f);
            rectTransform.rect = new Rect(-width / 2f, -height / 2f, width, height);
        }
    }
}
