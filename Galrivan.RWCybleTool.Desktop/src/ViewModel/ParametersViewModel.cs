/*
 * Routes the configuration commands (apply, load, save, read, write) to one of three
 * family-specific configuration view models, chosen on each call from the product type in
 * ProductTypeContext. All three children share the one TemplateManager built in the constructor,
 * and the M-Bus child also shares MiuIdentifying. The constructor registers Viewer as a
 * FrameManager listener. Config-read frames for the current module are marshalled onto the
 * dispatcher captured at construction and passed to Update, which initializes the matching child.
 * Command bodies run inside Execute or ExecuteNoWait, which turn exceptions into UI messages, and
 * Dispose removes the listener.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Galrivan.Mcn.Utils;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Desktop.Model.Parameter;
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Manager.Utils.Template;
using Galrivan.RWCybleTool.Managers.ParameterMgt;
using Galrivan.RWCybleTool.MBusWiredManager.Frames;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using static Galrivan.RWCybleTool.Utils.Logger;
using FrameManager = Galrivan.RWCybleTool.Desktop.Model.FrameManager;
using FrameType = Galrivan.RWCybleTool.Utils.Frames.FrameManager.Frame;
using ManagerResxStrings = Galrivan.RWCybleTool.Manager.Utils.Resources.ResxStrings;

namespace Galrivan.RWCybleTool.Desktop.ViewModel
{
  public class ParametersViewModel : IDisposable, INotifyPropertyChanged
  {
    /// <summary>
    /// Shared by every child view model and exposed through TemplateManager, so template status,
    /// name and message reflect whichever child last used it.
    /// </summary>
    private readonly TemplateManager templateManager;
    private readonly IntelisConfigurationViewModel intelisConfigurationViewModel;
    private readonly NamurConfigurationViewModel namurConfigurationViewModel;
    private readonly MBusConfigurationViewModel mBusConfigurationViewModel;

    /// <summary>
    /// Passed to each child's GetViewModel to pick the basic or the expert view returned by
    /// ViewModel.
    /// </summary>
    private bool isExpertView;
    /// <summary>
    /// Guards StartService and StopService so the listener is added or removed at most once per
    /// start/stop cycle.
    /// </summary>
    private bool isServiceStarted;

    public ParametersViewModel()
    {
      templateManager = new TemplateManager();
      MiuIdentifying = new ViewElement<string>();
      intelisConfigurationViewModel = new IntelisConfigurationViewModel(templateManager);
      namurConfigurationViewModel = new NamurConfigurationViewModel(templateManager);
      mBusConfigurationViewModel = new MBusConfigurationViewModel
      {
        TemplateManager = templateManager,
        MiuIdentifying = MiuIdentifying
      };
      // A null licence leaves ExpertMode false; only the Expert and Developpement user modes set
      // it true, and it gates CanSaveFile and the M-Bus write check.
      Licence licence = ManagerFactory.License();
      ExpertMode = licence != null && (licence.UserMode == UserModes.Expert || licence.UserMode == UserModes.Developpement);

      // Read is enabled only while a current module id exists; UpdateLinkedParameters goes through
      // ExecuteNoWait, so the wait cursor is not shown for it.
      ApplyCmd = new UICommand(arg => Execute(ResxStrings.Apply, Apply), templateManager.CanApply);
      LoadFileCmd = new UICommand(arg => Execute(ResxStrings.LoadFile, LoadFile));
      SaveFileCmd = new UICommand(arg => Execute(ResxStrings.Save, SaveFile), CanSaveFile);
      ReadCmd = new UICommand(arg => Execute(ResxStrings.Read, ReadRequest), arg => !string.IsNullOrEmpty(CurrentMiu));
      WriteCmd = new UICommand(arg => Execute(ResxStrings.Write, WriteRequest), CanWrite);
      UpdateLinkedParametersCmd = new UICommand(arg => ExecuteNoWait("UpdateLinkedParameters", UpdateLinkedParameters));
      // The dispatcher must be captured before StartService, because a frame arriving while
      // Dispatcher is still null makes ViewerConfigTry return without updating anything.
      Dispatcher = Dispatcher.CurrentDispatcher;
      StartService();
    }
    /// <summary>
    /// Viewer ignores every frame while this is false, and it starts false, so no frame is
    /// processed until a caller enables it.
    /// </summary>
    public bool Enabled { get; set; }

    private Dispatcher Dispatcher { get; set; }
    /// <summary>
    /// Read from the FrameManager singleton on every access, so the value can differ between two
    /// uses inside one method.
    /// </summary>
    private static string CurrentMiu => FrameManager.GetInstance().CurrentMiu;

    /// <summary>
    /// Read from the M-Bus child whatever the current product type is.
    /// </summary>
    public bool IsGasCyble => ((IParameterListManager)mBusConfigurationViewModel.ParameterListManager).IsGasCyble;

    public bool IsDsmrCyble => mBusConfigurationViewModel.ParameterListManager.IsDsmrCyble;

    public TemplateManager TemplateManager => templateManager;

    public bool IsExpertView
    {
      get => isExpertView;
      set
      {
        isExpertView = value;
        OnPropertyChanged(NameOf<ParametersViewModel>.Property(model => model.IsExpertView));
        // ViewModel's getter depends on IsExpertView, so bound views must also be told ViewModel
        // changed or they would keep the old child view.
        OnPropertyChanged(NameOf<ParametersViewModel>.Property(model => model.ViewModel));
      }
    }

    public UICommand ApplyCmd { get; set; }
    public UICommand LoadFileCmd { get; set; }
    public UICommand SaveFileCmd { get; set; }
    public UICommand ReadCmd { get; set; }
    public UICommand WriteCmd { get; set; }
    public UICommand UpdateLinkedParametersCmd { get; set; }
    public bool ExpertMode { get; }

    /// <summary>
    /// Always taken from the M-Bus child's parameter list manager.
    /// </summary>
    public IEnumerable<ViewDataParameter> ParametersList => ((IParameterListManager)mBusConfigurationViewModel.ParameterListManager).ParametersView;

    public ViewElement<string> MiuIdentifying { get; }
    public ViewElement<string> TemplateStatus => templateManager.TemplateStatus;
    public ViewElement<string> TemplateName => templateManager.TemplateName;
    public ViewElement<string> Message => templateManager.TemplateMessage;

    /// <summary>
    /// Swaps in the wait cursor and restores the previous override in finally. A ParameterException
    /// shows a missing-parameter or parameter-error text naming the parameter, an
    /// ApplicationException shows its own message, and anything else shows the error manager's
    /// current error message. Nothing propagates, and the returned empty string carries no result.
    /// </summary>
    private static object Execute(string name, CmdVoid cmd)
    {
      Cursor cursor = Mouse.OverrideCursor;
      try
      {
        Mouse.OverrideCursor = Cursors.Wait;
        cmd();
        Log(Level.Debug, $"GUI {name} Executed");
      }
      catch (ParameterException pe)
      {
        Logger.UIMessage(pe.Error == ParameterException.ErrorCode.Missing
          ? string.Format(ResxStrings.MissingParameter, pe.Name)
          : string.Format(ResxStrings.ErrorParameter, pe.Name),
          ManagerResxStrings.CybleConfiguration, false, false);
        Log(Level.Error, $"Cmd {name} Parameter {pe.Name} Exception {pe.Message}");
      }
      catch (ApplicationException ae)
      {
        Logger.UIMessage(ae.Message, ManagerResxStrings.CybleConfiguration, false, false);
        Log(Level.Error, $"Cmd {name} Exception {ae.Message}");
      }
      catch (Exception e)
      {
        Logger.UIMessage(UtilsFactory.ErrorManager().Message(ErrorLevel.Error), $"{ResxStrings.Error} - {name} ", false, false);
        Log(Level.Debug, $"Parameters {name} Exception {e.Message}");
      }
      finally
      {
        Mouse.OverrideCursor = cursor;
      }
      return "";
    }

    /// <summary>
    /// Same handling as Execute without the cursor change; with no ApplicationException branch,
    /// such exceptions fall into the generic handler and show the error manager's message.
    /// </summary>
    private static object ExecuteNoWait(string name, CmdVoid cmd)
    {
      try
      {
        cmd();
        Log(Level.Debug, $"GUI {name} Executed");
      }
      catch (ParameterException pe)
      {
        Logger.UIMessage(pe.Error == ParameterException.ErrorCode.Missing
          ? string.Format(ResxStrings.MissingParameter, pe.Name)
          : string.Format(ResxStrings.ErrorParameter, pe.Name),
          ManagerResxStrings.CybleConfiguration, false, false);
        Log(Level.Error, $"Cmd {name} Parameter {pe.Name} Exception {pe.Message}");
      }
      catch (Exception e)
      {
        Logger.UIMessage(UtilsFactory.ErrorManager().Message(ErrorLevel.Error), $"{ResxStrings.Error} - {name} ", false, false);
        Log(Level.Debug, $"Parameters {name} Exception {e.Message}");
      }
      return "";
    }

    private delegate void CmdVoid();

    public IConfigurationViewModel ViewModel
    {
      get
      {
        // Only NamurCyble selects the Namur child; every other value, including null and
        // Esmr5Cyble, returns the Intelis child's view.
        if (ProductTypeContext.GetInstance().ProductType == ProductType.NamurCyble) return namurConfigurationViewModel.GetViewModel(IsExpertView);
        return intelisConfigurationViewModel.GetViewModel(IsExpertView);
      }
    }

    /// <summary>
    /// Product types outside the switch do nothing. The Intelis and Namur branches raise ViewModel
    /// changed so the view rebinds after applying, while the M-Bus branch does not.
    /// </summary>
    private void Apply()
    {
      if (ProductTypeContext.GetInstance().ProductType == null) return;
      switch (ProductTypeContext.GetInstance().ProductType)
      {
        case ProductType.RFMCyble:
        case ProductType.SoantCyble:
          intelisConfigurationViewModel.Apply(CurrentMiu);
          OnPropertyChanged(NameOf<ParametersViewModel>.Property(model => model.ViewModel));
          break;
        case ProductType.NamurCyble:
          namurConfigurationViewModel.Apply(CurrentMiu);
          OnPropertyChanged(NameOf<ParametersViewModel>.Property(model => model.ViewModel));
          break;
        case ProductType.Esmr5Cyble:
          mBusConfigurationViewModel.Apply(CurrentMiu);
          break;
      }
    }

    private void LoadFile()
    {
      templateManager.LoadFile();
    }

    private void SaveFile()
    {
      if (ProductTypeContext.GetInstance().ProductType == null) return;
      switch (ProductTypeContext.GetInstance().ProductType)
      {
        case ProductType.RFMCyble:
          // The concrete type is passed because the Intelis child serves both RFMCyble and
          // SoantCyble.
          intelisConfigurationViewModel.SaveFile(ProductType.RFMCyble);
          break;
        case ProductType.SoantCyble:
          intelisConfigurationViewModel.SaveFile(ProductType.SoantCyble);
          break;
        case ProductType.NamurCyble:
          namurConfigurationViewModel.SaveFile(ProductType.NamurCyble);
          break;
        case ProductType.Esmr5Cyble:
          mBusConfigurationViewModel.SaveFile(ProductType.Esmr5Cyble);
          break;
      }
    }

    public void Dispose()
    {
      StopService();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string property)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }

    private void ReadRequest()
    {
      // With no selected module, the waiting state is ended here, since nothing will be read to
      // end it.
      if (string.IsNullOrEmpty(CurrentMiu))
      {
        FrameManager.GetInstance().EndWaiting();
        return;
      }
      try
      {
        ReadRequestTry();
      }
      catch (Exception)
      {
        // Ends waiting before rethrowing, so the UI is not left waiting; Execute then reports the
        // error.
        FrameManager.GetInstance().EndWaiting();
        throw;
      }
    }

    /// <summary>
    /// This switches on the product family of the module, as the other commands do.
    /// </summary>
    private void ReadRequestTry()
    {
      switch (ProductTypeContext.GetInstance().ProductType)
      {
        case ProductType.RFMCyble:
        case ProductType.SoantCyble:
          intelisConfigurationViewModel.ReadRequest(CurrentMiu);
          break;
        case ProductType.NamurCyble:
          namurConfigurationViewModel.ReadRequest(CurrentMiu);
          break;
        case ProductType.Esmr5Cyble:
          // For M-Bus the parameters are first created with default values, then the configuration
          // is read, the last read configuration is shown, and waiting is closed with a
          // non-waiting event.
          mBusConfigurationViewModel.AddParametersAndFillWithDefaultValue(CurrentMiu);
          FrameManager.GetInstance().ReadConfig(CurrentMiu);
          mBusConfigurationViewModel.ShowLastReadConfig(CurrentMiu);
          FrameManager.GetInstance().SendEvent(new EventWaiting(false, null));
          break;
        // A null or unhandled product type reaches this branch, since this method has no null
        // check.
        default:
          FrameManager.GetInstance().EndWaiting();
          break;
      }
      // Runs after every branch, including the default one.
      TemplateManager.TemplateToLoaded();
    }

    private void WriteRequest()
    {
      if (ProductTypeContext.GetInstance().ProductType == null) return;
      // The cyble is looked up before the switch even though the M-Bus branch uses the module id
      // instead.
      ICyble cyble = CybleManager.GetCyble(CurrentMiu);
      switch (ProductTypeContext.GetInstance().ProductType)
      {
        case ProductType.RFMCyble:
        case ProductType.SoantCyble:
          intelisConfigurationViewModel.WriteRequest(cyble);
          break;
        case ProductType.NamurCyble:
          namurConfigurationViewModel.WriteRequest(cyble);
          break;
        case ProductType.Esmr5Cyble:
          mBusConfigurationViewModel.WriteRequest(CurrentMiu);
          break;
      }
    }

    internal void Clear()
    {
    }

    /// <summary>
    /// Reached through Viewer on the dispatcher thread. Each branch initializes the child, then
    /// hands the frame's module id, time stamp and a parameter set to
    /// ParametersControlManager.Control.
    /// </summary>
    private void Update(FrameConfigBase config)
    {
      if (ProductTypeContext.GetInstance().ProductType == null) return;
      switch (ProductTypeContext.GetInstance().ProductType)
      {
        case ProductType.RFMCyble:
          intelisConfigurationViewModel.Initialize(CurrentMiu, config);
          OnPropertyChanged(NameOf<ParametersViewModel>.Property(model => model.ViewModel));
          // RFM parameters come from the child's view after Initialize.
          ParametersControlManager.GetInstance().Control(config.MiuId, config.TimeStamp, intelisConfigurationViewModel.ParameterListManager.ParametersView);
          break;
        case ProductType.SoantCyble:
          intelisConfigurationViewModel.Initialize(CurrentMiu, config);
          OnPropertyChanged(NameOf<ParametersViewModel>.Property(model => model.ViewModel));
          ConfigReadFrame readFrame = config as ConfigReadFrame;
          // Soant parameters are taken straight from the received frame rather than from the
          // child.
          ParametersControlManager.GetInstance().Control(config.MiuId, config.TimeStamp, readFrame.GetDataParameters(null));
          break;
        case ProductType.NamurCyble:
          // Unlike the Intelis branches, the Namur child is initialized without the received
          // config.
          namurConfigurationViewModel.Initialize(CurrentMiu);
          OnPropertyChanged(NameOf<ParametersViewModel>.Property(model => model.ViewModel));
          ParametersControlManager.GetInstance().Control(config.MiuId, config.TimeStamp, namurConfigurationViewModel.ParameterListManager.ParametersView);
          break;
        case ProductType.Esmr5Cyble:
          mBusConfigurationViewModel.Update(CurrentMiu, config);
          break;
      }
    }

    private void UpdateLinkedParameters()
    {
      mBusConfigurationViewModel.UpdateLinkedParameters();
    }

    private bool CanWrite(object obj)
    {
      if (ProductTypeContext.GetInstance().ProductType == null) return false;
      switch (ProductTypeContext.GetInstance().ProductType)
      {
        case ProductType.RFMCyble:
        case ProductType.SoantCyble:
          return intelisConfigurationViewModel.CanWriteMiu(CurrentMiu);
        case ProductType.NamurCyble:
          return namurConfigurationViewModel.CanWriteMiu(CurrentMiu);
        case ProductType.Esmr5Cyble:
          // Only the M-Bus check also receives the licence-based ExpertMode.
          return mBusConfigurationViewModel.CanWriteMiu(CurrentMiu, ExpertMode);
      }
      return false;
    }

    private bool CanSaveFile(object obj)
    {
      // Saving requires expert mode before any per-family check.
      if (ProductTypeContext.GetInstance().ProductType == null || !ExpertMode) return false;
      switch (ProductTypeContext.GetInstance().ProductType)
      {
        case ProductType.RFMCyble:
        case ProductType.SoantCyble:
          // For the Intelis family the save check uses the same rule as writing.
          return intelisConfigurationViewModel.CanWriteMiu(CurrentMiu);
        case ProductType.NamurCyble:
          return namurConfigurationViewModel.CanSaveFile(CurrentMiu);
        case ProductType.Esmr5Cyble:
          return mBusConfigurationViewModel.CanSaveFile(CurrentMiu);
      }
      return false;
    }

    internal void StartService()
    {
      // Idempotent, so a second call does not register Viewer twice.
      if (isServiceStarted) return;
      FrameManager.GetInstance().AddListener(Viewer);
      isServiceStarted = true;
    }

    internal void StopService()
    {
      // Dispose relies on this, and a second Dispose or a stop without a start does nothing.
      if (!isServiceStarted) return;
      FrameManager.GetInstance().RemoveListener(Viewer);
      isServiceStarted = false;
    }

    internal void SelectedMiu(string miu)
    {
      if (ProductTypeContext.GetInstance().ProductType == null) return;
      switch (ProductTypeContext.GetInstance().ProductType)
      {
        case ProductType.RFMCyble:
        case ProductType.SoantCyble:
        // WAN_RPT_1_XN is routed to the Intelis child here, though no other method handles that
        // type.
        case ProductType.WAN_RPT_1_XN:
          intelisConfigurationViewModel.SelectedMiu(miu);
          break;
        case ProductType.NamurCyble:
          namurConfigurationViewModel.SelectedMiu(miu);
          break;
        case ProductType.Esmr5Cyble:
          mBusConfigurationViewModel.SelectedMiu(miu);
          break;
      }
      // Blocks the calling thread for 50 ms after forwarding the selection.
      System.Threading.Thread.Sleep(50);
    }

    /// <summary>
    /// Null frames and frames that are not FrameBase leave miuIdentifying unchanged; otherwise its
    /// value becomes the header text FrameManager builds from the frame.
    /// </summary>
    public static void CybleInfo(IFrame frame, ViewElement<string> miuIdentifying)
    {
      if (frame == null) return;
      if (!(frame is FrameBase frameBase)) return;
      miuIdentifying.Value = FrameManager.GetInstance().CybleHeaderInfo(frameBase);
    }

    /// <summary>
    /// Non-config frames from the current module only refresh the identifying text. Config-read
    /// frames go on to ViewerConfig when they come from the current module or when no module is
    /// selected. For example, with current module "A", a config read from "B" is dropped; with no
    /// current module it is accepted.
    /// </summary>
    private void Viewer(IFrame frame)
    {
      if (!Enabled) return;
      // If CurrentMiu is null, Equals returns false, so no identifying text is updated.
      if (frame.MiuId.Equals(CurrentMiu) && frame.Frame != FrameType.ConfigReadFrame) CybleInfo(frame, MiuIdentifying);
      if (frame.Frame != FrameType.ConfigReadFrame) return;
      if (!string.IsNullOrEmpty(CurrentMiu) && !frame.MiuId.Equals(CurrentMiu)) return;
      if (frame is FrameConfigBase config) ViewerConfig(config);
    }

    /// <summary>
    /// Exceptions are logged and swallowed so the listener never throws back to its caller.
    /// </summary>
    private void ViewerConfig(FrameConfigBase config)
    {
      try
      {
        ViewerConfigTry(config);
      }
      catch (Exception e)
      {
        Log(Level.Error, "->Viewer Error " + e.Message);
      }
    }

    private void ViewerConfigTry(FrameConfigBase config)
    {
      if (Dispatcher == null) return;
      // On the dispatcher thread Update runs directly; from another thread Invoke runs it
      // synchronously, blocking the frame thread until Update completes.
      if (Dispatcher.CheckAccess())
      {
        Update(config);
        return;
      }
      Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { Update(config); }));
    }

    private static void Log(Level level, string msg)
    {
      // Every entry is prefixed with "ParametersView", and nothing is logged when Logger.Instance
      // is null.
      Logger.Instance?.Log(Module.Desktop, level, "ParametersView " + msg);
    }
  }
}
