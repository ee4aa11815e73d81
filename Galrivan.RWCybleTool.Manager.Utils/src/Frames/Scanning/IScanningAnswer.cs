/*
 * Read-only fields from one scanning answer: MIU id, primary and secondary addresses, device and
 * version bytes, product type and manufacturer.
 */
using Galrivan.RWCybleTool.Utils.Product;

namespace Galrivan.RWCybleTool.Manager.Utils.Frames.Scanning
{
    public interface IScanningAnswer
    {
        string MiuId { get; }
        int PrimaryAddress { get; }
        string SecondaryAddress { get; }
        byte Device { get; }
        byte Version { get; }
        ProductType ProductType { get; }
        string Manufacturer { get; }
    }
}
