namespace Galrivan.RWCybleTool.Utils.Product
{
    /// <summary>
    /// Used in Configuration to specify a custom date in days and month.
    /// </summary>
    public enum DateType
    {
        /// <summary>
        /// Selects one of four formats for a custom day-and-month date.
        /// </summary>
        TypeF,
        TypeG,
        TypeH,
        TypeI
    }
}
