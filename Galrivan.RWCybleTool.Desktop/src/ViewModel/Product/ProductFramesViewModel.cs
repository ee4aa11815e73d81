/*
 * Lists the frames received from the meter shown, newest first. The constructor registers Viewer
 * with the frame manager, and ReadCmd asks that meter for an exchange through TaskHelper. The
 * frames that come back reach the list through Viewer. Changes to the list go through
 * DispatcherHelper, in Viewer and in Clear alike.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Desktop.Helpers;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Manager.Utils.Resources;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Frames;
using FrameManager = Galrivan.RWCybleTool.Desktop.Model.FrameManager;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product
{
    /// <summary>
    /// A frame as listed: its title, its lines and its pending alarms.
    /// </summary>
    public class FrameData
    {
        public string Info { get; set; }

        public IList<string> Lines { get; set; }

        public IList<EAlarmType> Alarms { get; set; }
    }

    /// <summary>
    /// The frames received from the meter shown, newest first, while the page is shown.
    /// </summary>
    public class ProductFramesViewModel
    {
        public ProductFramesViewModel()
        {
            FramesList = new ObservableCollection<FrameData>();
            ReadCmd = new UICommand(arg => TaskHelper.StartTaskForCom(ResxStrings.ReadingMessage, () => FrameManager.GetInstance().Exchange(FrameManager.GetInstance().CurrentMiu), null, true));
            // Viewer then gets the frames of every meter and keeps only those wanted.
            FrameManager.GetInstance().AddListener(Viewer);
        }

        public bool Enabled { get; set; }

        public UICommand ReadCmd { get; private set; }

        public IList<FrameData> FramesList { get; private set; }

        public void Clear()
        {
            DispatcherHelper.Dispatch(FramesList.Clear);
        }

        private void Viewer(IFrame frame)
        {
            // Frames are dropped while the page is off, or when they come from another meter than
            // the one shown.
            if (!Enabled || frame.MiuId != FrameManager.GetInstance().CurrentMiu)
            {
                return;
            }
            IList<string> lines;
            IList<EAlarmType> alarms;
            string info;
            // FrameDatas splits the frame into the title, lines and alarms the list shows.
            FrameManager.FrameDatas(frame, out lines, out alarms, out info);
            // Inserting at 0 keeps the newest frame on top.
            DispatcherHelper.Dispatch(() => FramesList.Insert(0, new FrameData { Info = info, Lines = lines, Alarms = alarms }));
        }
    }
}
