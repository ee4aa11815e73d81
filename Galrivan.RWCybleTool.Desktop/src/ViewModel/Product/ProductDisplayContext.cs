/*
 * Reads and writes the display block of a meter. Its first byte holds the volume unit, and each
 * bit of its second byte lights one alarm icon. Initialize picks the meter shown and
 * InitializeAlarmDisplay makes one entry per icon. Read and Write then exchange that one block
 * through the frame manager, and both set Display.VolumeUnit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Desktop.Alarms;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.MBusWiredManager.Frames;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble.Parameters;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Parameters;
using Reference = Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler.ConfigParserHandler.InteliswMBusConfigParser.Reference;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product
{
    /// <summary>
    /// An alarm icon of the display, shown or not.
    /// </summary>
    public class AlarmDisplay
    {
        public AlarmDisplay(EAlarmIconType icon)
        {
            Icon = icon;
            Alarm = new Alarm(icon);
            IsShown = new ViewElement<bool>();
        }

        public EAlarmIconType Icon { get; private set; }

        public Alarm Alarm { get; private set; }

        public ViewElement<bool> IsShown { get; private set; }
    }

    /// <summary>
    /// The display of an Intelis meter: the volume unit it shows and the alarm icons it lights.
    /// </summary>
    public class ProductDisplayContext : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The only block read or written here, so nothing else of the configuration is touched.
        /// </summary>
        private static readonly List<byte> DisplayBlock = new List<byte> { (byte)Reference.DISPLAY };

        private ICyble miu;

        public ProductDisplayContext()
        {
            VolumeUnit = new ViewElement<EnumVolumeUnit> { ValueList = Enum.GetValues(typeof(EnumVolumeUnit)).Cast<EnumVolumeUnit>().ToList() };
            Alarms = new List<AlarmDisplay>();
            ReadCmd = new UICommand(arg => Read());
            WriteCmd = new UICommand(arg => Write(), arg => miu != null);
        }

        public bool Enabled { get; set; }

        public UICommand ReadCmd { get; private set; }

        public UICommand WriteCmd { get; private set; }

        public ViewElement<EnumVolumeUnit> VolumeUnit { get; private set; }

        public IList<AlarmDisplay> Alarms { get; private set; }

        /// <summary>
        /// Works on the meter shown.
        /// </summary>
        public void Initialize()
        {
            // Taken once here, so Read and Write keep working on this meter until the next
            // Initialize or Clear.
            miu = CybleManager.GetCyble(FrameManager.GetInstance().CurrentMiu);
        }

        public void InitializeAlarmDisplay()
        {
            // Replaces the list with new entries, all hidden, so any shown state set before is
            // lost. The change is announced because the list object itself is new.
            Alarms = Enum.GetValues(typeof(EAlarmIconType)).Cast<EAlarmIconType>().Select(icon => new AlarmDisplay(icon)).ToList();
            OnPropertyChanged(nameof(Alarms));
        }

        public void Clear()
        {
            miu = null;
        }

        private void Read()
        {
            // Single expects exactly one parameter back for the one block asked, and throws
            // otherwise. Converter turns its value into the bytes read below.
            var display = Utils.Utils.Converter(FrameManager.GetInstance().ReadBlocksFrame(miu, DisplayBlock).Single().Value);
            VolumeUnit.Value = (EnumVolumeUnit)display[0];
            Display.VolumeUnit = VolumeUnit.Value;
            foreach (var alarm in Alarms)
            {
                // Icon number n is lit when bit n of the second byte is set: a byte of 5 (binary
                // 101) lights icons 0 and 2.
                alarm.IsShown.Value = (display[1] & (1 << (int)alarm.Icon)) != 0;
            }
        }

        private void Write()
        {
            // Each icon appears once, so adding their bits gives the same result as or-ing them:
            // icons 0 and 2 give 1 + 4 = 5.
            int shown = Alarms.Where(alarm => alarm.IsShown.Value).Sum(alarm => 1 << (int)alarm.Icon);
            // A copy of the block's configuration parameter carries the two bytes in the order
            // Read expects, unit then icon bits, and is marked to be written.
            var param = new DataParameter(FrameManager.GetInstance().GetConfigurationParameters(DisplayBlock).Single())
            {
                Update = Utils.Utils.Converter(new[] { (byte)VolumeUnit.Value, (byte)shown }),
                ToUpdate = true
            };
            FrameManager.GetInstance().WriteConfig(miu, new WriteConfigParameters(new List<IDataParameter> { param }, DisplayBlock));
            Display.VolumeUnit = VolumeUnit.Value;
        }
    }
}
