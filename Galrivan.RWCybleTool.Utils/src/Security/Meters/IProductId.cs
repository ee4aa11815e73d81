/*
 * Identifies a product by device type, identification number, manufacturer id and version number,
 * and gives it a string form.
 */
namespace Galrivan.RWCybleTool.Utils.Security.Meters
{
    public interface IProductId
    {
        byte DeviceType { get; }

        int IdentificationNumber { get; }

        string ManufacturerId { get; }

        int VersionNumber { get; }

        string GetString();
    }
}
