// The host's part: builds the guitar configuration screen and the older guitar list as their scene and
// prefabs would (objects, components, Inspector references and button events); no app logic lives here.
using System.Collections.Generic;
using GuitarConfiguration;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static GuitarHost.Build;

namespace GuitarHost
{
    public static class GuitarChoiceScreens
    {
        /// <summary>Tiles: Guitars/NAME (a button each); CloseButton, UnlockAllButton, LeftHandButton,
        /// RightHandButton, ChordsButton, ArpeggiosButton.</summary>
        public static GuitarConfigurationScreen BuildConfiguration(Transform parent, GuitarHolder holder)
        {
            // The screen is hidden twice: its root is inactive and its Canvas is disabled. Show
            // skips an object whose canvas is disabled even once the root is active.
            var root = Inactive("GuitarConfiguration", parent);
            var canvas = root.AddComponent<Canvas>();
            canvas.enabled = false;
            var screen = root.AddComponent<GuitarConfigurationScreen>();
            var normal = new Sprite("OptionBackground");
            var selected = new Sprite("OptionSelectedBackground");

            var guitars = Child("Guitars", root.transform);
            var cells = new List<GuitarCell>();
            // Each guitar in the holder gets a cell named after its GuitarName, such as
            // Guitars/Classic, and the screen receives these cells in the holder's order.
            foreach (var guitar in holder.Items)
            {
                cells.Add(BuildCell(guitars.transform, guitar.GuitarName, guitar));
            }

            StandIn.Set(screen, "_defaultImageBackground", normal);
            StandIn.Set(screen, "_selectedImageBackground", selected);
            StandIn.Set(screen, "_canvas", canvas);
            // The unlock field holds the button's GameObject, while the four option fields hold
            // the Image of each option button.
            StandIn.Set(screen, "_unlockAllButton", Button(root.transform, "UnlockAllButton", screen.OnUnlockAllClicked).gameObject);
            StandIn.Set(screen, "_leftHandPlayerOptionImage", Button(root.transform, "LeftHandButton", screen.OnLeftHandPlayerOptionButtonClicked).GetComponent<Image>());
            StandIn.Set(screen, "_rightHandPlayerOptionImage", Button(root.transform, "RightHandButton", screen.OnRightHandPlayerOptionButtonClicked).GetComponent<Image>());
            StandIn.Set(screen, "_chordsGuitarStyleOptionImage", Button(root.transform, "ChordsButton", screen.OnChordsStyleClicked).GetComponent<Image>());
            StandIn.Set(screen, "_arpeggiosGuitarStyleOptionImage", Button(root.transform, "ArpeggiosButton", screen.OnArpeggiosStyleClicked).GetComponent<Image>());
            StandIn.Set(screen, "_guitarHolder", holder);
            StandIn.Set(screen, "_guitarCells", cells);
            Button(root.transform, "CloseButton", screen.OnCloseClicked);
            return screen;
        }

        /// <summary>Carousel/GuitarCell(Clone) per guitar (made at Start), Pages, CloseButton, UnlockAllButton.</summary>
        public static GuitarList BuildList(Transform parent, GuitarHolder holder)
        {
            var root = Inactive("GuitarList", parent);
            var list = root.AddComponent<GuitarList>();
            // One blur material is shared: the list keeps it, and the cell prefab's Background
            // image is given the same instance.
            list.cellBackgroundBlurMaterial = new Material();
            list.unlockAllButton = Button(root.transform, "UnlockAllButton", list.unlockButtonClick);
            Button(root.transform, "CloseButton", list.closeButtonClick);

            // A null parent makes this a prefab, and a null model leaves out the title texts and
            // the Image child. That is why Name and Image are added here, and why Background,
            // created inside BuildCell, can be found by name.
            var prefab = BuildCell(null, "GuitarCell", null);
            StandIn.Set(prefab, "_guitarNameText", Child("Name", prefab.transform).AddComponent<Text>());
            StandIn.Set(prefab, "_guitarImage", Child("Image", prefab.transform).AddComponent<Image>());
            prefab.transform.Find("Background").GetComponent<Image>().material = list.cellBackgroundBlurMaterial;

            var pages = Child("Pages", root.transform).AddComponent<PageViewIndicator>();
            // The page indicator copies this dot prefab, which carries only an Image.
            pages.pageDotPrefab = StandIn.Prefab("PageDot");
            pages.pageDotPrefab.AddComponent<Image>();

            var carousel = Child("Carousel", root.transform);
            // The carousel handler makes its cells at Start from this prefab, one for each guitar
            // in the holder, and drives the page dots and the scroll snap.
            var handler = carousel.AddComponent<GuitarCellHandler>();
            handler.guitarHolder = holder;
            handler.guitarCellPrefab = prefab;
            handler.scrollSnap = carousel.AddComponent<HorizontalScrollSnap>();
            handler.pageViewIndicator = pages;
            handler.UICamera = Child("UICamera", root.transform).AddComponent<Camera>();
            return list;
        }

        private static GuitarCell BuildCell(Transform parent, string name, Guitar model)
        {
            // With no parent, the cell becomes a StandIn prefab named by name; otherwise it is an
            // ordinary child.
            var go = parent == null ? StandIn.Prefab(name) : Child(name, parent);
            var button = go.AddComponent<Button>();
            var cell = go.AddComponent<GuitarCell>();
            // Clicking anywhere on the cell's Button calls the cell's own OnGuitarClicked.
            button.onClick.AddListener(cell.OnGuitarClicked);
            var status = Child("Status", go.transform);
            var titleSelected = Child("TitleSelected", go.transform);
            var titleNotSelected = Child("TitleNotSelected", go.transform);
            // When a model is given, both title containers show the guitar's name and an Image
            // child shows its selection sprite, which may be null.
            if (model != null)
            {
                titleSelected.AddComponent<Text>().text = model.GuitarName;
                titleNotSelected.AddComponent<Text>().text = model.GuitarName;
                Child("Image", go.transform).AddComponent<Image>().sprite = model.GuitarSelectionCellImage;
            }
            StandIn.Set(cell, "_defaultImageBackground", new Sprite("TileBackground"));
            StandIn.Set(cell, "_selectedImageBackground", new Sprite("TileSelectedBackground"));
            StandIn.Set(cell, "_roundedBackground", Child("Background", go.transform).AddComponent<Image>());
            // The state text and the three icons sit under Status, whose RectTransform the cell
            // also receives.
            StandIn.Set(cell, "_guitarStateText", Child("State", status.transform).AddComponent<Text>());
            StandIn.Set(cell, "_unlockedIcon", Child("UnlockedIcon", status.transform).AddComponent<Image>());
            StandIn.Set(cell, "_premiumIcon", Child("PremiumIcon", status.transform).AddComponent<Image>());
            StandIn.Set(cell, "_watchAdIcon", Child("WatchAdIcon", status.transform).AddComponent<Image>());
            StandIn.Set(cell, "_titleContainerSelected", titleSelected);
            StandIn.Set(cell, "_titleContainerNotSelected", titleNotSelected);
            StandIn.Set(cell, "_guitarStatusRectTransform", status.transform);
            // The model is null for the list's prefab cell.
            StandIn.Set(cell, "_guitarModel", model);
            return cell;
        }

    }
}
