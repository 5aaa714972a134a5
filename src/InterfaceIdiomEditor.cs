/// <summary>
/// The device idiom to preview in the editor.
/// </summary>
public enum InterfaceIdiomEditor
{
    iPhone,
    iPad
}
