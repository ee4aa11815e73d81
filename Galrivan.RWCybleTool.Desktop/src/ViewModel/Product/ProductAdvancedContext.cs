using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Desktop.Helpers;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Manager.Utils.Resources;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Reference = Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler.ConfigParserHandler.InteliswMBusConfigParser.Reference;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product
{
    /// <summary>
    /// Export of the index log of a meter to a CSV file, whose path the view asks the user for.
    /// </summary>
    public class IndexLogExportContext
    {
        public IndexLogExportContext()
        {
            Size = new ViewElement<int> { Value = 198 };
            ExportCmd = new UICommand(arg => TaskHelper.StartTaskForCom(ResxStrings.ReadingMessage, Export, null, true), arg => Miu != null);
        }

        public event EventHandler<EventArgs> ExportPathDialogToDisplay;

        public string ExportPath { get; set; }

        public ICyble Miu { get; set; }

        /// <summary>
        /// Bytes of the log to read: its header, then 4 by value.
        /// </summary>
        public ViewElement<int> Size { get; private set; }

        public UICommand ExportCmd { get; private set; }

        /// <summary>
        /// Asks the path, reads the log from the meter and writes it there.
        /// </summary>
        internal void Export()
        {
            ExportPathDialogToDisplay?.Invoke(this, EventArgs.Empty);
            if (string.IsNullOrEmpty(ExportPath))
            {
                return;
            }
            FrameManager.GetInstance().ReadIndexDatalog(Miu, Size.Value);
            UtilsFactory.GetExport(Miu.ProductType).IndexDatalog(Miu, ExportPath);
        }
    }

    /// <summary>
    /// The advanced page of an Intelis meter: its laboratory information and test mode, and the
    /// export of its index log.
    /// </summary>
    public class ProductAdvancedContext
    {
        private static readonly List<byte> InfoBlocks = new List<byte> { (byte)Reference.LABO_INFORMATION, (byte)Reference.TEST_MODE };

        public ProductAdvancedContext()
        {
            ExportContext = new IndexLogExportContext();
            InfoList = new ObservableCollection<CybleData>();
        }

        public bool Enabled { get; set; }

        public IndexLogExportContext ExportContext { get; private set; }

        public IList<CybleData> InfoList { get; private set; }

        public void UpdateInfoList(ICyble miu)
        {
            ExportContext.Miu = miu;
            var read = FrameManager.GetInstance().ReadBlocksFrame(miu, InfoBlocks).ToList();
            DispatcherHelper.Dispatch(() =>
            {
                InfoList.Clear();
                read.ForEach(param => InfoList.Add(new CybleData { ReadData = param.Name, ValueData = param.Value }));
            });
        }

        public void Clear()
        {
            ExportContext.Miu = null;
            DispatcherHelper.Dispatch(InfoList.Clear);
        }
    }
}
