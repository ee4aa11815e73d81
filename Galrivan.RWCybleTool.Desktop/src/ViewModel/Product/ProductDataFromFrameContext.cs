/*
 * Lets the user pick a frame number and request that frame for the current Miu, then shows the
 * frame's data. The constructor builds the frame list and binds ReadCmd to ReadRequest.
 * ReadRequest sets a wait cursor and passes Miu.Id and the frame number to the shared
 * FrameManager. ViewerShow restores the default cursor, ends the manager's wait and fills the data
 * list from the frame. ViewerEnd turns frame selection back on and raises a property-changed
 * notification.
 */
using Galrivan.Mcn.Utils;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.MBusWiredManager.Products.Intelis.DataBlocks;
using Galrivan.RWCybleTool.Utils.Frames;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FrameManager = Galrivan.RWCybleTool.Desktop.Model.FrameManager;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product
{
    internal class ProductDataFromFrameContext : ProductDataContext
    {

        public ProductDataFromFrameContext()
        {
            FrameList = GetViewFrameList();
            ReadCmd = new UICommand(arg => ReadRequest());
        }
        #region Properties

        public bool CanSelectFrame { get; set; }

        public ViewElement<FrameBlock> FrameList { get; set; }

        public UICommand ReadCmd { get; set; }

        #endregion

        #region PublicMethods

        public static ViewElement<FrameBlock> GetViewFrameList(int max = 16)
        {
            // Asks for up to max frames, 16 by default, and preselects the first one, so the
            // returned list must hold at least one entry.
            IList<FrameBlock> frames = FrameBlock.GetFramesList(max);

            var output = new ViewElement<FrameBlock>
            {
                ValueList = frames,
                Value = frames[0],
            };

            return output;
        }


        #endregion

        #region MyRegion

        protected override void ViewerShow(IDataFrame frame)
        {
            Cursor.Current = Cursors.Default;
            FrameManager.GetInstance().EndWaiting();

            InitializeDataList(frame.GetData());
        }

        protected override void ViewerEnd()
        {
            this.CanSelectFrame = true;
            FirePropertyChanged(NameOf<ProductDataFromListContext>.Property(model => model.CanSelectFrame));
        }
        #endregion

        #region Privates

        private void ReadRequest()
        {
            // Without a Miu or a selected frame the command returns at once and leaves the cursor
            // unchanged.
            if (Miu == null)
            {
                return;
            }

            if (FrameList.Value == null)
            {
                return;
            }

            byte frameNumber = FrameList.Value.Number;

            if (FrameList.Value.Number != frameNumber)
            {
                FrameList.Value = FrameList.ValueList.First(arg => arg.Number == frameNumber);
            }

            Cursor.Current = Cursors.WaitCursor;
            FrameManager.GetInstance().SelectedFrame(Miu.Id, frameNumber);
        }
        #endregion
    }
}
