/*
 * Exposes the editing commands, modes and zoom state for this toolbar as dependency properties,
 * which the hosting view fills through bindings. The XAML binds to this control by element name:
 * the zoom combo box takes its items from CobScaleSource and writes its selected item back through
 * SelectedViewScaling. SelectedViewScaling binds two-way by default, so the user's choice flows
 * out to the host's binding. The toolbar itself never executes any of the commands, and each one
 * stays null until the host binds it. Button clicks routed to ButtonClick move keyboard focus away
 * from the zoom combo box, which needs the field that InitializeComponent sets.
 */
using Elp.Defines;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewModels = EasyLayoutPrint.ViewModels.Defines;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// ToolBar.xaml の相互作用ロジック
    /// </summary>
    public partial class ToolBar : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Current editing mode, EnumModeType.Normal unless the host sets it. This one is
        /// registered with a literal name rather than nameof, so that string must keep matching the
        /// property name for XAML and bindings to resolve it.
        /// </summary>
        public EnumModeType EditMode
        {
            get { return (EnumModeType)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }
        public static readonly DependencyProperty EditModeProperty =
            DependencyProperty.Register(
                "EditMode",
                typeof(EnumModeType),
                typeof(ToolBar),
                new PropertyMetadata(EnumModeType.Normal)
                );

        /// <summary>
        /// Each ICommand property below follows the same pattern: a CLR wrapper over a registered
        /// dependency property with a null default, so a control bound to an unset command has
        /// nothing to run until the host supplies one.
        /// </summary>
        public ICommand UndoCommand
        {
            // The wrappers only call GetValue and SetValue. Bindings and styles set the dependency
            // property directly without passing through them, so any logic added inside a wrapper
            // would be skipped.
            get { return (ICommand)GetValue(UndoCommandProperty); }
            set { SetValue(UndoCommandProperty, value); }
        }
        public static readonly DependencyProperty UndoCommandProperty =
            DependencyProperty.Register(
                nameof(UndoCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        public ICommand RedoCommand
        {
            get { return (ICommand)GetValue(RedoCommandProperty); }
            set { SetValue(RedoCommandProperty, value); }
        }
        public static readonly DependencyProperty RedoCommandProperty =
            DependencyProperty.Register(
                nameof(RedoCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        public ICommand CopyCommand
        {
            get { return (ICommand)GetValue(CopyCommandProperty); }
            set { SetValue(CopyCommandProperty, value); }
        }
        public static readonly DependencyProperty CopyCommandProperty =
            DependencyProperty.Register(
                nameof(CopyCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        public ICommand PasteCommand
        {
            get { return (ICommand)GetValue(PasteCommandProperty); }
            set { SetValue(PasteCommandProperty, value); }
        }
        public static readonly DependencyProperty PasteCommandProperty =
            DependencyProperty.Register(
                nameof(PasteCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register(
                nameof(DeleteCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        public ICommand FitCommand
        {
            get { return (ICommand)GetValue(FitCommandProperty); }
            set { SetValue(FitCommandProperty, value); }
        }
        public static readonly DependencyProperty FitCommandProperty =
            DependencyProperty.Register(
                nameof(FitCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        /// <summary>
        /// InscribedCommand and CircumscribedCommand are separate slots beside FitCommand. The
        /// toolbar only stores them and never invokes them itself.
        /// </summary>
        public ICommand InscribedCommand
        {
            get { return (ICommand)GetValue(InscribedCommandProperty); }
            set { SetValue(InscribedCommandProperty, value); }
        }
        public static readonly DependencyProperty InscribedCommandProperty =
            DependencyProperty.Register(
                nameof(InscribedCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        public ICommand CircumscribedCommand
        {
            get { return (ICommand)GetValue(CircumscribedCommandProperty); }
            set { SetValue(CircumscribedCommandProperty, value); }
        }
        public static readonly DependencyProperty CircumscribedCommandProperty =
            DependencyProperty.Register(
                nameof(CircumscribedCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        public ICommand LeftTurnCommand
        {
            get { return (ICommand)GetValue(LeftTurnCommandProperty); }
            set { SetValue(LeftTurnCommandProperty, value); }
        }
        public static readonly DependencyProperty LeftTurnCommandProperty =
            DependencyProperty.Register(
                nameof(LeftTurnCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        public ICommand RightTurnCommand
        {
            get { return (ICommand)GetValue(RightTurnCommandProperty); }
            set { SetValue(RightTurnCommandProperty, value); }
        }
        public static readonly DependencyProperty RightTurnCommandProperty =
            DependencyProperty.Register(
                nameof(RightTurnCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        public ICommand TrimmingCommand
        {
            get { return (ICommand)GetValue(TrimmingCommandProperty); }
            set { SetValue(TrimmingCommandProperty, value); }
        }
        public static readonly DependencyProperty TrimmingCommandProperty =
            DependencyProperty.Register(
                nameof(TrimmingCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        /// <summary>
        /// State flag the host supplies, false by default. It is kept apart from TrimmingCommand,
        /// which carries the action, and nothing in this class changes it.
        /// </summary>
        public bool IsTrimmingMode
        {
            get { return (bool)GetValue(IsTrimmingModeProperty); }
            set { SetValue(IsTrimmingModeProperty, value); }
        }
        public static readonly DependencyProperty IsTrimmingModeProperty =
            DependencyProperty.Register(
                nameof(IsTrimmingMode),
                typeof(bool),
                typeof(ToolBar),
                new PropertyMetadata(false)
                );

        public ICommand MarginCutCommand
        {
            get { return (ICommand)GetValue(MarginCutCommandProperty); }
            set { SetValue(MarginCutCommandProperty, value); }
        }
        public static readonly DependencyProperty MarginCutCommandProperty =
            DependencyProperty.Register(
                nameof(MarginCutCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        public ICommand ArrangeCommand
        {
            get { return (ICommand)GetValue(ArrangeCommandProperty); }
            set { SetValue(ArrangeCommandProperty, value); }
        }
        public static readonly DependencyProperty ArrangeCommandProperty =
            DependencyProperty.Register(
                nameof(ArrangeCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        public ICommand ViewRotateCommand
        {
            get { return (ICommand)GetValue(ViewRotateCommandProperty); }
            set { SetValue(ViewRotateCommandProperty, value); }
        }
        public static readonly DependencyProperty ViewRotateCommandProperty =
            DependencyProperty.Register(
                nameof(ViewRotateCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );
        public ICommand GridCommand
        {
            get { return (ICommand)GetValue(GridCommandProperty); }
            set { SetValue(GridCommandProperty, value); }
        }
        public static readonly DependencyProperty GridCommandProperty =
            DependencyProperty.Register(
                nameof(GridCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );


        public ICommand ViewScaleCommand
        {
            get { return (ICommand)GetValue(ViewScaleCommandProperty); }
            set { SetValue(ViewScaleCommandProperty, value); }
        }
        public static readonly DependencyProperty ViewScaleCommandProperty =
            DependencyProperty.Register(
                nameof(ViewScaleCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        /// <summary>
        /// Zoom level chosen in ViewScaleComboBox, ViewScalingTypes.OneHundred by default. Because
        /// it binds two-way by default, a host binding written without a Mode still receives the
        /// user's selection.
        /// </summary>
        public ViewModels.ViewScalingTypes SelectedViewScaling
        {
            get { return (ViewModels.ViewScalingTypes)GetValue(SelectedViewScalingProperty); }
            set { SetValue(SelectedViewScalingProperty, value); }
        }
        public static readonly DependencyProperty SelectedViewScalingProperty =
            DependencyProperty.Register(
                nameof(SelectedViewScaling),
                typeof(ViewModels.ViewScalingTypes),
                typeof(ToolBar),
                new FrameworkPropertyMetadata(ViewModels.ViewScalingTypes.OneHundred, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                );

        /// <summary>
        /// Items listed by ViewScaleComboBox through its ItemsSource binding, and the combo box
        /// shows nothing to pick while this is null. The combo box compares SelectedViewScaling
        /// against these items, so a selection only shows when the items are ViewScalingTypes
        /// values.
        /// </summary>
        public IEnumerable CobScaleSource
        {
            get { return (IEnumerable)GetValue(CobScaleSourceProperty); }
            set { SetValue(CobScaleSourceProperty, value); }
        }
        public static readonly DependencyProperty CobScaleSourceProperty =
            DependencyProperty.Register(
                nameof(CobScaleSource),
                typeof(IEnumerable),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        public ICommand PlaceCommand
        {
            get { return (ICommand)GetValue(PlaceCommandProperty); }
            set { SetValue(PlaceCommandProperty, value); }
        }
        public static readonly DependencyProperty PlaceCommandProperty =
            DependencyProperty.Register(
                nameof(PlaceCommand),
                typeof(ICommand),
                typeof(ToolBar),
                new PropertyMetadata(null)
                );

        #endregion

        /// <summary>
        /// Handler for the buttons using the ScaleButtonStyle resource, whose EventSetter
        /// routes Click here. When the sender is a
        /// Button, it asks WPF to move keyboard focus from ViewScaleComboBox to the element lying
        /// in the downward direction.
        /// </summary>
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // The as cast yields null for any sender that is not a Button, which skips the focus
            // move instead of throwing.
            var btn_cmb = sender as Button;
            if (btn_cmb != null)
            {
                // FocusNavigationDirection.Down picks the target by layout position relative to
                // the combo box, not by tab order. If nothing lies in that direction, MoveFocus
                // finds no target and focus stays where it was.
                var tReq = new TraversalRequest(FocusNavigationDirection.Down);
                ViewScaleComboBox.MoveFocus(tReq);
            }
        }
        #region Constructer

        /// <summary>
        /// InitializeComponent loads the XAML and assigns the ViewScaleComboBox field, and
        /// ButtonClick relies on that field being set.
        /// </summary>
        public ToolBar()
        {
            InitializeComponent();
        }

        #endregion
    }
}
