/*
 * A TabControl whose template may hold an add-tab button named PART_AddTabItem. CanAddTabItem
 * stores whether that button is shown, and it applies the setting to the button once the template
 * has been applied. Clicking the button raises the bubbling routed event AddTabItem, which is
 * exposed as AddTabItemEvent. Afterwards it calls the overridable OnAddTabItem hook, so a
 * subclass's hook runs after the routed handlers.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Galrivan.ClientControl
{
    public class GalrivanTabControl : TabControl
    {
        /// <summary>
        /// Set from the template part; null until OnApplyTemplate runs or when the template has no
        /// such button, and every later use checks for that.
        /// </summary>
        private Button addButton;
        /// <summary>
        /// Starts false; the button's visibility is synced to it when the template is applied
        /// and whenever the setter runs afterwards.
        /// </summary>
        private bool canAddTabItem = false;

        /// <summary>
        /// Registered under the name "OnAddTabItem" with bubble routing, so handlers on ancestor
        /// elements also receive it.
        /// </summary>
        public static readonly RoutedEvent AddTabItem = EventManager.RegisterRoutedEvent(
                              "OnAddTabItem", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GalrivanTabControl));

        // Provide CLR accessors for the event
        public event RoutedEventHandler AddTabItemEvent
        {
            add { AddHandler(AddTabItem, value); }
            remove { RemoveHandler(AddTabItem, value); }
        }

        // Hook called after the add-tab event has been raised
        protected virtual void OnAddTabItem()
        {
        }

        #region Configuration Control

        /// <summary>
        /// Override
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            addButton = this.GetTemplateChild("PART_AddTabItem") as Button;

            if (addButton != null)
            {
                // Of the two OnAddTabItem overloads, only the (sender, e) one fits
                // RoutedEventHandler, so the click goes to the public handler.
                this.addButton.Click += new RoutedEventHandler(OnAddTabItem);
                // Applies any value set before the template existed; before this the setter could
                // only store it.
                this.addButton.Visibility = this.canAddTabItem ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool CanAddTabItem
        {
            get
            {
                return this.canAddTabItem;
            }
            set
            {
                this.canAddTabItem = value;

                // Before the template is applied there is no button yet, so only the field changes
                // and OnApplyTemplate shows or hides the button later.
                if (addButton != null)
                {
                    addButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        #endregion

        #region Event handle

        #region OnAddTabItem
        /// <summary>
        /// Ignores the click's own arguments and raises a fresh AddTabItem event with this control
        /// as source.
        /// </summary>
        public void OnAddTabItem(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(GalrivanTabControl.AddTabItem));
            OnAddTabItem();
        }
        #endregion
        #endregion

        static GalrivanTabControl()
        {
            // Selects the theme style keyed to GalrivanTabControl rather than the plain TabControl
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GalrivanTabControl), new FrameworkPropertyMetadata(typeof(GalrivanTabControl)));
        }
    }
}
