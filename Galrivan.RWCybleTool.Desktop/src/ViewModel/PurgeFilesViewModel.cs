/*
 * Backs the file purge dialog: the user picks a number of days, bounded by MinVal and MaxVal, and
 * the purge command deletes the .xml files in the configured storage folder whose last write is
 * older than that. The chosen value is saved to the configuration before deleting, and the count
 * of deleted files becomes the message shown in the dialog.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.ViewUtils;
using Galrivan.RWCybleTool.Utils;

namespace Galrivan.RWCybleTool.Desktop.ViewModel
{
    public class PurgeFilesViewModel : ExecuteCmd<PurgeFilesViewModel>
    {
        public ViewElement<int> NumberOfDays { get; set; }
        public ViewElement<int> MinVal { get; private set; }
        public ViewElement<int> MaxVal { get; private set; }
        public UICommand PurgeCmd;
        public ViewElement<string> Message { get; private set; }

        public PurgeFilesViewModel() : base ("PurgeFilesViewModel")
        {
            NumberOfDays = new ViewElement<int>{ Value = Configuration.PurgeNbDays };
            // The accepted range is 15 to 180 days inclusive; PurgeFiles(int) rejects values
            // outside it.
            MinVal = new ViewElement<int>{ Value = 15 };
            MaxVal = new ViewElement<int>{ Value = 180 };
            PurgeCmd = new UICommand(PurgeFilesCmd);
            Message = new ViewElement<string> {Value = string.Empty};
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        // Renvoi true toujours
        public Boolean PurgeFiles()
        {
            int ret = PurgeFiles(NumberOfDays.Value);
            Message.Value = ret > 0 ? string.Format(Desktop.Resources.ResxStrings.FilesPurged, ret) : Desktop.Resources.ResxStrings.NoFilePurged;
            return true;
        }

        public int PurgeFiles(int nDays)
        {
            // Out-of-range values throw before the configuration or any file is touched.
            if (nDays < MinVal.Value || nDays > MaxVal.Value)
                throw new ApplicationException(Desktop.Resources.ResxErrors.BadValue);

            Configuration.PurgeNbDays = nDays;

            string storagePath = Configuration.StoragePath;
            TimeSpan delay = new TimeSpan(nDays, 0, 0, 0);
            int ret = 0;
            // The wait cursor is shown during the loop and the previous override is restored after
            // it.
            Cursor forward = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            foreach(var fileName in Directory.GetFiles(storagePath, "*.xml"))
            {
                string cur = Path.Combine(storagePath, fileName);
                var lastTime = File.GetLastWriteTime(cur);
                // Age is measured from now back to the last write: with nDays 30, a file last
                // written 31 days ago is deleted, one written exactly 30 days ago is kept.
                if (DateTime.Now - lastTime <= delay)
                    continue;

                File.Delete(cur);
                ++ret;
            }
            Mouse.OverrideCursor = forward;

            return ret;
        }

        void PurgeFilesCmd(object arg)
        {
            // The bool-returning PurgeFiles overload is handed to the base class Execute.
            Execute(new CmdRBool(PurgeFiles));
        }
    }

}
