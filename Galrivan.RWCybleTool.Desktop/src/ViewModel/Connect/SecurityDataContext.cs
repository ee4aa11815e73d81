/*
 * Lets the user pick a key file and, depending on the kind of file detected, up to two companion
 * files and either a certificate or a password, then decrypts the key file and lists the entries
 * it yields. Picking a key file runs SetKeyFileSelected, which detects the crypto type, clears
 * companion files when the type changes, and chooses which rows and labels the view shows. Every
 * selection, password or certificate change reruns CheckError, which sets ErrorPending and
 * ErrorMessage. CanRead reads that error state to decide whether ReadFileCmd may run.
 * ReadFileCommand collects the decrypted lines into keyList through KeysLogger, then sorts them
 * into KeyLog. Initialize has to be called once so that certificate changes also trigger
 * validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Controls;
using Galrivan.Mcn.Utils;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Manager.Utils.Security;
using Galrivan.RWCybleTool.Manager.Utils.Security.Helper;
using Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore;
using Galrivan.RWCybleTool.Manager.Utils.Security.Pgp;
using Galrivan.RWCybleTool.Utils;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Connect
{
    /// <summary>
    /// Backs a four-row form: row 1 is the key file, rows 2 and 3 hold companion files whose labels
    /// change with the crypto type, and row 4 shows either the certificate picker or the password
    /// box.
    /// </summary>
    public class SecurityDataContext : INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Raised by the matching file commands. The command sets no path itself: a handler must
        /// assign the chosen path to the matching *Selected property. With no subscriber the
        /// command does nothing.
        /// </summary>
        public event EventHandler<EventArgs> KeyFileDialogToDisplay;
        public event EventHandler<EventArgs> KeyUpkFileDialogToDisplay;
        public event EventHandler<EventArgs> KeyMappingIdFileDialogToDisplay;

        #endregion

        #region commands

        public UICommand ReadFileCmd { get; set; }
        public UICommand KeyFileCmd { get; set; }
        public UICommand KeyUpkFileCmd { get; set; }
        public UICommand KeyMappingIdFileCmd { get; set; }

        #endregion

        #region initialize

        public SecurityDataContext()
        {
            // Must come before KeyFileSelected is assigned, because that setter runs
            // SetKeyFileSelected, which calls LogInit and clears keyList. The empty path then
            // makes it return before any type detection or CheckError.
            keyList = new List<string>();
            KeyFileSelected = string.Empty;
            currentKeyDirectory = Configuration.KeysDirectory;
            CurrentCryptoType = CryptoFileType.Undefined;
            ShowLineTwo = false;
            keyMappingIdFileSelected = string.Empty;
            Row2Label = ResxStrings.KeyUpkFile;
            ShowLineThree = false;
            keyUpkFileSelected = string.Empty;
            Row3Label = ResxStrings.KeyMappingIdFile;
            ShowLineFour = false;
            Certificate = new ViewElement<string>();
            CertificateEnabled = false;
            Password = string.Empty;
            Row4Label = ResxStrings.Certificate;

            // Only the read command has a can-execute check. It is gated by CanRead, so a pending
            // error or a missing input disables it. The three file commands can always run.
            ReadFileCmd = new UICommand(arg => ConnectDataContext.Execute(ResxStrings.Read, ReadFileCommand), arg => CanRead());
            KeyFileCmd = new UICommand(arg => ConnectDataContext.Execute( ResxStrings.KeyFileSelection, KeyFileCommand));
            KeyUpkFileCmd = new UICommand(arg => ConnectDataContext.Execute( ResxStrings.KeyUpkFileSelection, KeyUpkFileCommand));
            KeyMappingIdFileCmd = new UICommand(arg => ConnectDataContext.Execute( ResxStrings.KeyMappingIdFileSelection, KeyMappingIdFileCommand));
        }

        /// <summary>
        /// Attached to the certificate element in Initialize, so choosing a certificate reruns
        /// validation the same way that changing a file or the password does.
        /// </summary>
        private void CheckErrorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckError();
        }

        /// <summary>
        /// Unlike LogError, a non-empty message also wipes the key log, so a stale decrypted list
        /// is not shown next to a new error. A null message only clears the error.
        /// </summary>
        private void SetError(string message = null)
        {
            LogError(message);
            if (!string.IsNullOrEmpty(message))
            {
                LogInit();
            }
        }

        /// <summary>
        /// Also handed to the PGP checks and to DecryptFile as their error callback. Any non-null
        /// message, even an empty one, sets ErrorPending. For example, "X" gives "X " followed by
        /// ResxStrings.Error and " !", while null clears both properties.
        /// </summary>
        private void LogError(string message = null)
        {
            ErrorPending = (message != null);
            ErrorMessage = ErrorPending ? message + " " + ResxStrings.Error + " !" : string.Empty;
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.ErrorPending));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.ErrorMessage));
        }

        #endregion

        #region properties

        public string ErrorMessage { get; private set; }
        public bool ErrorPending { get; private set; }
        public string KeyLog { get; set; }
        /// <summary>
        /// Starts at Configuration.KeysDirectory and follows the folder of each key file picked. No
        /// change notification is raised for it.
        /// </summary>
        public string CurrentKeyDirectory
        {
            get { return currentKeyDirectory; }
        }

        public string KeyFileSelected
        {
            get
            {
                return keyFileSelected;
            }
            set
            {
                SetKeyFileSelected(value);
            }
        }

        /// <summary>
        /// Resets rows 2 to 4, the log and the error first, so an empty path leaves the form with
        /// only row 1 and no error.
        /// </summary>
        private void SetKeyFileSelected(string value)
        {
            keyFileSelected = value;
            ShowLineTwo = false;
            ShowLineThree = false;
            ShowLineFour = false;
            ShowLinesUpdate();
            LogInit();
            SetError();

            if (string.IsNullOrEmpty(keyFileSelected))
            {
                return;
            }

            currentKeyDirectory = Path.GetDirectoryName(keyFileSelected);
            FileName = Path.GetFileName(keyFileSelected);
            // The companion files are cleared only when the detected type differs from the
            // previous one. Picking a second PGP key keeps the chosen crypto and verification
            // keys, while switching from PGP to SSL drops them. Clearing goes through the setters'
            // empty branch, which stores null and skips CheckError.
            var newType = CryptorFileHelper.FileType(keyFileSelected);
            if(newType != CurrentCryptoType)
            {
                KeyUpkFileSelected = string.Empty;
                KeyUpkFileName = string.Empty;
                KeyMappingIdFileSelected = string.Empty;
                KeyMappingIdFileName = string.Empty;
            }
            CurrentCryptoType = newType;

            // SSL needs no companion files, so only row 4 appears, and it shows the certificate
            // because CertificateEnabled is true. Rows 2 and 3 keep whatever labels they last had.
            if (CurrentCryptoType == CryptoFileType.Ssl)
            {
                Row4Label = ResxStrings.Certificate;
                ShowLineTwo = false;
                ShowLineThree = false;
                CertificateEnabled = true;
                ShowLineFour = true;
            }
            else if (CurrentCryptoType == CryptoFileType.EtsCert)
            {
                // This type uses all four rows: a UPK file, a key mapping ID file and a
                // certificate.
                Row2Label = ResxStrings.KeyUpkFile;
                Row3Label = ResxStrings.KeyMappingIdFile;
                Row4Label = ResxStrings.Certificate;
                ShowLineTwo = true;
                ShowLineThree = true;
                CertificateEnabled = true;
                ShowLineFour = true;
            }
            else if (CurrentCryptoType == CryptoFileType.Pgp)
            {
                // For PGP the same two backing fields hold the crypto key and the verification
                // key, and row 4 becomes a password box because CertificateEnabled is false, which
                // makes ShowPassword true.
                Row2Label = ResxStrings.CryptoKey;
                Row3Label = ResxStrings.VerificationKey;
                Row4Label = ResxStrings.Password;
                ShowLineTwo = true;
                ShowLineThree = true;
                ShowLineFour = true;
                CertificateEnabled = false;
            }
            else
            {
                // Any other detected type is reported as an error, which also clears the key log,
                // and every extra row stays hidden.
                SetError(ResxStrings.KeyFileSelection);
                ShowLineTwo = false;
                ShowLineThree = false;
                ShowLineFour = false;
            }
            // Notifications go out only after all flags and labels are final, so the view never
            // renders a half-updated layout. CheckError then revalidates the companion files that
            // were kept.
            ShowLinesUpdate();
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.Row2Label));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.Row3Label));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.Row4Label));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.KeyFileSelected));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.FileName));
            CheckError();
        }

        /// <summary>
        /// ShowCertificate and ShowPassword are computed from ShowLineFour and CertificateEnabled,
        /// so they must be announced whenever either of those changes.
        /// </summary>
        private void ShowLinesUpdate()
        {
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.ShowLineTwo));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.ShowLineThree));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.ShowLineFour));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.CertificateEnabled));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.ShowCertificate));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.ShowPassword));
        }

        /// <summary>
        /// PGP needs the key file, the crypto key and a password, but not the verification key.
        /// EtsCert needs all three files and a certificate. SSL needs the key file and a
        /// certificate. Every other type returns false.
        /// </summary>
        internal bool CanRead()
        {
            if(ErrorPending)
            {
                return false;
            }
            if (CurrentCryptoType == CryptoFileType.Pgp)
            {
                return !string.IsNullOrEmpty(FileName) && !string.IsNullOrEmpty(KeyUpkFileName) && !string.IsNullOrEmpty(Password);
            }
            if (CurrentCryptoType == CryptoFileType.EtsCert)
            {
                return !string.IsNullOrEmpty(FileName) && !string.IsNullOrEmpty(KeyUpkFileName) && !string.IsNullOrEmpty(KeyMappingIdFileName)
                    && !string.IsNullOrEmpty(Certificate);
            }
            return (CurrentCryptoType == CryptoFileType.Ssl) && (!string.IsNullOrEmpty(FileName) && !string.IsNullOrEmpty(Certificate));
        }

        /// <summary>
        /// Starts by clearing the error, so each run reports only the first problem it finds now.
        /// With no key file it leaves the error state untouched.
        /// </summary>
        private void CheckError()
        {
            if (string.IsNullOrEmpty(keyFileSelected))
            {
                return;
            }
            SetError();

            var typeKeyFile = CryptorFileHelper.FileType(keyFileSelected);
            if (typeKeyFile != CryptoFileType.Ssl && typeKeyFile != CryptoFileType.EtsCert && typeKeyFile != CryptoFileType.Pgp)
            {
                SetError(ResxStrings.KeyFileSelection);
                return;
            }
            // Companion files are checked only once chosen, so a form that is still being filled
            // in is not flagged. For example, a mapping file whose detected type is not Kmid sets
            // the mapping error.
            if (typeKeyFile == CryptoFileType.EtsCert)
            {
                if (!string.IsNullOrEmpty(keyUpkFileSelected) && 
                    CryptoFileType.Upk != CryptorFileHelper.FileType(keyUpkFileSelected))
                {
                    SetError(ResxStrings.KeyUpkFileSelection);
                    return;
                }
                if (!string.IsNullOrEmpty(keyMappingIdFileSelected) &&
                    CryptoFileType.Kmid != CryptorFileHelper.FileType(keyMappingIdFileSelected))
                {
                    {
                        SetError(ResxStrings.KeyMappingIdFileSelection);
                    }
                }
            }
            else if (typeKeyFile == CryptoFileType.Pgp)
            {
                // The PGP checks report failures through LogError, which, unlike SetError, leaves
                // the key log as it is. A failed check stops the checks after it. The verification
                // key's result is used only through that callback.
                if (!string.IsNullOrEmpty(KeyFileSelected) && !PgpHelper.CheckFileKey(keyFileSelected, LogError))
                {
                    return;
                }
                if (!string.IsNullOrEmpty(KeyUpkFileSelected) && !PgpHelper.CheckSecretKey(keyUpkFileSelected, LogError))
                {
                    return;
                }
                if (!string.IsNullOrEmpty(keyMappingIdFileSelected) && !string.IsNullOrEmpty(keyMappingIdFileSelected))
                {
                    PgpHelper.CheckPublicKey(keyMappingIdFileSelected, LogError);
                }
            }
            else
            {
                SetError();
            }
        }


        public string KeyMappingIdFileSelected
        {
            get
            {
                return keyMappingIdFileSelected;
            }
            set
            {
                // Clearing the selection stores null and skips both LogInit and CheckError, so any
                // error already shown stays until something else revalidates.
                if (string.IsNullOrEmpty(value))
                {
                    UpdateKeyMappingIdFile(null);
                    return;
                }
                // The key log is wiped only when the path really changes. Reassigning the same
                // file keeps the decrypted list.
                if (value != keyMappingIdFileSelected)
                {
                    LogInit();
                }
                UpdateKeyMappingIdFile(value);

                // Force error bool check
                CheckError();
            }
        }

        /// <summary>
        /// A null value leaves KeyMappingIdFileName empty, through GetFileName.
        /// </summary>
        private void UpdateKeyMappingIdFile(string value)
        {
            keyMappingIdFileSelected = value;
            KeyMappingIdFileName = GetFileName(value);
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.KeyMappingIdFileSelected));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.KeyMappingIdFileName));
        }

        public string KeyUpkFileSelected
        {
            get
            {
                return keyUpkFileSelected;
            }
            set
            {
                // Same rules as the mapping ID setter: clearing skips validation, and only a
                // changed path wipes the key log.
                if (string.IsNullOrEmpty(value))
                {
                    UpdateKeyUpkFile(null);
                    return;
                }
                if (value != keyUpkFileSelected)
                {
                    LogInit();
                }
                UpdateKeyUpkFile(value);

                // Force error bool check
                CheckError();
            }
        }

        /// <summary>
        /// For example, "C:\keys\a.upk" gives "a.upk", while null or empty gives an empty string
        /// instead of reaching Path.GetFileName.
        /// </summary>
        private string GetFileName(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                return Path.GetFileName(path);
            }
            return string.Empty;
        }

        private void UpdateKeyUpkFile(string value)
        {
            keyUpkFileSelected = value;
            KeyUpkFileName = GetFileName(value);
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.KeyUpkFileSelected));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.KeyUpkFileName));
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                // Revalidates but raises no PropertyChanged. The read button's state is refreshed
                // only through OnTextChanged or the command's own checks.
                password = value;
                CheckError();
            }
        }

        public string FileName { get; private set; }

        public string KeyMappingIdFileName { get; private set; }
        public bool ShowLineTwo { get; private set; }
        public string KeyUpkFileName { get; private set; }
        public bool ShowLineThree { get; private set; }
        public ViewElement<string> Certificate { get; set; }
        public bool CertificateEnabled { get; private set; }
        /// <summary>
        /// Row 4 shows either the certificate or the password, never both, because the two differ
        /// only in CertificateEnabled.
        /// </summary>
        public bool ShowCertificate 
        { get 
            {
                return ShowLineFour && CertificateEnabled;
            }
        }
        public bool ShowPassword
        {
            get
            {
                return ShowLineFour && !CertificateEnabled;
            }
        }
        public bool ShowLineFour { get; private set; }
        public CryptoFileType CurrentCryptoType { get; private set; }
        public string Row2Label { get; private set; }
        public string Row3Label { get; private set; }
        public string Row4Label { get; private set; }

        /// <summary>
        /// Counts the lines KeysLogger gathered in the last read. LogInit resets it to 0.
        /// </summary>
        public int ProductsCount
        {
            get
            {
                return keyList.Count;
            }
        }

        public string KeyFileSelectedLabel
        {
            // The three-space prefix indents the path in the view. Without a selection it shows
            // the "no key file" text instead.
            get { return "   " + (string.IsNullOrEmpty(keyFileSelected) ? ResxStrings.NoKeyFileSelected : keyFileSelected); }
        }

        public string KeyUpkFileSelectedLabel
        {
            get { return "   " + (string.IsNullOrEmpty(keyUpkFileSelected) ? ResxStrings.NoKeyFileSelected : keyUpkFileSelected); }
        }

        public string KeyMappingIdFileSelectedLabel
        {
            get { return "   " + (string.IsNullOrEmpty(keyMappingIdFileSelected) ? ResxStrings.NoKeyFileSelected : keyMappingIdFileSelected); }
        }

        public string ProductsCountLabel
        {
            get
            {
                // For example, 3 entries give "(3 " followed by ResxStrings.DecryptSuccessfully
                // and ")". Zero gives an empty label.
                return ProductsCount == 0 ? string.Empty : string.Format("({0} {1})", ProductsCount, ResxStrings.DecryptSuccessfully);
            }
        }
        #endregion

        #region Summary

        public string Summary
        {
            get
            {
                // The class does not override ToString, so this returns the object's type name.
                return ToString();
            }
        }

        #endregion

        #region IViewValidated Members

        protected virtual void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The exact type is compared, so a subclass of TextBox is ignored. A matching change
            // makes the read command re-query CanRead.
            if (sender.GetType() != typeof(TextBox))
            {
                return;
            }
            ReadFileCmd.RaiseCanExecuteChanged();
        }

        #endregion

        #region IItemsDataContext
        internal bool CanUndo
        {
            get { return false; }
        }

        /// <summary>
        /// Loads the available certificates and hooks validation to the certificate element. Each
        /// call adds another subscription, so calling it twice would run CheckError twice per
        /// change.
        /// </summary>
        internal void Initialize()
        {
            Certificate.ValueList = GetCertificatesList();
            Certificate.PropertyChanged += CheckErrorOnPropertyChanged;

            Cancel();
        }

        internal void Cancel()
        {
        }

        internal bool IsDefaultConfiguration()
        {
            return true;
        }

        internal void SaveInConfiguration()
        {
            // Records the key file path in the configuration. ReadFileCommand calls this only
            // after a read that yields entries.
            Configuration.SetDirectoryKeyFile(KeyFileSelected);
        }

        internal void ReadFileCommand()
        {
            // The order matters: the log is cleared before decrypting so entries from an earlier
            // read are not mixed in, and the lines are sorted before they are shown. The
            // configuration is saved only when at least one entry was read. The finally block ends
            // the waiting state even when decryption throws, and the exception still propagates.
            FrameManager.GetInstance().ReadRunning(ResxStrings.LoadFile);
            try
            {
                LogInit();
                ParseCybleKey(KeysLogger, LogError);
                SortKeyListAndAddToLog();
                LogRefresh();
                if (ProductsCount > 0)
                {
                    SaveInConfiguration();
                    Galrivan.RWCybleTool.Utils.Configuration.SaveKeyDirectoryInConfigFile();
                }
            }
            finally
            {
                FrameManager.GetInstance().EndWaiting();
            }
        }

        /// <summary>
        /// Passed to DecryptFile as its line callback, so each decrypted entry lands in keyList
        /// unsorted.
        /// </summary>
        private void KeysLogger(string text)
        {
            keyList.Add(text);
        }

        /// <summary>
        /// Shared reset used after new selections and before reads. It clears both the visible text
        /// and the collected lines, then announces the count, label and log.
        /// </summary>
        private void LogInit()
        {
            KeyLog = string.Empty;
            keyList.Clear();
            LogRefresh();
        }

        private void LogRefresh()
        {
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.ProductsCount));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.ProductsCountLabel));
            FirePropertyChanged(NameOf<SecurityDataContext>.Property(model => model.KeyLog));
        }

        private IEnumerable<string> GetCertificatesList()
        {
            // Supplies the values for the certificate picker, loaded once in Initialize.
            return CryptorFileHelper.LoadCertificates();
        }

        #endregion

        private void SelectKeyFileDialogToDisplay()
        {
            // Each of these three helpers raises its dialog event only when a handler is attached.
            if (KeyFileDialogToDisplay == null)
            {
                return;
            }

            KeyFileDialogToDisplay(this, new EventArgs());
        }

        internal void KeyFileCommand()
        {
            SelectKeyFileDialogToDisplay();
        }

        private void SelectKeyUpkFileDialogToDisplay()
        {
            if (KeyUpkFileDialogToDisplay == null)
            {
                return;
            }

            KeyUpkFileDialogToDisplay(this, new EventArgs());
        }

        internal void KeyUpkFileCommand()
        {
            SelectKeyUpkFileDialogToDisplay();
        }

        private void SelectKeyMappingIdFileDialogToDisplay()
        {
            if (KeyMappingIdFileDialogToDisplay == null)
            {
                return;
            }

            KeyMappingIdFileDialogToDisplay(this, new EventArgs());
        }

        internal void KeyMappingIdFileCommand()
        {
            SelectKeyMappingIdFileDialogToDisplay();
        }

        private void SortKeyListAndAddToLog()
        {
            // Sorts with the default string comparer and appends one line per entry. KeyLog was
            // emptied by LogInit first, so for ["b","a"] it becomes "a\nb\n".
            keyList.Sort();
            foreach (var key in keyList)
            {
                KeyLog += key + "\n";
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every notification in this class goes through here. It is a no-op when nothing is
        /// subscribed, for example during the constructor.
        /// </summary>
        private void FirePropertyChanged(string name)
        {
            if (PropertyChanged == null)
            {
                return;
            }

            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        private void ParseCybleKey(Action<string> log, Action<string> logError)
        {
            // The secret passed is the certificate value when the type uses a certificate (SSL or
            // EtsCert) and the password otherwise (PGP). The companion paths are passed even when
            // null.
            CryptorFileHelper.DecryptFile(keyFileSelected, CertificateEnabled ? Certificate.Value : Password, KeyUpkFileSelected, keyMappingIdFileSelected, log,
                                        logError, null, false, null);
        }

        #region Fields

        /// <summary>
        /// Filled by KeysLogger during a read and emptied by LogInit. It is readonly, so it is
        /// always the same list instance.
        /// </summary>
        private readonly List<string> keyList;
        private string keyFileSelected;
        private string keyMappingIdFileSelected;
        private string keyUpkFileSelected;
        private string currentKeyDirectory;
        private string password;

        #endregion
    }
}
