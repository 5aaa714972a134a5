/*
 * Guitar choice on the configuration screen works in two steps. First, HandleGuitarSelection
 * records a pre-selected guitar without loading anything. Then CloseAndLoadGuitarIfNeeded either
 * goes straight to free mode when nothing changed, or loads the pre-selected guitar's skin and
 * then its sample file, committing it to the guitar holder only if both succeed. Any failure sets
 * the pre-selection back to the holder's guitar and shows an error popup through IErrorDisplayer.
 * GuitarPreviewPlayer plays a guitar's preview clip, and ErrorDisplayer shows a popup with one OK
 * button.
 */
using AssetBundles.GuitarSkin;
using GuitarApplication;
using BRAROTIA.Audio;
using Store;
using UnityEngine;

public class GuitarPreviewPlayer : IGuitarPreviewPlayer
{
    private readonly Player _player;

    public GuitarPreviewPlayer(Player player)
    {
        Utils.Precondition.CheckNotNull(player);

        _player = player;
    }

    public void PlayPreviewForGuitar(IGuitar guitar)
    {
        // The clip is looked up under the AllMusic folder by the guitar's preview name, and
        // playback starts only after the load callback reports success; a failed load plays
        // nothing.
        _player.LoadInternal("AllMusic/" + guitar.PreviewName, result =>
        {
            if (result.IsSuccess())
            {
                _player.Play();
            }
        });
    }

    public void StopPreview()
    {
        _player.Stop();
    }
}

public class ErrorDisplayer : IErrorDisplayer
{
    public void Display(string title, string message)
    {
        var error = new MNPopup(title, message);
        error.AddAction("OK", () => { });
        error.Show();
    }
}

public class GuitarSelectionHandler : IGuitarSelectionHandler
{
    private readonly ApplicationRouter _applicationRouter;
    private readonly InAppManager _inAppManager;
    private readonly SamplingSynthUnit _samplingSynth;
    private readonly IGuitarHolder _guitarHolder;
    private readonly IErrorDisplayer _errorDisplayer;
    private IGuitar _preSelectedGuitar;

    public GuitarSelectionHandler(ApplicationRouter applicationRouter, InAppManager inAppManager, 
        SamplingSynthUnit samplingSynth, IGuitarHolder guitarHolder, IErrorDisplayer errorDisplayer)
    {
        Utils.Precondition.CheckNotNull(applicationRouter);
        Utils.Precondition.CheckNotNull(inAppManager);
        Utils.Precondition.CheckNotNull(samplingSynth);
        Utils.Precondition.CheckNotNull(guitarHolder);
        Utils.Precondition.CheckNotNull(errorDisplayer);

        _applicationRouter = applicationRouter;
        _inAppManager = inAppManager;
        _samplingSynth = samplingSynth;
        _guitarHolder = guitarHolder;
        _errorDisplayer = errorDisplayer;
        _preSelectedGuitar = guitarHolder.selectedGuitar;
        // A guitar chosen on another screen (the older guitar list) becomes the choice here too.
        guitarHolder.OnSelectedGuitarChanged += guitar => _preSelectedGuitar = guitar;
    }

    /// <summary>
    /// Returns true only when the tapped guitar differs from the current pre-selection and is
    /// either free or covered by a subscription; a locked premium guitar opens the store instead
    /// and leaves the pre-selection unchanged.
    /// </summary>
    public bool HandleGuitarSelection(IGuitar selectedGuitar)
    {
        if (_preSelectedGuitar.Equals(selectedGuitar))
        {
            return false;
        }
        if (selectedGuitar.IsPremium && !_inAppManager.IsSubscribe())
        {
            _applicationRouter.RouteToStoreFromClickToLockedGuitar();
            return false;
        }
        _preSelectedGuitar = selectedGuitar;
        return true;
    }

    public void CloseAndLoadGuitarIfNeeded()
    {
        if (_guitarHolder.selectedGuitar.Equals(_preSelectedGuitar))
        {
            _applicationRouter.RouteToFreeModeFromGuitarConfiguration();
        }
        else
        {
            LoadGuitar(_preSelectedGuitar);
        }
    }

    public IGuitar GetPreSelectedGuitar()
    {
        return _preSelectedGuitar;
    }

    private void LoadGuitar(IGuitar selectedGuitar)
    {
        _applicationRouter.ShowLoader();

        // The skin is fetched before the sample; on failure the loader is hidden and the message
        // depends on whether the device has any network reachability.
        selectedGuitar.GetSkinProxy().GetSkin((skin, isLoadSkinSuccess) =>
        {
            if (!isLoadSkinSuccess)
            {
                _applicationRouter.HideLoader();
                _preSelectedGuitar = _guitarHolder.selectedGuitar;

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    _errorDisplayer.Display("No internet connection", "Connect to internet and try again.");
                }
                else
                {
                    _errorDisplayer.Display("Error", "An error occurred");
                }
                return;
            }

            _samplingSynth.LoadInternal(selectedGuitar.FilePath, result =>
            {
                if (result.IsSuccess())
                {
                    // Setting the holder's guitar raises OnSelectedGuitarChanged, whose handler
                    // from the constructor already sets the pre-selection; the assignment below
                    // sets the same value.
                    _guitarHolder.SetSelectedGuitar(selectedGuitar);
                    _applicationRouter.RouteToFreeModeFromGuitarConfiguration();
                    _preSelectedGuitar = selectedGuitar;
                }
                else
                {
                    _errorDisplayer.Display("Error", "An error occurred. " + result.GetDescription());
                    // Reverting to the holder's guitar means the next close without a new choice
                    // goes straight to free mode.
                    _preSelectedGuitar = _guitarHolder.selectedGuitar;
                }

                _applicationRouter.HideLoader();
            });
        });
    }
}
