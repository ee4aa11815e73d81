/*
 * Wraps a data parameter for UI binding. Each setter that changes Name, Value, Length, Update,
 * ToUpdate, ReadOnly or UpdateOnly raises PropertyChanged with that property's name. SendUpdate is
 * how a pending edit enters. A non-blank edit is stored in Update, and ToUpdate records whether it
 * differs ordinally from Value. A blank edit clears any pending state instead.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Galrivan.Mcn.Utils.UserAuthentification;
using Galrivan.Mcn.Utils;

namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public class ViewDataParameter : DataParameter, INotifyPropertyChanged, IViewDataParameter
    {

        private bool readOnly;
        private bool updateOnly;

        #region Properties
        public bool IsInError { get; set; }


        /// <summary>
        /// Setting Length goes through SetLength so every assignment also raises a change event.
        /// </summary>
        public override int? Length
        {
            get => base.Length;
            set => SetLength(value);
        }

        /// <summary>
        /// IsEnabled is computed from ReadOnly, so this setter raises both names to keep bindings
        /// on IsEnabled current.
        /// </summary>
        public bool ReadOnly
        {
            get => readOnly;
            set
            {
                readOnly = value;
                OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.ReadOnly));
                OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.IsEnabled));
            }
        }

        public bool UpdateOnly
        {
            get => updateOnly;
            set
            {
                updateOnly = value;
                OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.UpdateOnly));
            }
        }

        public bool IsEnabled
        {
            get { return !ReadOnly; }
        }




        #endregion

        #region Constructors
        public ViewDataParameter(IDataParameter param) : base(param)
        {
            NotifyUpdate();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes base.ToUpdate and base.Update directly, so no Update or ToUpdate change events
        /// are raised here; only the ReadOnly setter notifies, for ReadOnly and IsEnabled.
        /// </summary>
        public virtual void Reset()
        {
            Value = string.Empty;
            base.ToUpdate = false;
            base.Update = null;
            ReadOnly = false;
        }

        /// <summary>
        /// Hides the base member with "new": assignments made through a DataParameter-typed
        /// reference reach base.Update and raise no event.
        /// </summary>
        public new string Update
        {
            get => base.Update;
            set
            {
                base.Update = value;
                OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.Update));
            }
        }

        public new bool ToUpdate
        {
            get => base.ToUpdate;
            set
            {
                base.ToUpdate = value;
                OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.ToUpdate));
            }
        }

        public void SetName(string value)
        {
            Name = value;
            OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.Name));
        }

        public override void SetValue(string value)
        {
            base.SetValue(value);
            OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.Value));
        }

        private void SetLength(int? value)
        {
            base.Length = value;
            OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.Length));
        }


        /// <summary>
        /// Null, empty or whitespace-only input clears pending state. Otherwise, for example, Value
        /// "12" with update "12" gives ToUpdate false, and update "13" gives true.
        /// </summary>
        public void SendUpdate(string update)
        {
            if (string.IsNullOrWhiteSpace(update))
            {
                SendUpdateEmpty();
                return;
            }

            Update = update;
            ToUpdate = IsModified();
        }

        /// <summary>
        /// Ordinal comparison is case-sensitive, so "abc" against "ABC" counts as modified; two
        /// nulls compare equal and count as unmodified.
        /// </summary>
        public virtual bool IsModified()
        {
            return string.CompareOrdinal(Value, Update) != 0;
        }

        private void SendUpdateEmpty()
        {
            // The flag is captured before it is cleared, because the test below still needs its
            // earlier state.
            var toUpdateState = this.ToUpdate;
            if (this.ToUpdate)
            {
                this.ToUpdate = false;
            }

            // Update is reset when it holds text or when a pending flag was set, so a flagged null
            // Update becomes string.Empty. When nothing was pending, no event is raised.
            if (!string.IsNullOrEmpty(this.Update) | toUpdateState)
            {
                this.Update = string.Empty;
            }
        }

        /// <summary>
        /// Copies the source's pending state as is, without comparing it against this parameter's
        /// own Value.
        /// </summary>
        public void SetUpdate(ViewDataParameter source)
        {
            Update = source.Update;
            ToUpdate = source.ToUpdate;
        }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Unlike the private overload, this raises the event with the given object as the sender
        /// instead of this instance.
        /// </summary>
        public void OnPropertyChanged(string property, object value)
        {
            if (PropertyChanged == null) return;
            PropertyChanged(value, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Lets listeners tell changes to Value, ToUpdate or Update apart from changes to other
        /// properties such as Name, Length or ReadOnly.
        /// </summary>
        public static bool IsValueProperty(string property)
        {
            return string.CompareOrdinal(property, NameOf<ViewDataParameter>.Property(model => model.Value)) == 0 ||
                   string.CompareOrdinal(property, NameOf<ViewDataParameter>.Property(model => model.ToUpdate)) == 0 ||
                   string.CompareOrdinal(property, NameOf<ViewDataParameter>.Property(model => model.Update)) == 0;
        }
        #endregion

        private void NotifyUpdate()
        {
            OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.Name));
            OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.Value));
            OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.ToUpdate));
            OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.Update));
            OnPropertyChanged(NameOf<ViewDataParameter>.Property(model => model.Length));
        }
    }
}
