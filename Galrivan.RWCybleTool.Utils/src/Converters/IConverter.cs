using System;

namespace Galrivan.RWCybleTool.Utils.Converters
{
    /// <summary>
    /// Convert one description in to an other one
    /// </summary>
    public interface IConverter
    {
        /// <summary>
        /// Takes an untyped value, so each implementation decides which input types it accepts.
        /// </summary>
        String Description(Object value);
    }
}
