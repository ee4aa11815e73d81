/*
 * Builds four single-row tables (leakage, backflow, peaks, volume) and two flag histories for one
 * cyble, for a view to bind to. UpdateExternal stores the cyble, then Update hands Clear to
 * DispatcherHelper.Dispatch, sends four FDR requests through the shared FrameManager and reads
 * back the cyble's FDR after each one, and finally raises a change for every list and the
 * thresholds label. In each table the single Record's first Property pairs the legends, and every
 * later Property is one FDR element keyed by its short date. The matching Column arrays index
 * those Properties so each one can become a column.
 */
namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using Galrivan.RWCybleTool.Desktop.Helpers;
    using Galrivan.RWCybleTool.Desktop.Model;
    using Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble;
    using Galrivan.RWCybleTool.Utils.Alarm;
    using Galrivan.RWCybleTool.Utils.Cyble;
    using Galrivan.RWCybleTool.Utils.Frames;
    using static Galrivan.RWCybleTool.Utils.Units;
    using Resources;
    using FrameManager = Galrivan.RWCybleTool.Desktop.Model.FrameManager;

    internal class ProductFdrContext : INotifyPropertyChanged
    {
        #region Properties

        #region Frames

        #region Fdr

        #region LeakageFdr

        /// <summary>
        /// Each key is passed to PropertyChanged as a property name, so it must match the
        /// property's spelling or bound views are not refreshed.
        /// </summary>
        private const string LeakageListKey = "LeakageList";
        private const string LeakageHistoryListKey = "LeakageHistoryList";

        private const string BackflowListKey = "BackflowList";
        private const string BackflowHistoryListKey = "BackflowHistoryList";

        private const string PeaksListKey = "PeaksList";

        private const string VolumeListKey = "VolumeList";

        private const string LeakThresholdsLabelKey = "LeakThresholdsLabel";

        public IList<Record> LeakageList { get; private set; }

        public IList<History> LeakageHistoryList { get; private set; }

        public IList<Record> BackflowList { get; private set; }

        public IList<History> BackflowHistoryList { get; private set; }

        public IList<Record> PeaksList { get; private set; }

        public IList<Record> VolumeList { get; private set; }

        /// <summary>
        /// Replaced with a new array on every InitializeFdrList, one Column per Property of the
        /// single Record, with Index giving that Property's position.
        /// </summary>
        public IEnumerable<Column> LeakageColumns { get; private set; }

        public IEnumerable<Column> BackflowColumns { get; private set; }

        public IEnumerable<Column> PeaksColumns { get; private set; }

        public IEnumerable<Column> VolumeColumns { get; private set; }

        public ICyble Miu { get; private set; }

        /// <summary>
        /// Recomputed on every read from the threshold strings set in InitializeFdrList; before the
        /// first update both are null, which string.Format renders as empty text.
        /// </summary>
        public string LeakThresholdsLabel => string.Format(ResxStrings.LeakageLegend, this.LeakThreshold1, this.LeakThreshold2);

        private string LeakThreshold1 { get; set; }

        private string LeakThreshold2 { get; set; }
        #endregion
        #endregion
        #endregion

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only the lists are created here; Miu and the Column arrays stay null until
        /// UpdateExternal runs.
        /// </summary>
        public ProductFdrContext()
        {
            this.LeakageList = new ObservableCollection<Record>();
            this.LeakageHistoryList = new ObservableCollection<History>();
            this.BackflowHistoryList = new ObservableCollection<History>();
            this.BackflowList = new ObservableCollection<Record>();
            this.PeaksList = new ObservableCollection<Record>();
            this.VolumeList = new ObservableCollection<Record>();
        }
        /// <summary>
        /// miu must not be null, because InitializeFdrList reads Miu.Id for each of the four
        /// requests.
        /// </summary>
        public void UpdateExternal(ICyble miu)
        {
            this.Miu = miu;
            this.Update();
        }

        internal void Clear()
        {
            this.InitializeList();
            this.OnListChanged();
        }

        /// <summary>
        /// The label is notified along with the lists because the thresholds change in the same
        /// rebuild.
        /// </summary>
        private void OnListChanged()
        {
            this.FirePropertyChanged(LeakThresholdsLabelKey);
            this.FirePropertyChanged(LeakageListKey);
            this.FirePropertyChanged(LeakageHistoryListKey);

            this.FirePropertyChanged(BackflowListKey);
            this.FirePropertyChanged(BackflowHistoryListKey);

            this.FirePropertyChanged(PeaksListKey);
            this.FirePropertyChanged(VolumeListKey);
        }

        private void Update()
        {
            // Clear goes through the dispatcher, while the FDR build below runs on the calling
            // thread and empties the lists again itself before adding anything.
            DispatcherHelper.Dispatch(new Action(this.Clear));
            this.InitializeFdrList();
            this.OnListChanged();
        }

        private void InitializeList()
        {
            this.VolumeList.Clear();

            this.LeakageList.Clear();
            this.LeakageHistoryList.Clear();

            this.BackflowList.Clear();
            this.BackflowHistoryList.Clear();

            this.PeaksList.Clear();
        }

        private void InitializeFdrList()
        {
            InitializeList();

            // Each FdrRequest is followed by CybleFdr for the same id, so each pair must stay
            // together and in this order. The casts to Fdr and FdrElement throw
            // InvalidCastException if other implementations come back.
            FrameManager.GetInstance().FdrRequest(this.Miu.Id, FdrType.Leakage);
            IFdr fdr = FrameManager.GetInstance().CybleFdr(this.Miu.Id);
            IList<IFdrElement> elements = fdr.Elements;

            // Kept as strings so LeakThresholdsLabel can format them later.
            object leakThreshold1 = ((Fdr)fdr).LeakageThreshold1;
            object leakThreshold2 = ((Fdr)fdr).LeakageThreshold2;
            this.LeakThreshold1 = leakThreshold1.ToString();
            this.LeakThreshold2 = leakThreshold2.ToString();

            // Both leakage histories share ValidationLeakageFlags and differ only in which flag
            // set they show.
            this.LeakageHistoryList.Add(new History(ResxStrings.FdrLeakageFlagLevel1, ((Fdr)fdr).Level1Flags, ((Fdr)fdr).ValidationLeakageFlags));
            this.LeakageHistoryList.Add(new History(ResxStrings.FdrLeakageFlagLevel2, ((Fdr)fdr).Level2Flags, ((Fdr)fdr).ValidationLeakageFlags));

            // The header Property comes first. For example, an FDR with 3 elements gives a Record
            // with 4 Properties, so LeakageColumns gets indexes 0 to 3.
            var leakageRecord = new Record();
            leakageRecord.Properties.Add(new Property(ResxStrings.FdrLegendDate, ResxStrings.FdrLegendLeakage));

            foreach (var element in elements)
            {
                FdrElement fdrElement = (FdrElement)element;

                leakageRecord.Properties.Add(new Property(fdrElement.Date.ToShortDateString(),
                    String.Format(ResxStrings.FdrLineLeakage, fdrElement.Leakage1, fdrElement.Leakage2)));
            }

            // fdr and elements are reused, so values from the leakage frame are no longer
            // reachable after this point.
            FrameManager.GetInstance().FdrRequest(this.Miu.Id, FdrType.Backflow);
            fdr = FrameManager.GetInstance().CybleFdr(this.Miu.Id);
            elements = fdr.Elements;
            this.BackflowHistoryList.Add(new History(ResxStrings.FdrBackflowFlagTemporary, ((Fdr)fdr).TemporaryFlags, ((Fdr)fdr).ValidationBackflowFlags));
            this.BackflowHistoryList.Add(new History(ResxStrings.FdrBackflowFlagPermanent, ((Fdr)fdr).PermanentFlags, ((Fdr)fdr).ValidationBackflowFlags));
            var backflowRecord = new Record();
            backflowRecord.Properties.Add(new Property(ResxStrings.FdrLegendDate, ResxStrings.FdrLegendBackflow));
            foreach (var element in elements)
            {
                FdrElement fdrElement = (FdrElement)element;

                backflowRecord.Properties.Add(new Property(fdrElement.Date.ToShortDateString(), string.Format(ResxStrings.FdrLineBackflow, fdrElement.BackflowTmp, fdrElement.BackflowPermanent)));
            }

            FrameManager.GetInstance().FdrRequest(this.Miu.Id, FdrType.Peaks);
            fdr = FrameManager.GetInstance().CybleFdr(this.Miu.Id);
            elements = fdr.Elements;
            var peaksRecord = new Record();
            // The peaks legend carries the m3 unit description, and each Value is the element's
            // raw Peak object rather than formatted text.
            peaksRecord.Properties.Add(new Property(ResxStrings.FdrLegendDate, string.Format(ResxStrings.FdrLegendPeaks, EnumDescriptor.Description(VolumeUnits.m3))));
            foreach (var element in elements)
            {
                FdrElement fdrElement = (FdrElement)element;

                peaksRecord.Properties.Add(new Property(fdrElement.Date.ToShortDateString(), fdrElement.Peak));
            }

            FrameManager.GetInstance().FdrRequest(this.Miu.Id, FdrType.Volume);
            fdr = FrameManager.GetInstance().CybleFdr(this.Miu.Id);
            elements = fdr.Elements;
            var volumeRecord = new Record();
            volumeRecord.Properties.Add(new Property(ResxStrings.FdrLegendDate, ResxStrings.FdrLegendVolume));
            foreach (var element in elements)
            {
                FdrElement fdrElement = (FdrElement)element;

                volumeRecord.Properties.Add(new Property(fdrElement.Date.ToShortDateString(), fdrElement.Volume));
            }

            // Records are added only after all four reads finish, so a failure in a later request
            // leaves the tables empty while history entries added earlier remain.
            this.LeakageList.Add(leakageRecord);
            this.BackflowList.Add(backflowRecord);
            this.PeaksList.Add(peaksRecord);
            this.VolumeList.Add(volumeRecord);

            // First() always finds the Record added just above. The Select index becomes
            // Column.Index, matching each Property's position in Properties.
            this.LeakageColumns = this.LeakageList.First().Properties.Select((x, i) => new Column(x.Name, i)).ToArray();
            this.BackflowColumns = this.BackflowList.First().Properties.Select((x, i) => new Column(x.Name, i)).ToArray();
            this.PeaksColumns = this.PeaksList.First().Properties.Select((x, i) => new Column(x.Name, i)).ToArray();
            this.VolumeColumns = this.VolumeList.First().Properties.Select((x, i) => new Column(x.Name, i)).ToArray();
        }

        private void FirePropertyChanged(string name)
        {
            if (PropertyChanged == null)
            {
                return;
            }

            this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// One cell of a Record: Name holds the date or legend used as a column header, and Value
        /// is the bound content.
        /// </summary>
        public class Property
        {
            public Property(string name, object value)
            {
                this.Name = name;
                this.Value = value;
            }

            public string Name { get; private set; }

            public object Value { get; set; }
        }

        public class Column
        {
            public Column(string name, int index)
            {
                this.Name = name;
                this.Index = index;
            }

            public string Name { get; internal set; }

            public int Index { get; internal set; }
        }

        /// <summary>
        /// A row whose Properties collection is created once and never replaced; callers can add to
        /// it directly, as InitializeFdrList does.
        /// </summary>
        public class Record
        {
            private readonly ObservableCollection<Property> properties = new ObservableCollection<Property>();

            /// <summary>
            /// Copies the given properties in order, so passing none produces an empty row.
            /// </summary>
            public Record(params Property[] properties)
            {
                foreach (var item in properties)
                {
                    this.Properties.Add(item);
                }
            }

            public ObservableCollection<Property> Properties
            {
                get { return this.properties; }
            }
        }
    }
}
