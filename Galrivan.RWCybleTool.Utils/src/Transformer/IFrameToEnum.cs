/*
 * Parses an unsigned value into integer alarm codes and lists both the pending alarms and all
 * alarms.
 */
using System.Collections.Generic;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public interface IFrameToEnum
    {
        IEnumerable<int> PendingAlarms { get; }

        IEnumerable<int> AllAlarms { get; }

        IEnumerable<int> Parse(uint value);
    }
}
