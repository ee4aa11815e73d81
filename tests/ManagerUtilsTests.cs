/*
 * Checks that TemplateManager writes the parameters marked for update to an XML template for a
 * product, reads it back, and applies its values to other parameters. It also checks that a file
 * with another root element leaves nothing to apply. The private SaveFile and LoadFile are called
 * by reflection with paths in a temporary folder made for each test, which skips the program's
 * file dialogs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Galrivan.RWCybleTool.Manager.Utils.Template;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Xunit;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// Configuration templates.
    /// </summary>
    public class ManagerUtilsTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test instance; Dispose deletes it together with its contents.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly TemplateManager templates = new TemplateManager();

        public ManagerUtilsTests()
        {
            new LoggerTool();
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Customer and Encrypted are marked ToUpdate with new values, and Medium is left unmarked,
        /// so only the first two are expected in the saved file.
        /// </summary>
        private static DataParameter[] Parameters(string customerUpdate)
        {
            var customer = DataParameter.Create(24, "Customer", "CustomerId", "old customer", null);
            customer.ToUpdate = true;
            customer.Update = customerUpdate;
            var encrypted = DataParameter.Create(53, "Encrypted", "Encrypted", BoolToString.Convert(false), null);
            encrypted.ToUpdate = true;
            encrypted.Update = BoolToString.Convert(true);
            return new[] { customer, encrypted, DataParameter.Create(3, "Medium", "Medium", "7", null) };
        }

        // The program reaches these past its file dialogs.
        private bool Save(string file, DataParameter[] parameters)
        {
            // SaveFile returns whether it wrote the file; the update callback does nothing here.
            return (bool)typeof(TemplateManager).GetMethod("SaveFile", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(templates, new object[] { file, parameters, ProductType.IntelisMBus, new TemplateManager.CmdUpdateParameters(() => { }) });
        }

        private void Load(string file)
        {
            typeof(TemplateManager).GetMethod("LoadFile", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(templates, new object[] { file, null });
        }

        [Fact]
        public void TemplateIsSavedLoadedAndApplied()
        {
            var file = Path.Combine(folder, "template.xml");
            // A customer update of a single space makes SaveFile return false and write no file,
            // even though Encrypted is still marked.
            Assert.False(Save(file, Parameters(" ")));
            Assert.False(File.Exists(file));

            Assert.True(Save(file, Parameters("customer 42")));
            var saved = XDocument.Load(file).Root;
            Assert.Equal("IntelisMBus", saved.Element("ProductType").Value);
            // Each parameter is saved as an element named by its key, with a value attribute, in
            // parameter order; Medium is absent.
            Assert.Equal(new[] { "CustomerId=customer 42", "Encrypted=true" },
                saved.Element("Parameters").Elements().Select(e => e.Name + "=" + e.Attribute("value").Value));

            Load(file);
            var target = new[] { DataParameter.Create(24, "Customer", "CustomerId", "other", null), DataParameter.Create(53, "Encrypted", "Encrypted", BoolToString.Convert(false), null) };
            // The targets start with other values; after Apply, each is expected to be marked
            // ToUpdate and to carry the template's value.
            templates.Apply(target);
            Assert.All(target, p => Assert.True(p.ToUpdate));
            Assert.Equal(new[] { "customer 42", BoolToString.Convert(true) }, target.Select(p => p.Update));
        }

        [Fact]
        public void AFileThatIsNotATemplateIsRefused()
        {
            var file = Path.Combine(folder, "keys.xml");
            // The root is ExportOutBkmc and not a template root, though it has a Parameters child
            // shaped like a template's.
            new XElement("ExportOutBkmc", new XElement("Parameters", new XElement("CustomerId", new XAttribute("value", "x")))).Save(file);

            Load(file);

            // CanApply(null) returning false shows that LoadFile kept nothing from this file.
            Assert.False(templates.CanApply(null));
        }
    }
}
