/*
 * Holds one row of read data as two display strings, a name and a value. The IData constructor
 * copies the source's name and the text of its value, and sets both to empty strings when the
 * source is null.
 */
using Galrivan.Mcn.Utils;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Frames;
using NExpr = System.Linq.Expressions.Expression<System.Func<Galrivan.RWCybleTool.Desktop.ViewModel.Product.ProductDataContext, object>>;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product
{
    public class CybleData
    {
        #region Constructors

        public CybleData()
        {
        }

        public CybleData(IData src)
        {
            ReadData = src != null ? src.Name : string.Empty;
            // The value is shown through its own ToString, so its text follows that type's
            // formatting.
            ValueData = src != null ? src.Value.ToString() : string.Empty;
        }
        #endregion

        #region Properties

        public string ReadData { get; set; }

        public string ValueData { get; set; }
        #endregion
    }

}
