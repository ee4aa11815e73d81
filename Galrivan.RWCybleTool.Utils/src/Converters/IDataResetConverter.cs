namespace Galrivan.RWCybleTool.Utils.Converters
{
    /// <summary>
    /// Describes the reset flags of a module.
    /// </summary>
    public interface IDataResetConverter : IConverter
    {
    }
}
