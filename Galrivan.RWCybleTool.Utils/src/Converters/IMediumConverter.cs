/*
 * Extends IConverter with an int-keyed dictionary of medium labels.
 */
using System.Collections.Generic;

namespace Galrivan.RWCybleTool.Utils.Converters
{
    public interface IMediumConverter : IConverter
    {
        Dictionary<int, string> MediumList();
    }
}
