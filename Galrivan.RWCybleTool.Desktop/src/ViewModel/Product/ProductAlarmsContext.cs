/*
 * Keeps a bindable list of alarms for one product. UpdateAlarmList fetches the alarm types for a
 * cyble and only stores them. UpdateExternal records the given miu text, rebuilds AlarmList from
 * the stored types and raises PropertyChanged, so alarms fetched after the last UpdateExternal
 * stay hidden until it is called again.
 */
namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using Galrivan.RWCybleTool.Desktop.Alarms;
    using Galrivan.RWCybleTool.Utils.Alarm;
    using Galrivan.RWCybleTool.Utils.Cyble;

    internal class ProductAlarmsContext : INotifyPropertyChanged
    {
        #region Properties

        #region Alarm

        private const string AlarmListKey = "AlarmList";
        /// <summary>
        /// Alarm types from the last UpdateAlarmList call; null until then, and a null or empty
        /// value leaves AlarmList empty.
        /// </summary>
        private IEnumerable<EAlarmType> alarms = null;

        public IList<Alarm> AlarmList { get; private set; }

        public string Miu { get; private set; }
        #endregion

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public ProductAlarmsContext()
        {
            this.AlarmList = new ObservableCollection<Alarm>();
        }

        internal void UpdateAlarmList(ICyble cyble)
        {
            // Stores the result only; AlarmList keeps its old items until Update runs.
            this.alarms = CybleManager.Cyblealarms(cyble.Id);
        }

        public void UpdateExternal(string miu)
        {
            this.Miu = miu;
            this.Update();
        }
        
        private void Update()
        {
            this.InitializeAlarmList();
            this.FirePropertyChanged(AlarmListKey);
        }
        
        private void InitializeAlarmList()
        {
            // Cleared before the empty check, so a null or empty result replaces stale items with
            // an empty list rather than keeping them.
            this.AlarmList.Clear();

            if ((this.alarms == null) || (this.alarms.Any() == false))
            {
                return;
            }

            foreach (var item in this.alarms)
            {
                this.AlarmList.Add(new Alarm(item));
            }
        }

       
        private void FirePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
