/*
 * A Telerik RadDataFilter that restyles the case-sensitivity toggle in its string filter editors.
 * Once the template is applied it listens for each editor the filter creates. For string editors
 * it waits until the editor is loaded, so that its visual children exist. It then looks up the
 * "MatchCaseToggleStyle" resource and applies it to the editor's first ToggleButton.
 */
namespace Galrivan.ClientControl
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Data.DataFilter;
    using Telerik.Windows.Controls.Filtering.Editors;

    public class GalrivanRadDataFilter : RadDataFilter
    {
        static GalrivanRadDataFilter()
        {
            // Points the default style key at this type, so the theme style keyed to
            // GalrivanRadDataFilter is used instead of the base control's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GalrivanRadDataFilter), new FrameworkPropertyMetadata(typeof(GalrivanRadDataFilter)));
        }

        /// <summary>
        /// Inherit
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.EditorCreated += radDataFilter_EditorCreated;
        }

        private void radDataFilter_EditorCreated(object sender, EditorCreatedEventArgs e)
        {
            // Only string editors get the restyle; the as-cast leaves other editor types null, and
            // they are ignored.
            StringFilterEditor stringFilterEditor = e.Editor as StringFilterEditor;

            if (stringFilterEditor != null)
            {
                stringFilterEditor.Loaded += stringFilterEditor_Loaded;
            }
        }

        private void stringFilterEditor_Loaded(object sender, RoutedEventArgs e)
        {
            var stringFilterEditor = (StringFilterEditor)sender;
            // Takes the first ToggleButton found among the editor's children; editors with no
            // toggle are left as they are.
            var matchCaseButton = stringFilterEditor.ChildrenOfType<ToggleButton>().FirstOrDefault();
            if (matchCaseButton != null)
            {
                // FindResource throws if the key resolves nowhere from this control up to the
                // application resources, so the style must be defined in scope.
                Style caseSensitive = (Style)FindResource("MatchCaseToggleStyle");

                matchCaseButton.Style = caseSensitive;
            }
        }
    }
}
