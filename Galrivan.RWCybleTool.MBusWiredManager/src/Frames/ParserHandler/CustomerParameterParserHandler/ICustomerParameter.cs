namespace Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler.CustomerParameterParserHandler
{
    /// <summary>
    /// A parameter of the customer kept in a configuration block of the meter.
    /// </summary>
    public interface ICustomerParameter
    {
        /// <summary>
        /// The block that holds it
        /// </summary>
        byte Block { get; }

        /// <summary>
        /// Its value, as the block's parameter gives it
        /// </summary>
        string Value { get; set; }
    }
}
