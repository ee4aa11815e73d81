/*
 * Two value kinds for parameters: Text (0) and String64 (1).
 */
namespace Galrivan.RWCybleTool.Utils.Product.Display
{
    public enum ParameterValueType
    {
        Text,
        String64
    }
}
