/// <summary>
/// Declares starting a preview for a guitar and stopping it.
/// </summary>
public interface IGuitarPreviewPlayer
{
    void PlayPreviewForGuitar(IGuitar guitar);
    void StopPreview();
}
