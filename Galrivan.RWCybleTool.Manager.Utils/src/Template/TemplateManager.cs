/*
 * Saves, loads and applies configuration templates kept as XML files with a Template root. There
 * are two paths: a list of IDataParameter values, written as a ProductType element plus Parameters
 * children that carry a value attribute, and an IToXml target that writes and reads its own XML
 * group. Saving or loading fills the private template list of name/value pairs, and Apply then
 * pushes those pairs into the parameters or the target, so a save or load must come first;
 * CanApply reports whether one has. Before parsing, loading checks the file against embedded XSD
 * schemas through static state shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Galrivan.Mcn.Utils.Wpf;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.MBus;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Xml;
using Microsoft.Win32;
using ResxStrings = Galrivan.RWCybleTool.Manager.Utils.Resources.ResxStrings;
using ResxErrors  = Galrivan.RWCybleTool.Manager.Utils.Resources.ResxErrors;

namespace Galrivan.RWCybleTool.Manager.Utils.Template
{
    /// <summary>
    ///     Manager for templates
    ///     Save, Open, Load, APPLY  
    /// </summary>
    public class TemplateManager
    {
        #region Constants
        /// <summary>
        /// Boolean values are written to files as these two keys; SaveFileConverter produces them
        /// and ToString turns them back into BoolToString's form when loading.
        /// </summary>
        private const string TrueKey = "true";
        private const string FalseKey = "false";
        #endregion

        #region Properties

        /// <summary>
        /// These three display values get the file name without folder or extension, the Saved,
        /// Loaded or Applied status, and a message made of the two joined by two spaces.
        /// </summary>
        public ViewElement<string> TemplateStatus { get; private set; }
        public ViewElement<string> TemplateName { get; private set; }
        public ViewElement<string> TemplateMessage { get; private set; }
        /// <summary>
        /// Plain string status, set in the constructor and again on save, load error, load and
        /// apply.
        /// </summary>
        public string StatusTemplate { get; private set; }
        #endregion
            
        #region Class UpdateElem
        /// <summary>Helper Class</summary>
        private class UpdateElem
        {
            #region Properties

            public string Name { get; private set; }
            public string Value { get; private set; }

            #endregion

            /// <summary>
            ///     Initializes a new instance of the UpdateElem class.
            /// </summary>
            /// <param name="name"></param>
            /// <param name="value"></param>
            public UpdateElem(string name, string value)
            {
                this.Name = name;
                this.Value = value;
            }
           
        }
        #endregion

        #region Memebers

        /// <summary>
        /// Null after a failed load or after a save with nothing to write; both null and an empty
        /// list make CanApply false.
        /// </summary>
        private List<UpdateElem> template;

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="TemplateManager" /> class.</summary>
        public TemplateManager()
        {
            TemplateStatus  = new ViewElement<string>();
            TemplateName    = new ViewElement<string>();
            TemplateMessage = new ViewElement<string>();
            StatusTemplate = string.Format(ResxStrings.NoTemplate, TemplateName.Value);
            template = new List<UpdateElem>();
        }

        #endregion
        
        #region Save
        /// <summary>
        ///     Метод вызывает  диалоговое окно записать в файл 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="parameters"></param>
        public void SaveFile(IEnumerable<IDataParameter> parameters, ProductType type, CmdUpdateParameters cmd)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                DefaultExt = @".xml",
                Filter = ResxStrings.XMLDocuments + @" (.xml)|*.xml",
                InitialDirectory = Galrivan.RWCybleTool.Utils.Configuration.StoragePath
            };

            bool? result = saveFileDialog.ShowDialog();
            // Only an explicit false cancels; a null dialog result continues to the save.
            if (result == false)
                return;

            if (SaveFile(saveFileDialog.FileName, parameters, type, cmd))
                StatusTemplate = string.Format(ResxStrings.TemplateSaved, TemplateName.Value);
        }

        /// <summary>
        ///     Метод пытется записать в файл параметры FW
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="parameters"></param>
        /// <param name="type"></param>
        private bool SaveFile(string filename, IEnumerable<IDataParameter> parameters, ProductType type, CmdUpdateParameters cmd)
        {
            // cmd runs first so the parameters hold their current Update values before they are
            // read; any exception from cmd or from the save, including the ApplicationException
            // for a rejected parameter, ends in the catch below with an error message and false.
            try
            {
                cmd();
                return SaveFileTry(filename, parameters, type);
            }
            catch (Exception)
            {

                Logger.ErrorSend(string.Format("ParametersView - {0}.", ResxStrings.ErrorSavingConfigurationFile));
                Logger.UIMessage(ResxStrings.ErrorSavingConfigurationFile,
                                                     ResxStrings.CybleConfiguration,
                                                     false);
                return false;
            }
        }

        /// <summary>
        /// Saves an IToXml target; unlike the parameter path, no ProductType element is added here,
        /// so LoadElements can later read the file only if the target's own XML contains a matching
        /// ProductType element.
        /// </summary>
        public void SaveFile(IToXml target)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                DefaultExt = @".xml",
                Filter = ResxStrings.XMLDocuments + @" (.xml)|*.xml",
                InitialDirectory = Galrivan.RWCybleTool.Utils.Configuration.StoragePath
            };

            bool? result = saveFileDialog.ShowDialog();
            if (result == false)
                return;

            if (SaveFileTry(saveFileDialog.FileName, target))
                StatusTemplate = string.Format(ResxStrings.TemplateSaved, TemplateName.Value);
        }

        private bool SaveFileTry(string filename, IToXml target)
        {
            var xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "yes"));
                XmlElement rootNode = xmlDoc.CreateElement("Template");
                // The target's string is parsed as the inner XML of Template; if it is not
                // well-formed or Save fails, the catch reports it as no data to save.
                rootNode.InnerXml = target.ToXmlTemplate();
                xmlDoc.AppendChild(rootNode);
                xmlDoc.Save(filename);
            }
            catch (Exception)
            {
                TemplateMessage.Value = ResxStrings.TemplateNoDataToSave;
                Logger.ErrorSend(TemplateMessage);
                Logger.UIMessage(TemplateMessage, ResxStrings.CybleConfiguration, false);
                return false;
            }

            TemplateStatus.Value = ResxStrings.Saved;
            // Example: for a file at C:\t\a.xml, TemplateName becomes a.
            TemplateName.Value = NameInPath(filename);
            TemplateMessage.Value = TemplateName.Value + "  " + TemplateStatus.Value;
            return true;
        }
        /// <summary>
        ///     Метод пытется записать в файл параметры FW
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="parameters"></param>
        /// <param name="type"></param>
        private bool SaveFileTry(string filename, IEnumerable<IDataParameter> parameters, ProductType type)
        {

            // The list is rebuilt here so that it holds exactly what is written; after a
            // successful save it can be applied without a load.
            template = new List<UpdateElem>();
            var xmlDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
            var rootNode = new XElement("Template");

            xmlDoc.Add(rootNode);
            var prType = new XElement("ProductType");
            prType.Value = type.ToString();
            rootNode.Add(prType);

            var param = new XElement("Parameters");
            foreach (IDataParameter elem in parameters)
            {
                // The first rejected parameter throws before anything is written, and the caller's
                // catch reports the error.
                if (SaveFileTryLoop(elem, param) != true)
                    throw new System.ApplicationException(ResxErrors.ValidationXML +  " - " + elem.ShortName);
            }

            rootNode.Add(param);

            // No parameter was marked for update, so no file is written and the template is set to
            // null, which disables Apply.
            if (template.Count == 0)
            {
                template = null;
                TemplateMessage.Value = ResxStrings.TemplateNoDataToSave;
                Logger.ErrorSend(TemplateMessage);
                Logger.UIMessage(TemplateMessage, ResxStrings.CybleConfiguration, false);
                return false;
            }

            xmlDoc.Save(filename);

            TemplateStatus.Value = ResxStrings.Saved;
            TemplateName.Value = NameInPath(filename);
            TemplateMessage.Value = TemplateName.Value + "  " + TemplateStatus.Value;
            return true;
        }
        /// <summary>
        ///     Метод пытется записать заначение в структуру на запись в файл   
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="param"></param>
        private bool SaveFileTryLoop(IDataParameter elem, XElement param)
        {
            // Parameters not marked for update are skipped without error and are not written.
            if (elem.ToUpdate != true)
                return true;

            //Customer ID может быть пустым и сохраняется в template
            if (string.IsNullOrWhiteSpace(elem.Update) && elem.Name != Galrivan.RWCybleTool.Utils.Resources.ResxStrings.CustomerID)
                return false;

            // ShortName becomes the element name, so it must be a valid XML name or the XElement
            // constructor throws.
            var updt = new XElement(elem.ShortName);
            updt.SetAttributeValue("value", SaveFileConverter(elem.Update));
            param.Add(updt);

            // The list keeps the raw Update text, while the file gets the converted value.
            template.Add(new UpdateElem(elem.ShortName, elem.Update));

            return true;
        }
        /// <summary>
        ///     Функция конвертирует bullean значение в соответствии с Key  
        /// </summary>
        /// <param name="value"></param>
        private static string SaveFileConverter(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return string.Empty;

            if (BoolToString.IsBoolean(value) != true)
                return value;

            if (BoolToString.Convert(value) != true)
                return FalseKey;
            
            return TrueKey;
        }
        #endregion

        #region Load
        /// <summary>
        ///     Метод вызывает диалоговое окно для чтения файла  
        /// </summary>
        /// <param name="target"></param>
        public void LoadFile(IToXml target = null)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                DefaultExt = ".xml",
                Filter = ResxStrings.XMLDocuments +  @" (.xml)|*.xml",
                InitialDirectory = Galrivan.RWCybleTool.Utils.Configuration.StoragePath
            };

            bool? result = openFileDialog.ShowDialog();
            // A false or null dialog result leaves the current template untouched.
            if (result != true)
                return;

            LoadFile(openFileDialog.FileName, target);

            // After a failed or empty load the display values are cleared; otherwise the name is
            // taken from the chosen file and the status set to Loaded.
            if (template == null || template.Count == 0)
            {
                TemplateInfoReset();
                return;
            }

            TemplateName.Value = NameInPath(openFileDialog.FileName);
            TemplateToLoaded();
        }
       
        private void LoadFile(string filename, IToXml target)
        {
            // Starts a new list so entries from an earlier save or load don't mix with this
            // file's.
            template = new List<UpdateElem>();
            Log(Logger.Level.INFORMATION, "------------------------   Load template   -----------------");
            try
            {
                Validation(filename);
                // Validation reports problems itself through its callback, so an invalid file goes
                // to the no-log error path to avoid a second message.
                if (!xmlValid)
                    throw new NotToLogException();

                var xmlDoc = XDocument.Load(filename);
                // A target means the IToXml format is read; without one, the Parameters format is
                // read.
                if (target != null)
                    LoadElements(xmlDoc,  target);
                else
                    LoadToParameters(xmlDoc);

            }
            catch (NotToLogException)
            {
                LoadFileOnError(true);
            }
            catch (Exception)
            {
                LoadFileOnError();
            }
            Log(Logger.Level.INFORMATION, "----------------------------------------------------------");
        }

        
        private bool LoadToParameters(XDocument xmlDoc)
        {
            // Reads every child of each Parameters element at any depth, using the element's name
            // as the entry name and its value attribute, converted by ToString, as the value.
            var node = xmlDoc.Descendants("Parameters");
            foreach (XElement elem in node.Elements())
                AddElem(elem.Name.ToString(), ToString(elem));

            // An empty result throws so that LoadFile's error path clears the template and reports
            // a read error.
            if (template.Count == 0)
                throw new System.Exception();

            return true;
        }

        private bool LoadElements(XDocument xmlDoc, IToXml target)
        {
            // First throws when no ProductType element exists, and a product type that differs
            // from the target's throws too; both end in LoadFile's general catch with a read
            // error.
            var header = xmlDoc.Descendants().First(arg => arg.Name == "ProductType");
            if (header == null)
                throw new TypeLoadException();

            if (ProductHelper.ProductType(header.Value) != target.ProductType)
                throw new TypeLoadException();

            var node = xmlDoc.Descendants(target.XmlGroupName);
            foreach (XElement elem in node.Elements())
                AddElem(target.XmlGetName(elem), elem.Value);
           
            if (template.Count == 0)
                throw new System.Exception();

            return true;
        }
        
        /// <summary>
        ///     Метод для обработки нестандартных ситуаций
        /// </summary>
        private void LoadFileOnError(bool noLog = false)
        {
            // Clearing the template disables Apply, and StatusTemplate is rebuilt after the reset,
            // so it uses the cleared name.
            template = null;
            TemplateInfoReset();
            StatusTemplate = string.Format(ResxStrings.NoTemplate, TemplateName.Value);
            string msg = String.Format("TemplateManager - {0}.", ResxStrings.ErrorReadingConfigurationFile);
            if (noLog)
                return;

            Logger.ErrorSend(msg);
            Logger.UIMessage(ResxStrings.ErrorReadingConfigurationFile,
                                 ResxStrings.CybleConfiguration,
                                 false);
        }

        /// <summary>
        ///     Helper function for converting the boolean value
        /// </summary>
        /// <param name="elem"></param>
        private static String ToString(XElement elem)
        {
            // Reverses SaveFileConverter. Example: value="true" gives BoolToString.Convert(true),
            // value="5" gives "5", and a missing attribute gives an empty string.
            var result = elem.Attribute("value");
            if (result == null)
                return String.Empty;

            if (String.CompareOrdinal(result.Value, TrueKey) != 0 && String.CompareOrdinal(result.Value, FalseKey) != 0)
                return result.Value;

            return BoolToString.Convert(String.CompareOrdinal(result.Value, TrueKey) == 0);
        }
        /// <summary>
        ///     Добавляет параметр в template     
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private void AddElem(String name, String value)
        {
            // Duplicate names are kept: Value returns the first match, while on the parameter path
            // Apply sets each match in turn, so the later entry wins.
            var elem = new UpdateElem(name, value);
            template.Add(elem);
            Log(Logger.Level.INFORMATION, String.Format("LoadFile Element [{0} = {1}]", elem.Name, elem.Value));
        }
      
        /// <summary>
        ///     Helper function 
        /// </summary>
        private void TemplateInfoReset()
        {
            TemplateStatus.Value = TemplateName.Value = TemplateMessage.Value = String.Empty;
        }
        #endregion

        #region Apply
        
        /// <summary>
        ///     Helper function(CommandBinding) 
        /// </summary>
        /// <param name="obj"></param>
        public bool CanApply(Object obj)
        {
            // The argument is ignored; the result depends only on whether a template is held.
            return template != null && template.Count != 0;
        }
        /// <summary>
        ///     Метод передает параметр в преобразовтель параметров  
        /// </summary>
        public void Apply(IEnumerable<IDataParameter> parameters)
        {
            Apply(parameters, null);
        }
        public void Apply(IToXml target)
        {
            Apply(null, target);
        }
        private void Apply(IEnumerable<IDataParameter> parameters, IToXml target)
        {
            // Returns silently when nothing has been loaded or saved.
            if (CanApply(null) != true)
                return;

            Log(Logger.Level.INFORMATION, "--------------------------  Apply   -----------------------");
            try
            {
                if (parameters != null)
                {
                    foreach (IDataParameter elem in parameters)
                        Log(Logger.Level.INFORMATION, String.Format("Apply parameters [{0} = {1}]", elem.Name, elem.Value));
                }

                foreach (UpdateElem elem in template)
                    Log(Logger.Level.INFORMATION, String.Format("Apply template [{0} = {1}]", elem.Name, elem.Value));

                // A target receives every entry through XmlUpdate, and on the parameter path
                // entries with no matching ShortName are skipped.
                foreach (UpdateElem elem in template)
                {
                    if (target != null)
                        ApplyTryLoop(elem, target);
                    else
                        ApplyTryLoop(elem, parameters);
                }
                // Not reached if an entry throws; the error is only logged, and updates made
                // before the failure stay in place.
                TemplateToApplied();
            }
            catch (Exception exc)
            {
                Log(Logger.Level.ERROR, "->Apply Error " + exc.Message);
            }
            Log(Logger.Level.INFORMATION, "----------------------------------------------------------");
        }
        /// <summary>
        ///     Get value  
        /// </summary>
        /// <param name="name"></param>
        public string Value(string name)
        {
            // An entry stored with an empty value can't be told apart from a missing one here.
            if (template == null || template.Count == 0)
                return string.Empty;

            var find = template.Where(arg => String.CompareOrdinal(arg.Name, name) == 0);
            if (find.Any())
                return find.ElementAt(0).Value;

            return string.Empty;
        }

        private static bool ApplyTryLoop(UpdateElem elem, IEnumerable<IDataParameter> parameters)
        {
            // Takes the first parameter whose ShortName equals the entry name by ordinal
            // comparison, marks it for update and sets its Update to the stored value, which for
            // loaded booleans is already in BoolToString's form.
            IDataParameter areConfigredParam = parameters.FirstOrDefault(arg => arg.ShortName == elem.Name);
            if (areConfigredParam == null)
                return false;

            areConfigredParam.ToUpdate = true;
            areConfigredParam.Update = elem.Value;

            return true;
        }

        private static bool ApplyTryLoop(UpdateElem elem,  IToXml target)
        {
            target.XmlUpdate(elem.Name, elem.Value);
            return true;
        }

        private void TemplateToApplied()
        {
            // After a reset the name and status are empty, so the status is not set to Applied.
            if (String.IsNullOrEmpty(TemplateName.Value) || String.IsNullOrEmpty(TemplateStatus.Value))
                return;

            TemplateStatus.Value = ResxStrings.Applied;
            StatusTemplate = string.Format(ResxStrings.TemplateApplied, TemplateName.Value);
            TemplateMessage.Value = TemplateName.Value + "  " + TemplateStatus.Value; 
        }
        public void ApplyIsGas(IDataParameter medium)
        {
            if (medium == null)
                return;
            string data = Value(medium.ShortName);
            // An empty stored value is never applied here.
            if (data == String.Empty)
                return;
                
            // && binds before ||, so this skips when the medium already has this exact update
            // pending, or when its current Value already equals the template value; for example,
            // Value "7" with template "7" changes nothing.
            if (medium.ToUpdate && String.CompareOrdinal(medium.Update, data) == 0 ||
                String.CompareOrdinal(medium.Value, data) == 0)
                return;

            medium.ToUpdate = true;
            medium.Update = data;
        }
        public void ApplyPulseX10Init(IDataParameter medium, IDataParameter pulseX10)
        {
            if (medium == null)
                return;

            // medium.Value is parsed as a byte, which throws for text that is not a number from 0
            // to 255, and MBusHeader maps it to a device type; for Gas the pulse parameter is left
            // as it is, otherwise it is set to false.
            if (pulseX10 == null || DeviceType.Gas == MBusHeader.GetDevice(Byte.Parse(medium.Value)))
                return;

            var param = pulseX10 as DataParameter;
            // SetValue exists only on the concrete DataParameter, so any other IDataParameter
            // implementation throws here.
            if (param == null)
                throw new InvalidCastException("TemplateManager.ApplyPulseX10Init");

            param.SetValue(BoolToString.Convert(false));
        }
        public void TemplateToLoaded()
        {
            // Public so the status can be set to Loaded for a name set earlier; it does nothing
            // without a name.
            if (String.IsNullOrEmpty(TemplateName.Value))
                return;

            TemplateStatus.Value = ResxStrings.Loaded;
            StatusTemplate = string.Format(ResxStrings.TemplateLoaded, TemplateName.Value);
            TemplateMessage.Value = TemplateName.Value + "  " + TemplateStatus.Value; 
        }
        #endregion

        #region Schema
        /// <summary>
        /// Static, so every TemplateManager instance shares this validation state and only one
        /// validation should run at a time.
        /// </summary>
        private static bool xmlValid;
        private static bool xmlIsFirst;
        private static bool xmlFallbackDone;
        private static string xmlPath;

        /// <summary>
        ///     Validation function  
        /// </summary>
        /// <param name="path"></param>
        /// <param name="first"></param>
        private static void Validation(string path, bool first = true)
        {
            xmlValid= true;
            xmlIsFirst = first;
            xmlFallbackDone = false;
            xmlPath = path;

            string xmlFile = first ? "TemplateValidation.xsd" : "Template.xsd";
            var manifestResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            foreach (string name in manifestResourceNames)
            {
                // Takes the first embedded resource whose name contains the schema file name.
                if(name.IndexOf(xmlFile) < 0)
                    continue;

                xmlFile = name; 
                break;
            }

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(xmlFile))
            {
                // If no resource name matched, the short file name is looked up as it is; a
                // missing stream throws here and reaches LoadFile's general catch.
                if (stream == null)
                    throw new ApplicationException(String.Format("Embedded resource \"{0}\" could not be found", xmlFile));

                XmlSchema schema = XmlSchema.Read(stream, null);
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.Schemas.Add(schema); 
                settings.ValidationType = ValidationType.Schema;
                settings.ValidationEventHandler += ValidationCallBack;

                using (XmlReader reader = XmlReader.Create(path, settings))
                {
                    // Reads to the end, or stops at the first read after the callback clears
                    // xmlValid.
                    while (reader.Read() &&  xmlValid){}
                }
            }
        }

        private static void ValidationCallBack(Object sender, ValidationEventArgs e)
        {
            // Once the second pass has run, later events from the first reader are ignored.
            if (xmlFallbackDone)
                return;

            //first schema failed -> validation with second schema
            if (xmlIsFirst)
            {
                // The second pass resets xmlValid and xmlIsFirst; its result is kept.
                Validation(xmlPath, false);
                // Set only after the nested pass returns, because that pass sets it to false when
                // it starts.
                xmlFallbackDone = true;
                return;
            }

            // A second-pass error marks the file invalid, which stops both reader loops, and the
            // message shown here is why LoadFile does not report the error again.
            xmlValid = false;
            Log(Logger.Level.INFORMATION, string.Format("Validation error in line:{0} position:{1} {2}", e.Exception.LineNumber, e.Exception.LinePosition, e.Exception.Message));
            Logger.UIMessage(ResxErrors.ValidationXML, ResxStrings.Template);
        }

        #endregion

        #region Private mwthods
        private static string NameInPath(string path)
        {
            // The backslash is used when one is found past the start of the path; otherwise the
            // last forward slash is used.
            int nameStart = path.LastIndexOf('\\') > 0 ? path.LastIndexOf('\\') : path.LastIndexOf('/');
            int extPosition = path.LastIndexOf('.');

            // The test sees the index before the increment, which then moves past the separator.
            // Example: for C:\t\a.xml the separator is at 4 and the dot at 6, giving Substring(5,
            // 1) = "a"; with no separator or no dot the whole path is returned.
            if (nameStart++ < 0 || extPosition < 0)
                return path;

            return path.Substring(nameStart, extPosition - nameStart);
        }
        private static void Log(Logger.Level level, string msg)
        {
            var log = Logger.Instance;
            // Logging is skipped when no Logger instance exists.
            if (log == null)
                return;
            msg = "TemplateManager " + msg;
            log.Log(Logger.Module.INTERFACE, level, msg);
        }
        #endregion

        /// <summary>
        /// Called by SaveFile just before the parameters are written.
        /// </summary>
        public delegate void CmdUpdateParameters();
    }
}
