/*
 * A WPF user control that holds five nullable rights flags (create, read, update, delete and
 * execute), a selected permission object with its list, a selected specific permission with its
 * list, and the caption for an "all" checkbox, each as a dependency property. Values reach and
 * leave the control only through SetValue, so bindings and styles can drive them. Two handlers for
 * the "all" checkbox write true or false into all five rights flags at once. A private flag stops
 * those handlers from running inside each other while that write is in progress.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Telerik.Windows.Controls;


namespace Galrivan.ClientControl
{
    /// <summary>
    /// Logique d'interaction pour GalrivanPermissionGrid.xaml
    /// </summary>
    public partial class GalrivanPermissionGrid : UserControl
    {

        #region Construct

        /// <summary>
        /// Builds the control's visual tree from its markup. Named elements and any handlers
        /// attached there exist only after InitializeComponent returns.
        /// </summary>
        public GalrivanPermissionGrid()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Dependency property

        /// <summary>
        /// Nullable so each right can be true, false or null. Null is the registered default, so a
        /// right reads null until something sets it.
        /// </summary>
        public Nullable<bool> IsRightCreate
        {
            // Unboxing a stored null into Nullable<bool> gives null rather than throwing, so this
            // getter is safe before any value is set.
            get { return (Nullable<bool>)GetValue(IsRightCreateProperty); }
            set { SetValue(IsRightCreateProperty, value); }
        }

        /// <summary>
        /// The registered name must match the CLR property name, or bindings in markup will not
        /// resolve. The metadata sets null as the default and attaches the change callback.
        /// </summary>
        public static readonly DependencyProperty IsRightCreateProperty =
            DependencyProperty.Register("IsRightCreate",
                typeof(Nullable<bool>),
                typeof(GalrivanPermissionGrid),
                new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(OnIsRightCreatePropertyChanged)));

        /// <summary>
        /// WPF calls this after each effective value change, passing old and new values in e. Its
        /// body is empty, so this control has no side effect of its own when the right changes.
        /// </summary>
        private static void OnIsRightCreatePropertyChanged(
            DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// RightRead
        /// </summary>
        public Nullable<bool> IsRightRead
        {
            get { return (Nullable<bool>)GetValue(IsRightReadProperty); }
            set { SetValue(IsRightReadProperty, value); }
        }

        public static readonly DependencyProperty IsRightReadProperty =
            DependencyProperty.Register("IsRightRead",
                typeof(Nullable<bool>),
                typeof(GalrivanPermissionGrid),
                new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(OnIsRightReadPropertyChanged)));

        private static void OnIsRightReadPropertyChanged(
            DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// RightUpdate
        /// </summary>
        public Nullable<bool> IsRightUpdate
        {
            get { return (Nullable<bool>)GetValue(IsRightUpdateProperty); }
            set { SetValue(IsRightUpdateProperty, value); }
        }

        public static readonly DependencyProperty IsRightUpdateProperty =
            DependencyProperty.Register("IsRightUpdate",
                typeof(Nullable<bool>),
                typeof(GalrivanPermissionGrid),
                new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(OnIsRightUpdatePropertyChanged)));

        private static void OnIsRightUpdatePropertyChanged(
            DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// RightDelete
        /// </summary>
        public Nullable<bool> IsRightDelete
        {
            get { return (Nullable<bool>)GetValue(IsRightDeleteProperty); }
            set { SetValue(IsRightDeleteProperty, value); }
        }

        public static readonly DependencyProperty IsRightDeleteProperty =
            DependencyProperty.Register("IsRightDelete",
                typeof(Nullable<bool>),
                typeof(GalrivanPermissionGrid),
                new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(OnIsRightDeletePropertyChanged)));

        private static void OnIsRightDeletePropertyChanged(
            DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// RightExecute
        /// </summary>
        public Nullable<bool> IsRightExecute
        {
            get { return (Nullable<bool>)GetValue(IsRightExecuteProperty); }
            set { SetValue(IsRightExecuteProperty, value); }
        }

        public static readonly DependencyProperty IsRightExecuteProperty =
            DependencyProperty.Register("IsRightExecute",
                typeof(Nullable<bool>),
                typeof(GalrivanPermissionGrid),
                new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(OnIsRightExecutePropertyChanged)));

        private static void OnIsRightExecutePropertyChanged(
            DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Object permission selected
        /// </summary>
        public object SelectedObjectPermission
        {
            get { return GetValue(SelectedObjectPermissionProperty); }
            set { SetValue(SelectedObjectPermissionProperty, value); }
        }

        /// <summary>
        /// Typed as object so any item type can be stored, with no cast and no validation by the
        /// control.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectPermissionProperty =
            DependencyProperty.Register("SelectedObjectPermission",
                typeof(object),
                typeof(GalrivanPermissionGrid),
                new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(OnSelectedObjectPermissionPropertyChanged)));

        private static void OnSelectedObjectPermissionPropertyChanged(
            DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Object list to bind for user admi
        /// </summary>
        public List<object> ObjectPermissions
        {
            // WPF checks the stored type against the registration, so only a List<object> (or
            // null) can be set. A List of any other element type is rejected when it is assigned.
            get { return (List<object>)GetValue(ObjectPermissionsProperty); }
            set { SetValue(ObjectPermissionsProperty, value); }
        }

        /// <summary>
        /// The change callback fires only when a different list reference is assigned. Adding items
        /// to or removing them from the same List raises nothing, because List&lt;object&gt; does
        /// not send change notifications.
        /// </summary>
        public static readonly DependencyProperty ObjectPermissionsProperty =
            DependencyProperty.Register("ObjectPermissions",
                    typeof(List<object>),
                    typeof(GalrivanPermissionGrid),
                    new FrameworkPropertyMetadata(null,
                        new PropertyChangedCallback(
                            OnObjectPermissionsPropertyChanged)));

        private static void OnObjectPermissionsPropertyChanged(
          DependencyObject source,
          DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Object Specific rights selected
        /// </summary>
        public object SelectedObjectSpecPermission
        {
            // This property and its list are registered with a default only and no callback, so
            // nothing in the control reacts when they change.
            get { return GetValue(SelectedObjectSpecPermissionProperty); }
            set { SetValue(SelectedObjectSpecPermissionProperty, value); }
        }

        public static readonly DependencyProperty SelectedObjectSpecPermissionProperty =
            DependencyProperty.Register("SelectedObjectSpecPermission",
                typeof(object),
                typeof(GalrivanPermissionGrid),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Object Specific rights list
        /// </summary>
        public List<object> ObjectSpecPermissions
        {
            get { return (List<object>)GetValue(ObjectSpecPermissionsProperty); }
            set { SetValue(ObjectSpecPermissionsProperty, value); }
        }

        public static readonly DependencyProperty ObjectSpecPermissionsProperty =
            DependencyProperty.Register("ObjectSpecPermissions",
                typeof(List<object>),
                typeof(GalrivanPermissionGrid),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Defines Text for All checkbox
        /// </summary>
        public string TextAll
        {
            // The caption for the "all" checkbox. It defaults to null and uses UIPropertyMetadata,
            // with no callback.
            get { return (string)GetValue(TextAllProperty); }
            set { SetValue(TextAllProperty, value); }
        }

        // Using a DependencyProperty as the backing store for TextAll.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextAllProperty =
            DependencyProperty.Register("TextAll", typeof(string), typeof(GalrivanPermissionGrid), new UIPropertyMetadata(null));

        #endregion

        /// <summary>
        /// Reentrancy guard shared by both "all" handlers. While it is true, a nested call of
        /// either handler returns at once. Any change event raised while the five rights are being
        /// written therefore cannot start a second pass.
        /// </summary>
        private bool RunCheckBox;

        /// <summary>
        /// Sets every right to true. Example: if Read was false and the others were null, all five
        /// read true afterward.
        /// </summary>
        private void CheckBoxAll_Checked(object sender, RoutedEventArgs e)
        {
            if (!RunCheckBox)
            {
                // The guard is raised before the five writes and lowered after them, so the whole
                // batch counts as one operation.
                RunCheckBox = true;
                this.IsRightCreate = true;
                this.IsRightRead = true;
                this.IsRightUpdate = true;
                this.IsRightDelete = true;
                this.IsRightExecute = true;
                RunCheckBox = false;
            }
        }

        /// <summary>
        /// Sets every right to false, not back to null. Once it has run, the null "unset" state is
        /// gone until something assigns null again. Each assignment is independent, so doing Read
        /// before Create has no effect on the outcome.
        /// </summary>
        private void CheckBoxAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!RunCheckBox)
            {
                RunCheckBox = true;
                this.IsRightRead = false;
                this.IsRightCreate = false;
                this.IsRightUpdate = false;
                this.IsRightDelete = false;
                this.IsRightExecute = false;
                // Lowering the guard lets later user clicks on the "all" checkbox take effect
                // again.
                RunCheckBox = false;
            }
        }
    }
}
