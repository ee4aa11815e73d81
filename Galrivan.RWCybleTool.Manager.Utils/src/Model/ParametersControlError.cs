namespace Galrivan.RWCybleTool.Manager.Utils.Model
{
    /// <summary>
    /// Represents a paramater control error
    /// </summary>
    public struct ParametersControlError
    {
        /// <summary>
        /// The name of the check performed
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Represents the actual value read.
        /// This property is optional.
        /// </summary>
        public string Actual { get; set; }
        /// <summary>
        /// Represents the expected value read.
        /// This property is optional.
        /// </summary>
        public string Expected { get; set; }
    }
}
