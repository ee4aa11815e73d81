using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Frames;

namespace Galrivan.RWCybleTool.Manager.Utils.Model
{
    /// <summary>
    /// Lookups and conversions between numeric parameter ids and parameter references.
    /// </summary>
    public interface IParametersConfig
    {
        /// <summary>
        /// Indicates if the parameter reference is known in the parameters dictionary
        /// </summary>
        /// <param name="id">The parameter reference.</param>
        /// <returns>"True" is the parameter is known, otherwise "false".</returns>
        bool IsKnown(ParamReference id);

        /// <summary>
        /// Indicates if the parameter reference corresponds to a class type.
        /// </summary>
        /// <param name="elem">The parameter.</param>
        /// <param name="reference">The class type parameter reference.</param>
        /// <returns>"True" if the parameter corresponds to class type, otherwise "false".</returns>
        bool IsA(IDataParameter elem, ParamReference reference);

        /// <summary>
        /// Inverse of ToReference: the numeric identifier of a reference.
        /// </summary>
        int ToInt(ParamReference reference);

        /// <summary>
        /// Gets the parameter reference corresponding to the specified identifier, with accrodance to the target CybleType
        /// </summary>
        /// <param name="id">The parameter identifier.</param>
        /// <returns>The computed parameter reference.</returns>
        ParamReference ToReference(int id);

        /// <summary>
        /// Gets the size of the block computed by a scanning frame or a direct read for block algorithm
        /// </summary>
        /// <param name="id">The parameter identifier.</param>
        /// <returns>The configured number of bytes per transfert.</returns>
        int FrameBlockSize(int id);
    }

    /// <summary>
    /// Decides which parameters are shown for the current MIU.
    /// </summary>
    public interface IParametersFilter
    {
        /// <summary>
        /// Filters a parameter regarding the CurrentMiu.
        /// </summary>
        /// <param name="elem">The parameter to filter.</param>
        /// <returns>"True" if the parameter must be displayed, otherwise "false".</returns>
        bool Filter(ViewDataParameter elem);
    }
}
