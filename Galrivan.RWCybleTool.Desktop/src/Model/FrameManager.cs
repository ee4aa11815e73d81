/*
 * Presents one shared desktop-side front for a wired frame manager: commands from the UI are
 * forwarded to the wrapped manager, and frames and events coming back are passed on to
 * subscribers. GetInstance builds the manager lazily, encoding the assembly version into bytes;
 * InitInstance instead takes a manager from the caller. Frame listeners and general event
 * listeners are kept apart, and each received frame reaches both groups. Most operations share one
 * pattern: log, check the manager, forward, then raise EventWaiting(false) in a finally block so
 * the waiting state is cleared even when the call throws. Some features exist only when the
 * manager is a WiredFrameManager and are skipped otherwise.
 */
using Galrivan.RWCybleTool.Managers.ParameterMgt;
using Galrivan.RWCybleTool.Managers.ProductLoading;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Frames.Scanning;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.MBusWiredManager;
using Galrivan.RWCybleTool.MBusWiredManager.Export.CsvProductData.Helpers;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble.Parameters;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler.CustomerParameterParserHandler;
using Galrivan.RWCybleTool.MBusWiredManager.Scanning;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Frames.Helpers;
using static Galrivan.RWCybleTool.Utils.Logger;
using Galrivan.RWCybleTool.Utils.MBus;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Desktop.Model.Parameter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Galrivan.RWCybleTool.Desktop.Model
{
	internal class FrameManager : IFrameManager, IEventSender
	{
		/// <summary>
		/// Signature for general event listeners; EventFrame, EventSelectedMiu and EventWaiting all
		/// go through this channel.
		/// </summary>
		public delegate void EventReceived(EventArgs e);

		public delegate void FrameReceived(IFrame frame);

		public delegate void SelectedFrameTypeChanged();

		private static FrameManager instance = null;

		/// <summary>
		/// Every operation forwards to this manager; its runtime type decides whether wired-only
		/// features run.
		/// </summary>
		private readonly Galrivan.RWCybleTool.Utils.Frames.FrameManager manager;

		private event EventReceived eventListeners;

		private event FrameReceived listeners;

		private event SelectedFrameTypeChanged selectedFrameType;

		/// <summary>
		/// Backing field for SelectedFrameTypes, so the setter can notify listeners after storing
		/// the value.
		/// </summary>
		private IEnumerable<Galrivan.RWCybleTool.Utils.Frames.FrameManager.Frame> listSelectedFrameTypes;

		private FrameManager(WiredFrameManager frameManager)
		{
			Log(Logger.Level.DEV, "FrameManager->Constructor");
			// Both entry paths (GetInstance via Init, and InitInstance with a caller's manager)
			// reach this constructor, so the factory is checked again here before anything uses
			// it.
			if (!ManagerFactory.IsInitialized)
			{
				ManagerFactory.Init(new ManagerFactoryImpl(false));
			}
			try
			{
				SelectedMius = new List<string>();
				manager = frameManager;
				// Registering this object as the event sender lets ParametersControlManager raise
				// events through SendEvent to the same listeners as frames.
				ParametersControlManager.GetInstance().EventSender = this;
				Thread.Sleep(100);
				manager.AddListener(Received);
			}
			catch (Exception ex)
			{
				// Exceptions are logged and swallowed, so construction never fails; any step after
				// the failing one, such as the listener subscription, is then skipped.
				Logger.ErrorSend("Desktop.Model.FrameManager " + ex.Message);
			}
		}

		/// <summary>
		/// Creates the wired manager from the license serial number and an 8-byte version built
		/// from the executing assembly.
		/// </summary>
		private static WiredFrameManager Init()
		{
			if (!ManagerFactory.IsInitialized)
			{
				ManagerFactory.Init(new ManagerFactoryImpl(false));
			}
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			byte[] version2 = new byte[8]
			{
				(byte)((65280u & (uint)version.Major) >> 8),
				(byte)version.Major,
				(byte)((65280u & (uint)version.Minor) >> 8),
				(byte)version.Minor,
				(byte)((65280u & (uint)version.Build) >> 8),
				(byte)version.Build,
				(byte)((65280u & (uint)version.Revision) >> 8),
				(byte)version.Revision
			};
			return new WiredFrameManager(ManagerFactory.License().SerialNumber, version2);
		}

		private static void Log(Logger.Level level, string msg)
		{
			string msg2 = "Model.FrameManager " + msg;
			Logger.LogTry(Logger.Module.DESKTOP_INTERFACE, level, msg2);
		}

		/// <summary>
		/// Created on first call and reused afterwards; InitInstance can replace it.
		/// </summary>
		public static FrameManager GetInstance()
		{
			if (instance == null)
			{
				Log(Logger.Level.DEV, "FrameManager->Constructor static - new FrameManager");
				instance = new FrameManager(Init());
			}
			return instance;
		}

		/// <summary>
		/// Replaces any existing instance, and listeners registered on the old one are not carried
		/// over.
		/// </summary>
		internal static void InitInstance(WiredFrameManager frameManager)
		{
			instance = new FrameManager(frameManager);
		}

		public void AddListener(EventReceived listener)
		{
			eventListeners += listener;
		}

		public void RemoveListener(EventReceived listener)
		{
			if (eventListeners != null)
			{
				eventListeners -= listener;
			}
		}

		/// <summary>
		/// Fans one event out to every registered general listener; a null check avoids invoking an
		/// empty event.
		/// </summary>
		private void Received(EventArgs e)
		{
			if (eventListeners != null)
			{
				eventListeners(e);
			}
		}

		/// <summary>
		/// IEventSender entry point; it and Send both end in the same listener fan-out.
		/// </summary>
		public void SendEvent(EventArgs e)
		{
			Send(e);
		}

		public void Send(EventArgs e)
		{
			Received(e);
		}

		public void AddListener(FrameReceived listener)
		{
			listeners = (FrameReceived)Delegate.Combine(listeners, listener);
		}

		public void RemoveListener(FrameReceived listener)
		{
			listeners = (FrameReceived)Delegate.Remove(listeners, listener);
		}

		/// <summary>
		/// Frame listeners run first, then the frame is wrapped in an EventFrame for general
		/// listeners, so a subscriber to both channels sees each frame twice.
		/// </summary>
		private void Received(IFrame frame)
		{
			if (listeners != null)
			{
				listeners(frame);
			}
			Received(new EventFrame(frame));
		}

		private void ReceivedSelectedMiu(string miu)
		{
			Received(new EventSelectedMiu(miu));
		}

		public void AddSelectedFrameType(SelectedFrameTypeChanged listern)
		{
			selectedFrameType = (SelectedFrameTypeChanged)Delegate.Combine(selectedFrameType, listern);
		}

		public void RemoveSelectedFrameType(SelectedFrameTypeChanged listern)
		{
			selectedFrameType = (SelectedFrameTypeChanged)Delegate.Remove(selectedFrameType, listern);
		}

		private void ReceivedSelectedFrameType()
		{
			if (selectedFrameType != null)
			{
				selectedFrameType();
			}
		}

		/// <summary>
		/// Static helper that splits a frame into display text, elements and alarms; the out values
		/// are never null. For a FrameBase the info reads "miu-manufacturer type-timestamp" and
		/// alarms is a fresh copy of PendingAlarms. Any other frame gets a fixed error text and
		/// empty lists.
		/// </summary>
		public static void FrameDatas(IFrame frame, out IList<string> list, out IList<EAlarmType> alarms, out string info)
		{
			if (frame is FrameBase)
			{
				info = $"{frame.MiuId}-{(frame as FrameBase).Manufacturer} {frame.Type}-{frame.TimeStamp}";
				list = frame.GetElements();
				alarms = (((FrameBase)frame).PendingAlarms.Any() ? new List<EAlarmType>(((FrameBase)frame).PendingAlarms) : new List<EAlarmType>());
			}
			else
			{
				info = "Error frame type";
				list = new List<string>();
				alarms = new List<EAlarmType>();
			}
		}

		public IList<Galrivan.RWCybleTool.Utils.Frames.FrameBase.FrameDescription> GetListDescriptions()
		{
			if (manager == null)
			{
				return null;
			}
			return manager.GetListDescriptions();
		}

		/// <summary>
		/// The instance type check only gates the call; the update itself goes through a static
		/// WiredFrameManager method.
		/// </summary>
		public bool UpdateConfigurationParameter(int id, string value)
		{
			if (manager == null)
			{
				return false;
			}
			if (manager is WiredFrameManager && WiredFrameManager.UpdateConfigurationParameter(id, value))
			{
				return true;
			}
			return false;
		}

		public IEnumerable<IDataParameter> GetConfigurationParameters(List<byte> blocksFrame = null)
		{
			if (manager == null)
			{
				return null;
			}
			if (manager is WiredFrameManager)
			{
				return WiredFrameManager.GetConfigurationParameters(blocksFrame);
			}
			return null;
		}

		/// <summary>
		/// EventWaiting(false, null, false) ends the waiting state; nearly every operation below
		/// raises it from its finally block.
		/// </summary>
		public void EndWaiting()
		{
			SendEvent(new EventWaiting(false, null, false));
		}

		/// <summary>
		/// Raises the waiting state with a message; Scanning and ReadAndExportData pass it along as
		/// a progress callback.
		/// </summary>
		public void ReadRunning(string message)
		{
			SendEvent(new EventWaiting(true, message, true));
		}

		/// <summary>
		/// The setter raises EventSelectedMiu with the value read back from the manager, not the
		/// value passed in.
		/// </summary>
		public string CurrentMiu
		{
			get
			{
				return manager.CurrentMiu;
			}
			set
			{
				manager.CurrentMiu = value;
				ReceivedSelectedMiu(manager.CurrentMiu);
			}
		}

		public IScanningAnswer SelectedScanDevice
		{
			get;
			set;
		}

		public IEnumerable<string> SelectedMius
		{
			get;
			set;
		}

		/// <summary>
		/// Listeners are notified on every assignment, including when the same sequence is assigned
		/// again.
		/// </summary>
		public IEnumerable<Galrivan.RWCybleTool.Utils.Frames.FrameManager.Frame> SelectedFrameTypes
		{
			get
			{
				return listSelectedFrameTypes;
			}
			set
			{
				listSelectedFrameTypes = value;
				ReceivedSelectedFrameType();
			}
		}

		public IFrame CybleFrame(string miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Frame type)
		{
			if (manager == null)
			{
				return null;
			}
			return manager.CybleFrame(miu, type);
		}

		public void CybleReset(string miu)
		{
			if (manager != null)
			{
				manager.CybleReset(miu);
			}
		}

		public void CybleRemove(string miu)
		{
			CybleManager.CybleRemove(miu);
		}

		public void CybleListClear()
		{
			CybleManager.CybleListClear();
		}

		public IEnumerable<EAlarmType> Cyblealarms(string miu)
		{
			return CybleManager.Cyblealarms(miu);
		}

		/// <summary>
		/// Builds a header of MIU, meter, manufacturer and device name. When the looked-up meter
		/// equals the MIU it is blanked so the ID does not appear twice; for MIU "A" this gives "A
		/// - manufacturer  device". The log line uses frame.Meter, not the looked-up value.
		/// </summary>
		public string CybleHeaderInfo(FrameBase frame)
		{
			if (frame == null)
			{
				return string.Empty;
			}
			var meter = CybleManager.Meter(frame.MiuId);
			if (string.CompareOrdinal(meter, frame.MiuId) == 0)
			{
				meter = string.Empty;
			}
			var info = $"{frame.MiuId} {meter} - {frame.Manufacturer}  {MBusHeader.DeviceName(frame.Device)}";
			Log(Logger.Level.DEV, $"CybleHeaderInfo Cyble [{frame.MiuId}] Meter [{frame.Meter}] - Info [{info}]");
			return info;
		}

		public void EndExchange(string miu)
		{
			try
			{
				Log(Logger.Level.DEV, "-> EndExchange");
				if (manager != null)
				{
					manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.END);
				}
			}
			finally
			{
				EndWaiting();
			}
		}

		public void Uninstall(string miu)
		{
			try
			{
				Log(Logger.Level.DEV, "-> Uninstall");
				if (manager != null)
				{
					manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.UNINSTALL);
				}
			}
			finally
			{
				EndWaiting();
			}
		}

		/// <summary>
		/// Logs and rethrows failures; after the finally block clears waiting, it returns whether
		/// the manager reports the MIU as operating.
		/// </summary>
		public bool Install(string miu)
		{
			try
			{
				Log(Logger.Level.DEV, "-> Install");
				if (manager != null)
				{
					manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.INIT);
				}
			}
			catch (Exception ex)
			{
				Log(Logger.Level.DEV, $"Install Exception {ex.Message}");
				throw;
			}
			finally
			{
				EndWaiting();
			}
			return manager != null && manager.IsOperating(miu);
		}

		public void Exchange(string miu)
		{
			try
			{
				Log(Logger.Level.DEV, "-> Exchange");
				if (manager != null)
				{
					manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.COMMUNICATION);
				}
			}
			finally
			{
				EndWaiting();
			}
		}

		public void Information(string miu)
		{
			try
			{
				Log(Logger.Level.DEV, "-> Information");
				if (manager != null)
				{
					manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.INFO);
				}
			}
			finally
			{
				EndWaiting();
			}
		}

		/// <summary>
		/// Sets the selected-frame request, runs the SELECTED_FRAME operation, then sets the
		/// request back to 0. If the operation throws, the reset is not reached, but EndWaiting
		/// still runs.
		/// </summary>
		public void SelectedFrame(string miu, byte selectedFrame)
		{
			try
			{
				Log(Logger.Level.DEV, "-> SelectedFrame");
				if (!(manager is WiredFrameManager wiredFrameManager))
				{
					return;
				}
				wiredFrameManager.SelectedFrameRequest(miu, selectedFrame);
				manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.SELECTED_FRAME);
				wiredFrameManager.SelectedFrameRequest(miu, 0);
			}
			finally
			{
				EndWaiting();
			}
		}

		public void ReadAnywhere(string miu, ReadAnywhereParameters parameters)
		{
			Log(Logger.Level.DEV, "-> ReadAnywhere");
			if (manager is WiredFrameManager wiredFrameManager)
			{
				wiredFrameManager.ReadAnywhere(miu, parameters.Address, parameters.Length, parameters.InRam);
			}
		}

		/// <summary>
		/// Throws NullReferenceException for an MIU unknown to CybleManager; the parameters read
		/// are not returned by this overload.
		/// </summary>
		public void ReadBlocksFrame(string miu, List<byte> blocksFrame)
		{
			ICyble cyble = CybleManager.GetCyble(miu);
			if (cyble == null)
			{
				throw new NullReferenceException(string.Format("ReadBlocksFrame miu {0} unknown", miu));
			}
			ReadBlocksFrame(cyble, blocksFrame);
		}

		/// <summary>
		/// Returns null when the manager is not a WiredFrameManager.
		/// </summary>
		public IEnumerable<IDataParameter> ReadBlocksFrame(ICyble miu, List<byte> blocksFrame)
		{
			Log(Logger.Level.DEV, "-> ReadBlockFrame");
			if (manager is WiredFrameManager)
			{
				return manager.ReadParameterBlockFrame(miu, blocksFrame);
			}
			return null;
		}

		public void Standard(string miu)
		{
			try
			{
				Log(Logger.Level.DEV, "-> Standard");
				if (manager != null)
				{
					manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.STANDARD);
				}
			}
			finally
			{
				EndWaiting();
			}
		}

		public void FdrRequest(string miu, FdrType type)
		{
			try
			{
				Log(Logger.Level.DEV, "-> Fdr");
				if (manager is WiredFrameManager wiredFrameManager)
				{
					wiredFrameManager.FdrRequest(miu, type);
				}
			}
			finally
			{
				EndWaiting();
			}
		}

		/// <summary>
		/// Unlike most operations here, it does not raise EventWaiting(false) afterwards.
		/// </summary>
		public void ActiveEncryption(string miu)
		{
			Log(Logger.Level.DEV, "-> ActiveEncryption");
			if (manager != null)
			{
				manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.ACTIVATION_ENCRYPTION);
			}
		}

		/// <summary>
		/// Reads the current configuration, finds the encryption key-activation parameter for
		/// WATER_METER_CX, and writes back a copy marked for update with value "0". Throws
		/// ArgumentException with no message when the parameter is absent. The write goes through
		/// WriteConfig, so waiting is cleared and parameter control is cancelled afterwards.
		/// </summary>
		public void DeactiveEncryption(string miu)
		{
			Log(Logger.Level.DEV, "-> DeactiveEncryption");
			var parameters = GetConfigurationParameters();
			var databyteOfKeyactivationEncryption = ParameterListManager.DataParameter(ProductType.WATER_METER_CX, parameters, ParamReference.METEO_INFO_KEY_ACTIVATION_ENCRYPTION_V16);
			if (databyteOfKeyactivationEncryption == null)
			{
				Log(Logger.Level.ERROR, "FrameManager->DeactiveEncryption Error No encrypted DataParameter available !");
				throw new ArgumentException();
			}
			var parameterofKeyactivationEncryptionToSend = new DataParameter(databyteOfKeyactivationEncryption)
			{
				Update = "0",
				ToUpdate = true
			};
			var listOfParametersToSend = new List<IDataParameter>
			{
				parameterofKeyactivationEncryptionToSend
			};
			WriteConfig(CybleManager.GetCyble(miu), new WriteConfigParameters(listOfParametersToSend, null ));
		}

		/// <summary>
		/// Requires a WiredFrameManager: the as cast gives null for any other manager, and the call
		/// then throws NullReferenceException. The same applies to TestModeExit.
		/// </summary>
		public void TestModeEnter(ICyble miu, int duration)
		{
			Log(Logger.Level.DEV, "-> EnterTestMode");
			(manager as WiredFrameManager).TestModeEnter(miu, duration);
		}

		public void TestModeExit(ICyble miu)
		{
			Log(Logger.Level.DEV, "-> ExitTestMode");
			(manager as WiredFrameManager).TestModeExit(miu);
		}

		public void SetCustomerParameters(string miu, List<ICustomerParameter> customerParameters)
		{
			Log(Logger.Level.DEV, "-> SetCustomerParameters");
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			wiredFrameManager.SetCustomerParameters(miu, customerParameters);
		}

		public void GetCustomerParameters(string miu, List<ICustomerParameter> customerParameters)
		{
			Log(Logger.Level.DEV, "-> GetCustomerParameters");
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			wiredFrameManager.GetCustomerParameters(miu, customerParameters);
		}

		/// <summary>
		/// Only devices with the MbusRead protocol are handled; other devices are logged and
		/// ignored.
		/// </summary>
		public void Lock(ICyble miu)
		{
			if (miu.ProductProfile.ProtocolType != ProtocolType.MbusRead)
			{
				Log(Logger.Level.DEV, "-> Lock : Unsupported function for this device!");
				return;
			}
			Log(Logger.Level.DEV, "-> Lock");
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			wiredFrameManager.Lock(miu);
		}

		public void Unlock(ICyble miu, bool total)
		{
			if (miu.ProductProfile.ProtocolType != ProtocolType.MbusRead)
			{
				Log(Logger.Level.DEV, "-> Unlock : Unsupported function for this device!");
				return;
			}
			Log(Logger.Level.DEV, "-> Unlock");
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			wiredFrameManager.Unlock(miu, total);
		}

		/// <summary>
		/// Takes a different path from the ICyble overload: it runs the generic UNLOCK operation
		/// with no protocol check and does not clear waiting.
		/// </summary>
		public void Unlock(string miu)
		{
			Log(Logger.Level.DEV, "-> Unlock");
			if (manager != null)
			{
				manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.UNLOCK);
			}
		}

		public void ReadConfig(string miu)
		{
			try
			{
				Log(Logger.Level.DEV, "-> ReadConfig");
				if (manager != null)
				{
					manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.READ_CONFIG);
				}
			}
			finally
			{
				EndWaiting();
			}
		}

		/// <summary>
		/// Does nothing when data, its Parameters or the parameter list is empty, but waiting is
		/// still cleared and parameter control still cancelled. Errors are logged and rethrown.
		/// </summary>
		public void WriteConfig(ICyble miu, WriteConfigParameters data)
		{
			try
			{
				Log(Logger.Level.DEV, "-> WriteConfig");
				if (manager != null)
				{
					if (data != null)
					{
						if (data.Parameters != null)
						{
							if (data.Parameters.Count > 0)
							{
								manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.WRITE_CONFIG, data);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log(Logger.Level.ERROR, "->WriteConfig Error: " + ex.Message);
				throw;
			}
			finally
			{
				EndWaiting();
				ParametersControlManager.GetInstance().CancelParametersControl();
			}
		}

		public void WriteAndCheckConfig(ICyble miu, List<IDataParameter> data)
		{
			WriteAndCheckConfig(miu, new WriteConfigParameters(data));
		}

		/// <summary>
		/// Registers the parameters for checking, writes them, waits 1000 ms, then reads the
		/// configuration back through ReadConfig. Exceptions are not rethrown; their message is
		/// reported through EndWithError after cancelling. Cancellation runs in finally on every
		/// call, and twice on the error path.
		/// </summary>
		public void WriteAndCheckConfig(ICyble miu, WriteConfigParameters data)
		{
			string errorMsg = string.Empty;
			try
			{
				Log(Logger.Level.DEV, "-> WriteConfig");
				if (manager != null)
				{
					if (data != null)
					{
						// Parameters is not null-checked here; a null list throws, is caught and
						// ends as an error through EndWithError.
						if (data.Parameters.Count > 0)
						{
							ParametersControlManager.GetInstance().AddParametersControl(miu.ProductType, miu.Id, data.Parameters);
							manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.WRITE_CONFIG, data);
							Thread.Sleep(1000);
							ReadConfig(miu.Id);
						}
					}
				}
			}
			catch (Exception ex)
			{
				errorMsg = ex.Message;
				ParametersControlManager.GetInstance().CancelParametersControl();
				Log(Logger.Level.DEV, "->WriteConfig Error: " + ex.Message);
			}
			finally
			{
				EndWaiting();
				ParametersControlManager.GetInstance().CancelParametersControl();
				if (!string.IsNullOrEmpty(errorMsg))
				{
					ParametersControlManager.GetInstance().EndWithError(errorMsg);
				}
			}
		}

		/// <summary>
		/// Forwards straight to the manager, without the null guard most operations use; CybleFdr
		/// does the same.
		/// </summary>
		public bool SendCommand(ICyble miu,ICommandToSend cmd)
        {
			return manager.SendCommand(miu, cmd);
		}
		public IFdr CybleFdr(string miu)
		{
			return manager.CybleFdr(miu);
		}

		public void Scanning(bool primary, int start, int end)
		{
			Log(Logger.Level.DEV, "-> Scanning");
			if (manager == null)
			{
				return;
			}
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			// The known Cyble list is cleared before each scan; EndWaiting and ReadRunning are
			// handed over as callbacks to report progress and completion.
			CybleManager.CybleListClear();
			wiredFrameManager.Scanning(primary, start, end, EndWaiting, ReadRunning);
		}

		/// <summary>
		/// An address above -1 identifies that address, while the default -1 uses the parameterless
		/// Identify. An empty result stops here; otherwise INFO is requested before CurrentMiu is
		/// set, which raises EventSelectedMiu.
		/// </summary>
		public void Identify(int address = -1)
		{
			Log(Logger.Level.DEV, "-> Identify");
			if (manager == null)
			{
				return;
			}
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			var miu = address > -1 ? wiredFrameManager.Identify(address) : wiredFrameManager.Identify();
			if (string.IsNullOrEmpty(miu))
			{
				return;
			}
			manager.Operation(miu, Galrivan.RWCybleTool.Utils.Frames.FrameManager.Cmd.INFO);
			CurrentMiu = miu;
		}

		public void IdentifySecondary()
		{
			Log(Logger.Level.DEV, "-> Identify");
			if (manager == null)
			{
				return;
			}
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			// CurrentMiu is assigned even when no MIU was found, so the selection event fires with
			// that empty or null value.
			CurrentMiu = wiredFrameManager.IdentifySecondary();
		}

		public void ResetAlarms(ICyble miu)
		{
			Log(Logger.Level.DEV, "-> ResetAlarm");
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			wiredFrameManager.ResetAlarms(miu);
		}

		/// <summary>
		/// Skips null or empty MIUs, as do Test116 and SetDateTime.
		/// </summary>
		public void ResetAlarms(string miu)
		{
			Log(Logger.Level.DEV, "-> ResetAlarmsV14");
			if (manager == null)
			{
				return;
			}
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			if (string.IsNullOrEmpty(miu))
			{
				return;
			}
			wiredFrameManager.ResetAlarms(miu);
		}

		public void Test116(string miu)
		{
			Log(Logger.Level.DEV, "-> Test116");
			if (manager == null)
			{
				return;
			}
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			if (string.IsNullOrEmpty(miu))
			{
				return;
			}
			wiredFrameManager.Test116(miu);
		}

		public void BatteryReplacement(ICyble miu, bool resetUsine)
		{
			Log(Logger.Level.DEV, "-> BatteryReplacement");
			if (manager == null)
			{
				return;
			}
			manager.BatteryReplacement(miu, resetUsine);
		}

		public void WriteLaboInformation(ICyble miu)
		{
			Log(Logger.Level.DEV, "-> WriteLaboInformation");
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			wiredFrameManager.WriteLaboInformation(miu);
		}

		public void SetDateTime(string miu)
		{
			Log(Logger.Level.DEV, "-> SetDateTime");
			if (manager == null)
			{
				return;
			}
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			if (string.IsNullOrEmpty(miu))
			{
				return;
			}
			wiredFrameManager.SetDateTime(miu);
		}
		public void Disconnect()
		{
			if (!(manager is WiredFrameManager wiredFrameManager))
			{
				return;
			}
			wiredFrameManager.Disconnect();
		}

		public void StopService()
		{
			if (manager != null)
			{
				manager.StopService();
			}
		}

		public void StartService()
		{
			if (manager != null)
			{
				manager.StartService();
			}
		}

		public bool IsServiceStarted()
		{
			if (manager == null)
			{
				return false;
			}
			return manager.IsServiceStarted();
		}

		/// <summary>
		/// Only sets the flag to true; nothing in this class sets it back to false.
		/// </summary>
		public void PrepareToScanning()
		{
			OneScanningDoneAtLeast = true;
		}

		public bool OneScanningDoneAtLeast
		{
			get;
			private set;
		}

		/// <summary>
		/// Checks membership in whatever sequence was last assigned to SelectedMius; it starts as
		/// an empty list, so the result is false until that is set.
		/// </summary>
		public bool IsMiuKnown(string miu)
		{
			return SelectedMius.Contains(miu);
		}

		public void ReadIndexDatalog(ICyble miu, int size)
		{
			if (manager != null)
			{
				manager.ReadIndexDatalog(miu, size);
			}
		}

		/// <summary>
		/// Passes ReadRunning as the progress callback; this method does not clear waiting itself.
		/// </summary>
		internal void ReadAndExportData()
		{
			ReadAndExportDataHelper.Export(ReadRunning);
		}
	}
}
