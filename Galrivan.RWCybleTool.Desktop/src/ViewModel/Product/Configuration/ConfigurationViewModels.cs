using System.Collections.Generic;
using System.Linq;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.Desktop.View.ProductsViews.Configuration;
using Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components;
using Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components.Commun;
using Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components.Intelis;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Manager.Utils.Template;
using Galrivan.RWCybleTool.MBusWiredManager.Frames;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using FrameManager = Galrivan.RWCybleTool.Desktop.Model.FrameManager;
using UtilsFrameManager = Galrivan.RWCybleTool.Utils.Frames.FrameManager;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration
{
    /// <summary>
    /// What a configuration view shows: the editors of the parameters.
    /// </summary>
    public interface IConfigurationViewModel
    {
        IList<SpecificControlViewModel> Controls { get; }
    }

    /// <summary>
    /// The parameters of the configuration of the meter shown, in the order of the layout.
    /// </summary>
    public class ConfigurationParameterListManager : ParameterListManager
    {
        private string miu;

        public ConfigurationParameterListManager(ProductType product)
            : base(product)
        {
        }

        /// <summary>
        /// A DSMR meter (M-Bus Cyble of the Dutch norms).
        /// </summary>
        public bool IsDsmrCyble
        {
            get
            {
                var cyble = CybleManager.GetCyble(miu);
                return cyble != null && (cyble.Norm == UtilsFrameManager.Norm.Dsmr2 || cyble.Norm == UtilsFrameManager.Norm.Dsmr4);
            }
        }

        public override void CurrentCyble(string miu)
        {
            this.miu = miu;
            base.CurrentCyble(miu);
        }

        /// <summary>
        /// The medium and the gas parameters, which the list shows for gas meters only.
        /// </summary>
        protected override void InitSpecificParameters()
        {
            var config = ManagerFactory.ParametersConfig(ProductType);
            medium = ParametersView.FirstOrDefault(param => config.IsA(param, ParamReference.Medium));
            uncorrected = ParametersView.FirstOrDefault(param => config.IsA(param, ParamReference.Uncorrected));
            pulseX10 = ParametersView.FirstOrDefault(param => config.IsA(param, ParamReference.PulseValuex10));
        }
    }

    /// <summary>
    /// Editors shown by a configuration view.
    /// </summary>
    public class ConfigurationControls : IConfigurationViewModel
    {
        public IList<SpecificControlViewModel> Controls { get; } = new List<SpecificControlViewModel>();
    }

    /// <summary>
    /// The configuration of a family of products: the parameters read from the meter, the editors of
    /// the standard view (the expert view edits every parameter as text), the templates, and the
    /// write followed by its check.
    /// </summary>
    public class ConfigurationViewModel : ConfigurationControls
    {
        private readonly ConfigurationControls expert = new ConfigurationControls();

        protected ConfigurationViewModel(TemplateManager templateManager, ProductType family, params SpecificControlViewModel[] controls)
        {
            TemplateManager = templateManager;
            ParameterListManager = new ConfigurationParameterListManager(family);
            foreach (var control in controls)
            {
                Controls.Add(control);
            }
        }

        public TemplateManager TemplateManager { get; set; }

        public ConfigurationParameterListManager ParameterListManager { get; private set; }

        public IConfigurationViewModel GetViewModel(bool isExpertView)
        {
            return isExpertView ? expert : this;
        }

        public void SelectedMiu(string miu)
        {
            ParameterListManager.CurrentCyble(miu);
        }

        /// <summary>
        /// Reads the configuration; the frame comes back to Initialize.
        /// </summary>
        public void ReadRequest(string miu)
        {
            FrameManager.GetInstance().ReadConfig(miu);
        }

        public void Initialize(string miu, FrameConfigBase config)
        {
            var read = config as ConfigReadFrame;
            if (read != null)
            {
                Fill(miu, read.GetDataParameters(null));
            }
        }

        /// <summary>
        /// Shows the configuration last read from the meter.
        /// </summary>
        public void ShowLastReadConfig(string miu)
        {
            Initialize(miu, FrameManager.GetInstance().CybleFrame(miu, UtilsFrameManager.Frame.ConfigReadFrame) as FrameConfigBase);
        }

        /// <summary>
        /// Shows the parameters of the layout, with their default values.
        /// </summary>
        public void AddParametersAndFillWithDefaultValue(string miu)
        {
            Fill(miu, FrameManager.GetInstance().GetConfigurationParameters());
        }

        private void Fill(string miu, IEnumerable<IDataParameter> parameters)
        {
            ParameterListManager.FilterParameters(parameters.Select(param => new ViewDataParameter(param)).ToList(), miu);
            InitializeControls(miu);
        }

        /// <summary>
        /// Sets the editors from the parameters shown.
        /// </summary>
        private void InitializeControls(string miu)
        {
            var cyble = CybleManager.GetCyble(miu);
            var config = ManagerFactory.ParametersConfig(cyble.ProductType);
            foreach (var control in Controls)
            {
                var param = ParameterListManager.ParametersView.FirstOrDefault(arg => config.IsA(arg, control.Reference));
                if (param != null)
                {
                    control.Initialize(cyble, param);
                }
            }
            expert.Controls.Clear();
            foreach (var param in ParameterListManager.ParametersView)
            {
                var control = new DefaultControlViewModel(config.ToReference(param.Id)) { Label = param.Name };
                control.Initialize(cyble, param);
                expert.Controls.Add(control);
            }
        }

        /// <summary>
        /// Applies the template loaded to the parameters; the editors show its values.
        /// </summary>
        public void Apply(string miu)
        {
            TemplateManager.Apply(ParameterListManager.ParametersView);
            InitializeControls(miu);
        }

        /// <summary>
        /// Saves the changes of the editors as a template.
        /// </summary>
        public void SaveFile(ProductType type)
        {
            TemplateManager.SaveFile(ParameterListManager.ParametersView, type, ApplyControls);
        }

        /// <summary>
        /// Writes what the editors changed, then reads it back to check it.
        /// </summary>
        public void WriteRequest(ICyble miu)
        {
            ApplyControls();
            FrameManager.GetInstance().WriteAndCheckConfig(miu, ParameterListManager.ParametersView.Where(param => param.ToUpdate).Cast<IDataParameter>().ToList());
        }

        public void WriteRequest(string miu)
        {
            WriteRequest(CybleManager.GetCyble(miu));
        }

        public bool CanWriteMiu(string miu)
        {
            return !string.IsNullOrEmpty(miu) && ParameterListManager.ParametersView.Any() && Controls.All(control => control.CanWrite());
        }

        public bool CanSaveFile(string miu)
        {
            return CanWriteMiu(miu);
        }

        private void ApplyControls()
        {
            foreach (var control in Controls.Concat(expert.Controls))
            {
                control.Apply();
            }
        }
    }

    /// <summary>
    /// Intelis meters: leakage, peak flow, time of use, volume thresholds, billing and date.
    /// </summary>
    public class IntelisConfigurationViewModel : ConfigurationViewModel
    {
        public IntelisConfigurationViewModel(TemplateManager templateManager)
            : base(templateManager, ProductType.SoantCyble,
                new MonthlyLeakageControlViewModel(),
                new YearlyLeakageControlViewModel(),
                new PeakThresholdControlViewModel(),
                new TimeOfUseControlViewModel(2, 0),
                new TimeOfUseControlViewModel(2, 1),
                new VolumeThresholdControlViewModel(ParamReference.VolumeAboveThreshold),
                new VolumeThresholdControlViewModel(ParamReference.VolumeBelowThreshold),
                new CustomerBillingControlViewModel(),
                new DateTimeIControlViewModel())
        {
        }
    }

    /// <summary>
    /// Namur Cyble: the customer id, the volume and the pulse weight.
    /// </summary>
    public class NamurConfigurationViewModel : ConfigurationViewModel
    {
        public NamurConfigurationViewModel(TemplateManager templateManager)
            : base(templateManager, ProductType.NamurCyble,
                new DefaultControlViewModel(ParamReference.CustomerId),
                new DefaultControlViewModel(ParamReference.Volume),
                new DefaultControlViewModel(ParamReference.Pulse))
        {
        }

        public void Initialize(string miu)
        {
            ShowLastReadConfig(miu);
        }
    }

    /// <summary>
    /// M-Bus Cyble (ESMR5 and DSMR): every parameter in the grids, the medium and its gas
    /// parameters linked.
    /// </summary>
    public class MBusConfigurationViewModel : ConfigurationViewModel
    {
        public MBusConfigurationViewModel()
            : base(null, ProductType.Esmr5Cyble)
        {
        }

        public ViewElement<string> MiuIdentifying { get; set; }

        public void Update(string miu, FrameConfigBase config)
        {
            Initialize(miu, config);
        }

        public bool CanWriteMiu(string miu, bool expertMode)
        {
            return expertMode && CanWriteMiu(miu);
        }

        /// <summary>
        /// Edits the medium and its gas parameters in the dialog; the list then shows them.
        /// </summary>
        public void UpdateLinkedParameters()
        {
            var config = ManagerFactory.ParametersConfig(ProductType.Esmr5Cyble);
            var medium = ParameterListManager.ParametersView.FirstOrDefault(param => config.IsA(param, ParamReference.Medium));
            if (medium == null)
            {
                return;
            }
            var context = new ConfigurationUpdateContext();
            context.medium.value = int.Parse(medium.Current);
            context.gazCorrected.value = ParameterListManager.IsGasCyble;
            var cyble = CybleManager.GetCyble(FrameManager.GetInstance().CurrentMiu);
            IConfigurationUpdateView view = new ConfigurationUpdateView(context, cyble != null && cyble.Norm == UtilsFrameManager.Norm.MBus1_4);
            view.ShowDialog();
            if (!view.Validated || !context.medium.modified)
            {
                return;
            }
            medium.Update = context.medium.value.ToString();
            medium.ToUpdate = true;
            ParameterListManager.IsGasCyble = context.medium.value == 3;
        }
    }
}
