using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Desktop.View
{
    /// <summary>
    /// A page of the meter's detail view.
    /// </summary>
    public interface IDetailView
    {
        /// <summary>
        /// Whether the page is the one shown.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Empties the page before another meter is shown.
        /// </summary>
        void Clear();

        /// <summary>
        /// Reads and shows what the page shows of the meter.
        /// </summary>
        void DisplaySpecificDetails(ICyble cyble);
    }

    /// <summary>
    /// A view that may refuse to be left.
    /// </summary>
    public interface IVerifyingView
    {
        bool CanQuitView();
    }
}
