/*
 * Toggle button that opens a context menu below itself and shows as checked while that menu is
 * open. The constructor binds IsChecked to the menu's IsOpen, and OnClick only flips IsOpen, so
 * the checked state always follows the menu and not the click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace EasyLayoutPrint.Views.Controls.Common
{
    public class DropDownButton : ToggleButton
    {
        public DropDownButton()
        {
            // The path runs through this button's DropDownContextMenu property, so the binding
            // follows the menu even when the menu is assigned after construction.
            Binding bind = new Binding("DropDownContextMenu.IsOpen")
            {
                Source = this,
            };
            SetBinding(IsCheckedProperty, bind);
        }

        // DropDownContextMenuプロパティを登録
        public static readonly DependencyProperty DropDownContextMenuProperty =
            DependencyProperty.Register("DropDownContextMenu", typeof(ContextMenu), typeof(DropDownButton),
            new UIPropertyMetadata(null));

        public ContextMenu DropDownContextMenu
        {
            get
            {
                return GetValue(DropDownContextMenuProperty) as ContextMenu;
            }
            set
            {
                SetValue(DropDownContextMenuProperty, value);
            }
        }

        /// <summary>
        /// The base OnClick is not called, so the toggle never flips IsChecked itself and Click
        /// handlers are not raised. With no menu, a click does nothing.
        /// </summary>
        protected override void OnClick()
        {
            if (null == DropDownContextMenu)
                return;

            // Placement is reset on every click, so the menu always opens under this button even
            // when it is shared.
            DropDownContextMenu.PlacementTarget = this;
            DropDownContextMenu.Placement = PlacementMode.Bottom;
            DropDownContextMenu.IsOpen = !DropDownContextMenu.IsOpen;
        }
    }
}
