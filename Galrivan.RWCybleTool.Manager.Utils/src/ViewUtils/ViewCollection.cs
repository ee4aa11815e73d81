using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Galrivan.RWCybleTool.Manager.Utils.ViewUtils
{
    /// <summary>
    /// Collection shown in a view, which also tells the view, through PropertyChanged, when it is
    /// being set and when its values must be taken back from the view: the view answers a
    /// RequestUpdate with Updating, copies its values, then Updated.
    /// </summary>
    public class ViewCollection<T> : ObservableCollection<T>, IViewCollection
    {
        private const string RequestUpdateProperty = "RequestUpdate";
        private const string UpdateProperty = "Update";
        private const string SetProperty = "Set";

        private bool updating;

        /// <summary>
        /// Set by the view when its values could not be taken back
        /// </summary>
        public bool ErrorUpdate { get; set; }

        /// <summary>
        /// True while the collection is being filled, between Setting and Set
        /// </summary>
        public bool IsSetting { get; private set; }

        public bool IsRequestUpdate(string property)
        {
            return property == RequestUpdateProperty;
        }

        public bool IsUpdate(string property)
        {
            return property == UpdateProperty;
        }

        public bool IsSet(string property)
        {
            return property == SetProperty;
        }

        public bool IsUpdating()
        {
            return updating;
        }

        public void Updating()
        {
            updating = true;
        }

        public void Updated()
        {
            updating = false;
            OnPropertyChanged(new PropertyChangedEventArgs(UpdateProperty));
        }

        /// <summary>
        /// Asks the view for its values.
        /// </summary>
        public void RequestUpdate()
        {
            ErrorUpdate = false;
            OnPropertyChanged(new PropertyChangedEventArgs(RequestUpdateProperty));
        }

        public void Setting()
        {
            IsSetting = true;
        }

        public void Set()
        {
            IsSetting = false;
            OnPropertyChanged(new PropertyChangedEventArgs(SetProperty));
        }

        /// <summary>
        /// Orders the items by their text.
        /// </summary>
        public void Sort()
        {
            var sorted = this.OrderBy(item => item.ToString()).ToList();
            for (var index = 0; index < sorted.Count; index++)
            {
                Move(IndexOf(sorted[index]), index);
            }
        }
    }
}
