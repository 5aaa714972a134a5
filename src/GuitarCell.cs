/*
 * Draws one guitar cell from its selected flag and, when a guitar model is assigned, from the
 * model's premium flag and the current subscription state. The in-app manager is fetched in Awake,
 * and its lock and unlock callbacks are subscribed only while the cell is enabled; each callback
 * repaints the cell. Selection is pushed in through SetSelectedGuitar, while the presenter setters
 * write the name, image, status text and icon directly. Clicks reach OnGuitarClicked and go out
 * through two events.
 */
using System;
using JetBrains.Annotations;
using Store;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// One cell of the picker; shows free, premium or unlocked from the subscription state and raises a
/// click event with its guitar. The older guitar list uses it as its IGuitarCell, without a guitar
/// model: its presenter then sets the name, image, label and icon.
/// </summary>
public class GuitarCell : MonoBehaviour, IGuitarCell
{
    private const string FreeStatusText = "FREE";
    private const string LockStatusText = "PREMIUM";
    private const string UnlockStatusText = "UNLOCKED";

    [SerializeField] private Sprite _defaultImageBackground;
    [SerializeField] private Sprite _selectedImageBackground;
    [SerializeField] private Image _roundedBackground;
    [SerializeField] private Text _guitarStateText;

    [SerializeField] private Image _unlockedIcon;
    [SerializeField] private Image _premiumIcon;
    [SerializeField] private Image _watchAdIcon;

    [SerializeField] private GameObject _titleContainerSelected;
    [SerializeField] private GameObject _titleContainerNotSelected;

    [SerializeField] private RectTransform _guitarStatusRectTransform;

    [SerializeField] private Guitar _guitarModel;
    [SerializeField] private Text _guitarNameText;
    [SerializeField] private Image _guitarImage;

    public Camera UICamera;

    private InAppManager _inAppManager;
    public event Action<IGuitar> OnGuitarCellClicked;
    public event Action onCellClick;
    private bool _isSelectedState;

    private void Awake()
    {
        // Fetched here because OnEnable and OnDisable use it; Awake runs before the first
        // OnEnable, so the field is set when the subscriptions are added.
        _inAppManager = GuitarApplication.ApplicationGraph.GetInappManager();
        UpdateGuitarCell();
    }
    
    private void OnEnable()
    {
        _inAppManager.OnInAppsLockedDelegate += UpdateGuitarCell;
        _inAppManager.OnInAppsUnlockedDelegate += UpdateGuitarCell;
        // Changes made while the cell was inactive are drawn now.
        UpdateGuitarCell();
    }

    private void OnDisable()
    {
        _inAppManager.OnInAppsLockedDelegate -= UpdateGuitarCell;
        _inAppManager.OnInAppsUnlockedDelegate -= UpdateGuitarCell;
    }

    /// <summary>
    /// The string argument is not read. The selected look is applied first, before the model check,
    /// so cells without a model still switch background and title container. With a model, premium
    /// guitars show UNLOCKED when subscribed and PREMIUM otherwise, and free guitars show FREE;
    /// both the FREE and UNLOCKED cases use the unlocked icon.
    /// </summary>
    private void UpdateGuitarCell(string inappId = null)
    {
        SetIsSelectedState(_isSelectedState); 
        if (_guitarModel == null)
        {
            return;
        }
        if (_guitarModel.IsPremium)
        {
            if (_inAppManager.IsSubscribe())
            {
                SetGuitarState(UnlockStatusText, GuitarCellIcon.Unlocked);
            }
            else
            {
                SetGuitarState(LockStatusText, GuitarCellIcon.Premium);
            }
        }
        else
        {
            SetGuitarState(FreeStatusText, GuitarCellIcon.Unlocked);
        }
    }

    private void SetIsSelectedState(bool isSelected)
    {
        if (isSelected)
        {
            _roundedBackground.sprite = _selectedImageBackground;
            _titleContainerSelected.SetActive(true);
            _titleContainerNotSelected.SetActive(false);
        }
        else
        {
            _roundedBackground.sprite = _defaultImageBackground;
            _titleContainerSelected.SetActive(false);
            _titleContainerNotSelected.SetActive(true);
        }
    }

    /// <summary>
    /// Shows exactly one of the three icons and throws on any other enum value; the forced layout
    /// rebuild lets the status container resize to the new text and icon in the same frame rather
    /// than on the next layout pass.
    /// </summary>
    private void SetGuitarState(string text, GuitarCellIcon icon)
    {
        _guitarStateText.text = text;
        switch (icon)
        {
            case GuitarCellIcon.Unlocked:
                _unlockedIcon.gameObject.SetActive(true);
                _premiumIcon.gameObject.SetActive(false);
                _watchAdIcon.gameObject.SetActive(false);
                break;
            case GuitarCellIcon.Premium:
                _unlockedIcon.gameObject.SetActive(false);
                _premiumIcon.gameObject.SetActive(true);
                _watchAdIcon.gameObject.SetActive(false);
                break;
            case GuitarCellIcon.WatchRewardAd:
                _unlockedIcon.gameObject.SetActive(false);
                _premiumIcon.gameObject.SetActive(false);
                _watchAdIcon.gameObject.SetActive(true);
                break;

            default:
                throw new ArgumentException("This GuitarCellIcon isn't managed : " + icon);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(_guitarStatusRectTransform);
    }

    [UsedImplicitly]
    public void OnGuitarClicked()
    {
        // Passes the assigned model, which is null for cells driven by the older list's presenter;
        // onCellClick fires on every click whatever the model.
        if (OnGuitarCellClicked != null) OnGuitarCellClicked(_guitarModel);
        if (onCellClick != null) onCellClick();
    }

    public void SetGuitarName(string text)
    {
        _guitarNameText.text = text;
    }

    public void SetGuitarSprite(Sprite sprite)
    {
        _guitarImage.sprite = sprite;
    }

    public void SetStatusText(string text)
    {
        _guitarStateText.text = text;
    }

    /// <summary>
    /// Keeps whatever status text is currently shown and only swaps the icon.
    /// </summary>
    public void SetVisibleIcon(GuitarCellIcon icon)
    {
        SetGuitarState(_guitarStateText.text, icon);
    }

    public IGuitar GetGuitarModel()
    {
        return _guitarModel;
    }

    public void SetSelectedGuitar(bool isSelectedState)
    {
        // Repeating the current state is ignored, so no repaint happens.
        if (isSelectedState == _isSelectedState)
        {
            return;
        }
        _isSelectedState = isSelectedState;
        // An inactive cell only stores the state; UpdateGuitarCell applies it when the cell is
        // enabled again.
        if (isActiveAndEnabled)
        {
            UpdateGuitarCell();
        }
    }
}
