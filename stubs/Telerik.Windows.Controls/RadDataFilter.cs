// Stand-in for Telerik UI for WPF (not served by any package registry here): a data filter
// control that announces each filter editor it creates.
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Data.DataFilter;

namespace Telerik.Windows.Controls
{
    public class RadDataFilter : Control
    {
        public event EventHandler<EditorCreatedEventArgs> EditorCreated;

        protected virtual void OnEditorCreated(FrameworkElement editor)
        {
            EditorCreated?.Invoke(this, new EditorCreatedEventArgs(editor));
        }
    }
}

namespace Telerik.Windows.Controls.Data.DataFilter
{
    public class EditorCreatedEventArgs : EventArgs
    {
        public EditorCreatedEventArgs(FrameworkElement editor)
        {
            Editor = editor;
        }

        public FrameworkElement Editor { get; private set; }
    }
}

namespace Telerik.Windows.Controls.Filtering.Editors
{
    /// <summary>
    /// Editor of a text filter.
    /// </summary>
    public class StringFilterEditor : Control
    {
    }
}
