/*
 * Combo box that adds a cancellable SelectionChanging step before its own SelectionChanged event,
 * and can fire a selection again when the user picks the item that is already selected. Every base
 * selection change goes through InternalSelectionChanged. That method raises SelectionChanging,
 * and if a handler sets Cancel it restores the earlier index. Otherwise it raises the shadowing
 * SelectionChanged. srcIndex and dstIndex track the previous and current index between changes.
 * isChangeSuppress stops the restore from re-entering the pipeline. Re-selecting the same item is
 * detected by item-level preview handlers and replayed through the same pipeline when the
 * drop-down closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// カスタムComboBoxクラス.
    /// </summary>
    public class CustomComboBox : ComboBox
    {
        /// <summary>
        /// Opt-in switch for re-firing the selection when the current item is chosen again; it
        /// defaults to false.
        /// </summary>
        public static readonly DependencyProperty EnableSameItemSelectedProperty =
            DependencyProperty.Register(nameof(EnableSameItemSelected), typeof(bool), typeof(CustomComboBox),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Index to restore when a SelectionChanging handler cancels; it is set on every
        /// unsuppressed change.
        /// </summary>
        private int srcIndex;
        /// <summary>
        /// True only while a cancelled change is being rolled back, so the SelectionChanged raised
        /// by that rollback is ignored.
        /// </summary>
        private bool isChangeSuppress;

        /// <summary>
        /// Set by the item preview handlers when the clicked or Return-pressed item equals
        /// SelectedValue, and consumed and cleared when the drop-down closes.
        /// </summary>
        private bool IsSameItemSelected
        {
            get;
            set;
        }
        public bool EnableSameItemSelected
        {
            get => (bool)GetValue(EnableSameItemSelectedProperty);
            set => SetValue(EnableSameItemSelectedProperty, value);
        }

        // event 関数ポインタの宣言
        public delegate void SelectionChangingEventHandler(object sender, SelectionChangingEventArgs e);

        /// <summary>
        /// SelectionChanging event を発生させます。
        /// </summary>
        public event SelectionChangingEventHandler SelectionChanging;

        /// <summary>
        /// SelectionChanged event を発生させます。
        /// </summary>
        public new event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// OnSelectionChangingイベントハンドラ.
        /// </summary>
        /// <param name="e">イベント情報</param>
        public void OnSelectionChanging(SelectionChangingEventArgs e)
        {
            if (isChangeSuppress)
                return;

            // srcIndex becomes the last accepted index. dstIndex stays -1 until a change has been
            // accepted, which restores the empty selection.
            srcIndex = dstIndex;
            // With no subscribers the change cannot be cancelled, but srcIndex is already updated.
            if (SelectionChanging == null)
                return;
            SelectionChanging(this, e);

            if (e.Cancel)
            {
                // Setting SelectedIndex raises the base SelectionChanged again. The flag makes
                // both OnSelectionChanging and OnSelectionChanged return at once for that nested
                // call.
                isChangeSuppress = true;
                SelectedIndex = srcIndex;
                isChangeSuppress = false;
            }
        }

        /// <summary>
        /// OnSelectionChangedイベントハンドラ.
        /// </summary>
        /// <param name="e">イベント情報</param>
        protected void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (isChangeSuppress)
                return;

            // Records the newly accepted index so the next OnSelectionChanging can roll back to
            // it.
            dstIndex = SelectedIndex;

            SelectionChanged?.Invoke(this, e);
        }

        private void InternalSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only AddedItems is passed on to SelectionChanging handlers; removed items are not
            // included.
            SelectionChangingEventArgs ee = new SelectionChangingEventArgs
            {
                AddedItems = e.AddedItems,
            };
            OnSelectionChanging(ee);

            if (ee.Cancel)
                return;

            OnSelectionChanged(e);
        }

        /// <summary>
        /// SelectionChangingEventargs - selection changing events arguments.
        /// </summary>
        public class SelectionChangingEventArgs : RoutedEventArgs
        {
            public bool Cancel
            {
                get;
                set;
            }

            public System.Collections.IList AddedItems
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Last accepted index; -1 means no change has been accepted yet.
        /// </summary>
        private int dstIndex = -1;

        /// <summary>
        /// constructor.
        /// </summary>
        public CustomComboBox()
        {
            isChangeSuppress = false;
            base.SelectionChanged += InternalSelectionChanged;
            DropDownClosed += ComboBoxDropDownClosed;
            // Item-container setters are added on Initialized, after markup has had a chance to
            // assign its own ItemContainerStyle.
            Initialized += CustomComboBoxInitialized;
        }

        private void CustomComboBoxInitialized(object sender, System.EventArgs e)
        {
            // Unsubscribes first so the event setters are added only once per instance.
            Initialized -= CustomComboBoxInitialized;

            if (ItemContainerStyle == null)
            {
                // Creates an empty ComboBoxItem style when none is set, so the setters below
                // always have a style to go into.
                ItemContainerStyle = new Style(typeof(ComboBoxItem));
            }

            ItemContainerStyle.Setters.Add(new EventSetter
            {
                Event = PreviewMouseLeftButtonDownEvent,
                Handler = new MouseButtonEventHandler(ComboBoxItemPreviewMouseLeftButtonDown),
            });

            ItemContainerStyle.Setters.Add(new EventSetter
            {
                Event = PreviewKeyDownEvent,
                Handler = new KeyEventHandler(ComboBoxItemPreviewKeyDown),
            });
        }

        private void ComboBoxItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ComboBoxItem item))
                return;

            // Compares SelectedValue with the item's Content. It is recorded on preview, before
            // the click changes the selection, so it is true only when the user clicks the item
            // that is already selected.
            IsSameItemSelected = SelectedValue != null && SelectedValue.Equals(item.Content);
        }

        private void ComboBoxItemPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is ComboBoxItem item))
                return;

            // Only Return counts as choosing an item from the keyboard; other keys leave the flag
            // unchanged.
            if (!e.Key.Equals(Key.Return))
                return;

            IsSameItemSelected = SelectedValue != null && SelectedValue.Equals(item.Content);
        }

        private void ComboBoxDropDownClosed(object sender, System.EventArgs e)
        {
            if (IsSameItemSelected)
            {
                if (EnableSameItemSelected)
                {
                    // Builds args with no removed items and the current SelectedItem as the only
                    // added item, like a real selection of that item.
                    var args = new SelectionChangedEventArgs(Selector.SelectionChangedEvent,
                                                             new List<object>(), new List<object> { SelectedItem });

                    // ひとまず、SelectionChangedにいく前に割り込みを行うことにする
                    InternalSelectionChanged(this, args);
                }

                // Cleared even when EnableSameItemSelected is false, so a stale flag cannot fire
                // on a later close.
                IsSameItemSelected = false;
            }
        }
    }
}
