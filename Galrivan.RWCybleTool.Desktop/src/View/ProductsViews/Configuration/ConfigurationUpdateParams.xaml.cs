/*
 * Edits the M-Bus medium and two gas options, gas correction and pulse x10, held in a
 * ConfigurationUpdateContext. The constructor fills the medium combo with non-blank medium names
 * and records which medium key each combo index stands for. SetContext must be called first,
 * because later selection changes and UpdateContext both read the stored context. Medium key 3
 * counts as gas. Choosing or leaving it resets the gas check boxes. UpdateContext writes the combo
 * and check box states back into the context and returns it.
 */
using Galrivan.ClientControl;
using Galrivan.Mcn.Utils;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.Desktop.ViewModel;
using Galrivan.RWCybleTool.Manager.Utils.Resources;
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.Parameters;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Galrivan.RWCybleTool.Desktop.View.ProductsViews.Configuration
{
    /// <summary>
    /// Logique d'interaction pour ConfigurationUpdateParams.xaml
    /// </summary>
    public partial class ConfigurationUpdateParams : UserControl, INotifyPropertyChanged
    {
        #region member variables
        /// <summary>
        /// Maps combo index to medium key, counting only non-blank names. For example, if key 1 has
        /// a blank name, keys 0, 2 and 3 appear at indices 0, 1 and 2.
        /// </summary>
        private readonly Dictionary<int, int> keys;
        private ConfigurationUpdateContext ctx;
        private readonly Dictionary<int, string> mediums;
        /// <summary>
        /// When true, the gas options stay disabled whatever the medium.
        /// </summary>
        private bool isMBus14;
        #endregion member variables

        #region Properties

        /// <summary>
        /// Set only by the IsGas setter, which raises its change notification by hand.
        /// </summary>
        public bool EnableGazParam { get; set; }

        private bool isGas;

        /// <summary>
        /// Public property: Is the current medium gas ?
        /// Only change context in Hardware
        /// </summary>
        public bool IsGas
        {
            get
            {
                return isGas;
            }
            set
            {
                if (isGas != value)
                {
                    isGas = value;
                    if (isGas)
                    {
                        // Moving to gas from a context whose stored medium is not gas gives
                        // defaults of uncorrected with pulse x10 on. A context already on gas gets
                        // its stored values back.
                        if (ctx.medium.value != 3)
                        {
                            corrected.IsChecked = false;
                            pulsex10.IsChecked = true;
                        }
                        else
                        {
                            corrected.IsChecked = ctx.gazCorrected.value;
                            pulsex10.IsChecked = ctx.gazPulseX10.value;
                        }
                    }
                    else
                    {
                        corrected.IsChecked = false;
                        pulsex10.IsChecked = false;
                    }
                    EnableGazParam = !isMBus14 && isGas;
                    OnPropertyChanged(NameOf<ConfigurationUpdateParams>.Property(model => model.EnableGazParam));
                }
            }
        }

        private void UpdateIsGas()
        {
            // Needs a selected index that has an entry in keys; index -1 has none.
            IsGas = keys[medium.SelectedIndex] == 3;
        }
        #endregion Properties

        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationUpdateParams()
        {
            InitializeComponent();
            // Init mediums configuration combo
            var converter = MediumConverter.Converter();
            mediums = converter.MediumList();
            keys = new Dictionary<int, int>();
            int value = 0;
            foreach (var key in mediums.Keys)
            {
                // Blank names are skipped, so they get no combo item and no index in keys.
                if (!string.IsNullOrWhiteSpace(mediums[key]))
                {
                    medium.Items.Add(mediums[key]);
                    keys[value++] = key;
                }
            }
            medium.SelectionChanged += medium_SelectionChanged;
        }

        private void medium_SelectionChanged(object o, SelectionChangedEventArgs eventArgs)
        {
            UpdateIsGas();
        }

        /// <summary>
        /// Sets the M-Bus medium and gaz configuration parameters
        /// </summary>
        /// <param name="ctx">Configuration context</param>
        /// <param name="isMBus14">Flag specifying if medium can be updated</param>
        public void SetContext(ConfigurationUpdateContext ctx, bool isMBus14)
        {
            // isMBus14 and ctx are stored first because selecting the medium below fires
            // SelectionChanged, and the IsGas setter reads both fields.
            this.isMBus14 = isMBus14;
            this.ctx = ctx;
            // The medium is selected by its display name. The key must exist in mediums.
            medium.SelectedValue = mediums[ctx.medium.value];
            // The check boxes are set after the selection because the IsGas setter may have
            // overwritten them while handling that selection change.
            corrected.IsChecked = ctx.gazCorrected.value;
            pulsex10.IsChecked = ctx.gazPulseX10.value;
        }

        /// <summary>
        /// Returns an update configuration context 
        /// </summary>
        /// <returns>Update context</returns>
        public ConfigurationUpdateContext UpdateContext()
        {
            // The combo index is converted back to a medium key. An unset (null) check box state
            // counts as false.
            ctx.medium.UpdateStatus(keys[medium.SelectedIndex]);
            ctx.gazCorrected.UpdateStatus(corrected.IsChecked.HasValue && corrected.IsChecked.Value);
            ctx.gazPulseX10.UpdateStatus(pulsex10.IsChecked.HasValue && pulsex10.IsChecked.Value);
            // Returns the same context object that SetContext received.
            return ctx;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
