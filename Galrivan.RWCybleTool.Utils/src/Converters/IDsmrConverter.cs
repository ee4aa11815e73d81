/*
 * Adds to IConverter a parameterless list of Dsmr choices keyed by int.
 */
using System.Collections.Generic;

namespace Galrivan.RWCybleTool.Utils.Converters
{
    public interface IDsmrConverter : IConverter
    {
        Dictionary<int, string> DsmrList();
    }
}
