/*
 * View model for the parameters screen. It copies the settings held in the static Configuration
 * into bindable properties and lets the user edit them. Cancel reloads the properties from
 * Configuration, and Save as default writes them back and saves the config file. Changes to
 * daylight saving, volume digits and language set a restart flag, which MustRestartAppVisibility
 * combines with a comparison against Configuration. Folder pickers and log copying are handed to
 * the view through events, and saved logs can be packed into a zip archive with
 * System.IO.Packaging.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Input;
using Galrivan.Mcn.Utils;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Desktop.View.Dialog;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Utils;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Parameters
{
	public class ParametersDataContext : INotifyPropertyChanged
	{
		// Properties
		private bool useDaylightSavingTime;
		/// <summary>
		/// mustRestart marks edits that need a restart and is cleared by CancelParamCommand;
		/// confirmMustRestart keeps that state once SaveInConfiguration has copied the edits into
		/// Configuration, so the notice stays visible after saving.
		/// </summary>
		private bool mustRestart, confirmMustRestart;
		private bool nineDigitsVolume;
		private string keysDirectory;
		private string storagePath;
		/// <summary>
		/// Backing field of PurgeNbDays; the constructor and IsDefaultConfiguration read and write
		/// it directly, without raising PropertyChanged.
		/// </summary>
		private int ParametersPurgeNbDays;
		private string readingPrefixLogs;
		private string parametersPrefixLogs;
		private string historyLogs;
		/// <summary>
		/// Upper bound of the buffer used by CopyStream.
		/// </summary>
		const long BufferSize = 4096;


		// Event
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The three dialog events are raised only when a handler is attached; the view is expected
		/// to show the matching dialog.
		/// </summary>
		public event EventHandler<EventArgs> DefaultKeysDirectoryDialogToDisplay;
		public event EventHandler<EventArgs> DefaultDirectoryDialogToDisplay;
		public event EventHandler<EventArgs> CopyLogsDialogToDisplay;

		#region Commands

		public ViewElement<string> Language { get; set; }
		public UICommand PurgeLogsCmd { get; set; }
		public UICommand SaveLogsCmd{ get; set; }
		public UICommand CopyLogsCmd{ get; set; }
		public UICommand DefaultKeysDirectoryCmd { get; set; }
		public UICommand DefaultDirectoryFileCmd { get; set; }
		public UICommand CancelCmd { get; set; }
		public UICommand SaveAsDefaultCmd { get; set; }

		#endregion
		

		public bool UseDaylightSavingTime
		{
			get { return useDaylightSavingTime; }
			// Only a real change sets mustRestart, so assigning the same value does not raise the
			// restart notice.
			set
			{
				if (useDaylightSavingTime == value)
					return;

				useDaylightSavingTime = value;

				mustRestart = true;
				FirePropertyChanged(NameOf<ParametersDataContext>.Property(model => model.UseDaylightSavingTime));
			}
		}

		/// <summary>
		/// Hidden only when no restart flag is set and language, daylight saving and volume digits
		/// all match Configuration. It has no setter that notifies; IsDefaultConfiguration raises
		/// its change notification instead.
		/// </summary>
		public Visibility MustRestartAppVisibility
		{
			get
			{
				if (!confirmMustRestart && !mustRestart && Configuration.UseDaylightSavingTime == UseDaylightSavingTime && ConvertLanguageEnumToCultureInfo(Configuration.Language) == EnumDescriptor.Parser(Languages.en_US, Language.Value) && Configuration.NineDigitsVolume == NineDigitsVolume)
					return Visibility.Hidden;
				return Visibility.Visible;
			}
		}

		public bool NineDigitsVolume
		{
			get { return nineDigitsVolume; }
			set
			{
				if (nineDigitsVolume == value)
					return;

				nineDigitsVolume = value;

				mustRestart = true;
				FirePropertyChanged(NameOf<ParametersDataContext>.Property(model => model.NineDigitsVolume));
			}
		}

		public string KeysDirectory
		{
			get { return keysDirectory; }
			set
			{
				if (keysDirectory == value)
					return;
		
				keysDirectory = value;
				FirePropertyChanged(NameOf<ParametersDataContext>.Property(model => model.KeysDirectory));
			}
		}

		public string StoragePath
		{
			get { return storagePath; }
			set
			{
				if (storagePath == value)
					return;

				storagePath = value;
				FirePropertyChanged(NameOf<ParametersDataContext>.Property(model => model.StoragePath));
			}
		}

		public string ReadingPrefixLogs
		{
			get { return readingPrefixLogs; }
			set
			{
				if (readingPrefixLogs == value)
					return;

				readingPrefixLogs = value;
				FirePropertyChanged(NameOf<ParametersDataContext>.Property(model => model.ReadingPrefixLogs));
			}
		}

		public string ParametersPrefixLogs
		{
			get { return parametersPrefixLogs; }
			set
			{
				if (parametersPrefixLogs == value)
					return;

				parametersPrefixLogs = value;
				FirePropertyChanged(NameOf<ParametersDataContext>.Property(model => model.ParametersPrefixLogs));
			}
		}

		public string HistoryLogs
		{
			get { return historyLogs; }
			set
			{
				if (historyLogs == value)
					return;

				historyLogs = value;
				FirePropertyChanged(NameOf<ParametersDataContext>.Property(model => model.HistoryLogs));
			}
		}

		public int PurgeNbDays
		{
			get { return ParametersPurgeNbDays; }
			set
			{
				if (ParametersPurgeNbDays == value)
					return;

				ParametersPurgeNbDays = value;
				FirePropertyChanged(NameOf<ParametersDataContext>.Property(model => model.PurgeNbDays));
			}
		}

		private delegate void CmdVoid();

		/// <summary>
		/// Language must exist before CancelParamCommand runs, because that method writes
		/// Language.Value.
		/// </summary>
		public ParametersDataContext()
		{
			// Init UICommand
			PurgeLogsCmd = new UICommand((arg) => Execute(ResxStrings.PurgeLogs, PurgeLogsCommand));
			SaveLogsCmd = new UICommand((arg) => SaveLogsCommand());
			CopyLogsCmd = new UICommand((arg) => CopyLogsCommand());
			DefaultKeysDirectoryCmd = new UICommand((arg) => DefaultKeysDirectoryCommand());
			DefaultDirectoryFileCmd = new UICommand((arg) => DefaultDirectoryFileCommand());
			// Cancel and Save as default are enabled only while some edited value differs from
			// Configuration.
			CancelCmd = new UICommand((arg) => Execute(ResxStrings.Connect, CancelParamCommand), (arg) => !IsDefaultConfiguration());
			SaveAsDefaultCmd = new UICommand((arg) => Execute(ResxStrings.Save, SaveAsDefaultCommand), (arg) => !IsDefaultConfiguration());

			// On a new instance these assignments match the field defaults, so the setters return
			// early and do not set mustRestart.
			UseDaylightSavingTime = false;
			NineDigitsVolume = false;
			KeysDirectory = string.Empty;
			StoragePath = string.Empty;
			ReadingPrefixLogs = string.Empty;
			HistoryLogs = string.Empty;
			ParametersPurgeNbDays = Configuration.PurgeNbDays;

			var cultureInfoList = new List<string>
				{
					EnumDescriptor.Description(Languages.fr_FR), 
					EnumDescriptor.Description(Languages.en_US), 
					EnumDescriptor.Description(Languages.de_DE)
				};
			Language = new ViewElement<string> { ValueList = cultureInfoList };
			// Subscribed before CancelParamCommand, so loading the language may set mustRestart,
			// which CancelParamCommand then clears at its end.
			Language.PropertyChanged += LangagePropertyChanged;
			CancelParamCommand();
		}

		/// <summary>
		/// The part is named from the file name only, so adding two files with the same name from
		/// different folders leaves only the last one. An existing part is deleted first because
		/// CreatePart does not accept a duplicate URI.
		/// </summary>
		private static void AddFileToZip(string zipFilename, string fileToAdd)
		{
			using (Package zip = System.IO.Packaging.Package.Open(zipFilename, FileMode.OpenOrCreate))
			{
				string destFilename = ".\\" + Path.GetFileName(fileToAdd);
				Uri uri = PackUriHelper.CreatePartUri(new Uri(destFilename, UriKind.Relative));

				if(zip.PartExists(uri))
				{
					zip.DeletePart(uri);
				}

				PackagePart part = zip.CreatePart(uri, "", CompressionOption.Normal);
				if (part == null)
					  return;

			    using (FileStream fileStream = new FileStream(fileToAdd, FileMode.Open, FileAccess.Read))
				using (Stream dest = part.GetStream())
				{
					CopyStream(fileStream, dest);
				}
			}
		}

		private static void CopyStream(FileStream inputStream, Stream outputStream)
		{
			// The buffer is the smaller of the file length and 4096 bytes. A 1000-byte file uses a
			// 1000-byte buffer and one read; an empty file gets a zero-length buffer, Read returns
			// 0 and nothing is written.
			long bufferSize = inputStream.Length < BufferSize ? inputStream.Length : BufferSize;
			var buffer = new byte[bufferSize];
			int bytesRead;

			while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0)
			{
				outputStream.Write(buffer, 0, bytesRead);
			}
		}

		/// <summary>
		/// Each file reopens and closes the archive, so files are added one at a time to the same
		/// zip.
		/// </summary>
		public  static void CopyFilesZip(string path, string[] filesToCopy)
		{
			foreach (var file in filesToCopy)
				AddFileToZip(path, file);
		}	

		/// <summary>
		/// Runs cmd under a wait cursor and restores the previous override cursor whether cmd
		/// succeeds or throws. Exceptions are shown to the user and logged, not rethrown. The
		/// return value is always an empty string.
		/// </summary>
		private static object Execute(string name, CmdVoid cmd)
		{
			Cursor nextCursor = Mouse.OverrideCursor;
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;
				cmd();
				Log(Logger.Level.Info, string.Format("GUI {0} Executed", name));
			}
			catch (Exception ex)
			{
				Logger.UIMessage(ex.Message, string.Format("{0} - {1} ", ResxStrings.Error, name), false, false);
				Log(Logger.Level.Error, string.Format("Parameters {0} Exception {1}", name, ex.Message));
			}

			Mouse.OverrideCursor = nextCursor;
			return string.Empty;
		}

		#region UICommand

		private void PurgeLogsCommand()
		{
			var purgeFileWindow = new PurgeFilesWindow();
			purgeFileWindow.ShowDialog();
		}

		/// <summary>
		/// Settings on screen are first copied into Configuration, but not saved to the file, so
		/// the current log prefixes are in effect. The logs are written to the chosen file. For a
		/// zip request, the resolved path P is packed into P + ".zip" and P is deleted.
		/// </summary>
		private void SaveLogsCommand()
		{
			SaveInConfiguration();

			var saveDialog = new SaveLogsWindow {FileName = Configuration.ReadingLogFile};
			saveDialog.ShowDialog();

			if(saveDialog.Result != MessageBoxResult.OK)
				return;

			Logger.ToXmlFramesCyble(true, saveDialog.FileName);
			if(!saveDialog.IsZipFile)
				return;

			string directoryPath = Configuration.FilePathTry(saveDialog.FileName);
			if(!File.Exists(directoryPath))
				return;

			ParametersDataContext.CopyFilesZip(directoryPath + ".zip", new[]{directoryPath});
			File.Delete(directoryPath);
		}

		private void CopyLogsCommand()
		{
			if (CopyLogsDialogToDisplay == null)
				return;
			CopyLogsDialogToDisplay(this, new EventArgs());
		}

		private void SelectDefaultDirectoryDialogToDisplay()
		{
			if (DefaultDirectoryDialogToDisplay == null)
				return;
			DefaultDirectoryDialogToDisplay(this, new EventArgs());
		}

		private void SelectDefaultKeysDirectoryDialogToDisplay()
		{
			if (DefaultKeysDirectoryDialogToDisplay == null)
				return;
			DefaultKeysDirectoryDialogToDisplay(this, new EventArgs());
		}

		private void DefaultDirectoryFileCommand()
		{
			SelectDefaultDirectoryDialogToDisplay();
		}

		private void DefaultKeysDirectoryCommand()
		{
			SelectDefaultKeysDirectoryDialogToDisplay();
		}

		/// <summary>
		/// Reloads every edited field except HistoryLogs from Configuration. mustRestart is cleared
		/// last because the setters and the language handler above may have set it;
		/// confirmMustRestart is left as it is.
		/// </summary>
		private void CancelParamCommand()
		{
			Language.Value = EnumDescriptor.Description(ConvertLanguageEnumToCultureInfo(Configuration.Language));
			UseDaylightSavingTime = Configuration.UseDaylightSavingTime;
			NineDigitsVolume = Configuration.NineDigitsVolume;
			KeysDirectory = Configuration.KeysDirectory;
			StoragePath = Configuration.StoragePath;
			ReadingPrefixLogs = Configuration.ReadingPrefixFile;
			ParametersPrefixLogs = Configuration.ParametersPrefixFile;
			PurgeNbDays = Configuration.PurgeNbDays;
			
			mustRestart = false;
		}

		/// <summary>
		/// Only this command persists the settings; SaveLogsCommand updates Configuration in memory
		/// only.
		/// </summary>
		private void SaveAsDefaultCommand()
		{
			SaveInConfiguration();
			Configuration.SaveConfigFile();
		}

		#endregion

		/// <summary>
		/// Any property change on Language, not only its value, marks a restart as needed.
		/// </summary>
		private void LangagePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			mustRestart = true;
		}

		// Translate System Language to UI Language 
		private static Languages ConvertLanguageEnumToCultureInfo(CultureInfo cultureInfo)
		{
			if (cultureInfo == null)
				return Languages.en_US;
			switch (cultureInfo.TwoLetterISOLanguageName)
			{
				case "fr":
					return Languages.fr_FR;
				case "en":
					return Languages.en_US;
				case "de":
					return Languages.de_DE;
				default:
					return Languages.en_US;
			}
		}

		/// <summary>
		/// Returns neutral cultures "fr", "en" or "de". Any other enum value throws, which Execute
		/// reports as an error for Save as default.
		/// </summary>
		private static CultureInfo ConvertCultureInfoToLanguageEnum(Languages language)
		{
			switch (language)
			{
				case Languages.fr_FR:
					return new CultureInfo("fr");
				case Languages.en_US:
					return new CultureInfo("en");
				case Languages.de_DE:
					return new CultureInfo("de");
				default:
					throw new NotImplementedException(string.Format("ConnectDataContext : language not implemented -> {0}", language));
			}
		}

		/// <summary>
		/// Used as CanExecute for Cancel and Save as default. Each evaluation also raises
		/// MustRestartAppVisibility, so the notice refreshes whenever command availability is
		/// requeried. Strings are compared ordinally, so "Logs" and "logs" differ; HistoryLogs is
		/// not compared.
		/// </summary>
		protected bool IsDefaultConfiguration()
		{
			FirePropertyChanged(NameOf<ParametersDataContext>.Property(model => model.MustRestartAppVisibility));
			return ConvertLanguageEnumToCultureInfo(Configuration.Language) == EnumDescriptor.Parser(Languages.en_US, Language.Value)
			       && Configuration.UseDaylightSavingTime == UseDaylightSavingTime
					&& Configuration.NineDigitsVolume == NineDigitsVolume
					&& String.CompareOrdinal(Configuration.StoragePath, StoragePath) == 0
					&& String.CompareOrdinal(Configuration.KeysDirectory, KeysDirectory) == 0
					&& String.CompareOrdinal(Configuration.ReadingPrefixFile, ReadingPrefixLogs) == 0
					&& String.CompareOrdinal(Configuration.ParametersPrefixFile, ParametersPrefixLogs) == 0
					&& Configuration.PurgeNbDays == ParametersPurgeNbDays;
		}

		private void SaveInConfiguration()
		{
			Configuration.Language = ConvertCultureInfoToLanguageEnum(EnumDescriptor.Parser(Languages.en_US, Language.Value));
			Configuration.UseDaylightSavingTime = UseDaylightSavingTime;
			Configuration.NineDigitsVolume = NineDigitsVolume;
			Configuration.KeysDirectory = KeysDirectory;
			Configuration.StoragePath = StoragePath;
		    // Prefixes go through the Init…LogPath methods rather than plain assignment.
		    Configuration.InitReadingLogPath(ReadingPrefixLogs);
			Configuration.InitParameterLogPath(ParametersPrefixLogs);
			Configuration.PurgeNbDays = ParametersPurgeNbDays;

			// Once true, this stays true for the life of this instance; Cancel does not reset it.
			confirmMustRestart = mustRestart || confirmMustRestart;
		}

		private static void Log(Logger.Level level, string msg)
		{
			// Every message is prefixed with "MainConnectView ", for example "MainConnectView GUI
			// Save Executed".
			string str = string.Concat("MainConnectView ", msg);
			Logger.Instance.Log(Logger.Module.RWCyble, level, str);
		}

		void FirePropertyChanged(string name)
		{
			if (PropertyChanged == null) return;
			PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}
}
