/*
 * Looks up the data parameter for a given integer identifier.
 */
namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public interface IDataParameterContainer
    {
        IDataParameter GetDataParameter(int id);
    }
}
