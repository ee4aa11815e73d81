namespace Galrivan.ClientControl.Interface
{
    /// <summary>
    /// A tile whose display state its panel sets.
    /// </summary>
    public interface IStatable
    {
        GalrivanContainerDisplayState State { get; set; }
    }
}
