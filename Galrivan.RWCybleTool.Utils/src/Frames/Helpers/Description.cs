/*
 * Declares MessageRunning, a callback taking one message string and returning nothing.
 */
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.Product;
using System;

namespace Galrivan.RWCybleTool.Utils.Frames.Helpers
{
    public delegate void MessageRunning(String message);

}
