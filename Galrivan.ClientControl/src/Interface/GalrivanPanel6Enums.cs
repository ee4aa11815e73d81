namespace Galrivan.ClientControl.Interface
{
    /// <summary>
    /// Layouts of GalrivanPanel6.
    /// </summary>
    public enum GalrivanPanel6DisplayMode
    {
        Thumbnail,
        TwoTiers,
        FullScreen
    }

    /// <summary>
    /// Slots of GalrivanPanel6, compared by their order.
    /// </summary>
    public enum GalrivanPanel6Position
    {
        Position1,
        Position2,
        Position3,
        Position4,
        Position5,
        Position6
    }

    /// <summary>
    /// Display states of a tile.
    /// </summary>
    public enum GalrivanContainerDisplayState
    {
        Thumbnail,
        TwoTiers,
        FullScreen,
        Reduced
    }

    /// <summary>
    /// Display state a tile starts in, unless the panel decides it.
    /// </summary>
    public enum GalrivanContainerDisplayInitialState
    {
        Indeterminate,
        Thumbnail,
        TwoTiers,
        FullScreen
    }

    /// <summary>
    /// Side of the two-thirds tile in the two-tier layout.
    /// </summary>
    public enum GalrivanTwoThirdHorizontalAlignment
    {
        Left,
        Right
    }
}
