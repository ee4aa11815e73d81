using System.Linq;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using FrameManager = Galrivan.RWCybleTool.Desktop.Model.FrameManager;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product
{
    /// <summary>
    /// The columns of the list of data values.
    /// </summary>
    internal static class LoggerState
    {
        public enum ColumnIndexes
        {
            Name,
            Value
        }
    }

    /// <summary>
    /// Lists the data values the meter gives, sorted on a column.
    /// </summary>
    internal class ProductDataFromListContext : ProductDataContext
    {
        private LoggerState.ColumnIndexes sortColumn;

        /// <summary>
        /// Reads the meter's data; the list is filled when its frame comes back.
        /// </summary>
        public void UpdateDataList(ICyble miu, int column)
        {
            sortColumn = (LoggerState.ColumnIndexes)column;
            FrameManager.GetInstance().Exchange(miu.Id);
        }

        /// <summary>
        /// The view calls it after UpdateDataList: the list, emptied by the base, shows the data
        /// frame read last.
        /// </summary>
        public void UpdateExternal(ICyble miu)
        {
            base.UpdateExternal((Cyble)miu);
            frame?.UpdateExternal((Cyble)miu);
            if (FrameManager.GetInstance().CybleFrame(miu.Id, Utils.Frames.FrameManager.Frame.Data) is IDataFrame read)
            {
                ViewerShow(read);
            }
        }

        private ProductDataFromFrameContext frame;

        /// <summary>
        /// The read of one numbered frame of the same meter, made once the view shows it.
        /// </summary>
        public ProductDataFromFrameContext Frame => frame ?? (frame = new ProductDataFromFrameContext());

        protected override void ViewerShow(IDataFrame frame)
        {
            if (Miu != null && frame.MiuId != Miu.Id)
            {
                return;
            }
            InitializeDataList(frame.GetData());
            var sorted = DataList.OrderBy(data => sortColumn == LoggerState.ColumnIndexes.Name ? data.ReadData : data.ValueData).ToList();
            DataList.Clear();
            sorted.ForEach(DataList.Add);
        }

        /// <summary>
        /// A frame can be chosen once the list was read.
        /// </summary>
        public bool CanSelectFrame { get; set; }

        public new void Clear()
        {
            base.Clear();
        }

        protected override void ViewerEnd()
        {
            CanSelectFrame = true;
            FirePropertyChanged(nameof(CanSelectFrame));
        }
    }
}
