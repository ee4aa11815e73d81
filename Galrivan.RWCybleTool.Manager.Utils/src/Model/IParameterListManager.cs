using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;

namespace Galrivan.RWCybleTool.Manager.Utils.Model
{
    /// <summary>
    /// Keeps the parameter list shown in the UI in step with the current module and its protocol.
    /// </summary>
    public interface IParameterListManager
    {
        /// <summary>
        /// Indicates if the current Cyble is a Gas.
        /// </summary>
        bool IsGasCyble { get; }

        /// <summary>
        /// The collection of view parameters.
        /// </summary>
        Galrivan.RWCybleTool.Manager.Utils.ViewUtils.ViewCollection<ViewDataParameter> ParametersView { get; }

        /// <summary>
        /// Updates the CurrentMiu on wich the UI filtering applies.
        /// </summary>
        /// <param name="miu">The MIU ID or an empty string for no specific protocol</param>
        void CurrentCyble(string miu);

        /// <summary>
        /// Gets the parameter corresponding to the specified id from the already computed parameters collection.
        /// </summary>
        /// <param name="param">The parameter reference.</param>
        ViewDataParameter DataParameter(ParamReference param);

        /// <summary>
        /// Same lookup as DataParameter, returned through the interface type.
        /// </summary>
        IViewDataParameter IDataParameter(ParamReference param);

        /// <summary>
        /// Updates the list of parameters handled by the current protocol.
        /// </summary>
        void UpdateParametersList();

        /// <summary>
        /// Call UpdateParametersList, then for each parameter of the specified collection, updates its value from the current MIU.
        /// </summary>
        void UpdateParametersList(
            Galrivan.RWCybleTool.Manager.Utils.ViewUtils.ViewCollection<ViewDataParameter> parameters);

        /// <summary>
        ///  Indicates if a parameter reference value should be sent, uploaded and shown in the UI.
        /// </summary>
        /// <param name="miu">The MIU ID or an empty string for no specific protocol</param>
        /// <param name="param">The parameter refrecence</param>
        /// <returns>"True" is the parameter must be skipped, "false" otherwise.</returns>
        bool Skip(string miu, IDataParameter param);

        /// <summary>
        /// Applies the per-MIU filtering to the given parameters; an empty MIU string means no
        /// specific protocol, as in Skip.
        /// </summary>
        void FilterParameters(IEnumerable<ViewDataParameter> parameters, string miu);
    }
}
