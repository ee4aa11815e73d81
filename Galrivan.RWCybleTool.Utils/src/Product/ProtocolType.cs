namespace Galrivan.RWCybleTool.Utils.Product
{
    /// <summary>
    /// don't change the value !
    /// </summary>
    public enum ProtocolType
    {
        /// <summary>
        /// Standard is 0 and Icp is 1. The order must stay fixed, because the numeric values
        /// matter.
        /// </summary>
        Standard,
        Icp,
        FlexNet,
        MbusRead
    }
}
