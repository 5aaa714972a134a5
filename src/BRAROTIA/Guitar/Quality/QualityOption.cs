namespace BRAROTIA.Guitar.Quality
{
    /// <summary>
    /// Rendering quality. Rugged (the guitar list's name) and NoBlur (the chord selector's) are one
    /// level: the one that turns the blur off.
    /// </summary>
    public enum QualityOption
    {
        Full,
        NoBlur,
        Rugged = NoBlur
    }
}
