/*
 * Provides attached RowCount and ColumnCount properties that rebuild a standard Grid's row or
 * column definitions whenever the value changes. Both change callbacks lead into one generic
 * helper, which is told how to reach the definition collection and how to create one Auto-sized
 * entry.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.Common.Grids
{
    public class CustomGrid : Control
    {
        public static readonly DependencyProperty RowCountProperty;
        public static readonly DependencyProperty ColumnCountProperty;

        /// <summary>
        /// Registers both attached properties with a default of 1 and makes CustomGrid look up its
        /// default style by its own type.
        /// </summary>
        static CustomGrid()
        {
            // Callbacks run only when the effective value changes, so setting 1 on a Grid that
            // never had the property leaves its existing definitions untouched.
            RowCountProperty = DependencyProperty.RegisterAttached("RowCount", typeof(int), typeof(CustomGrid),
                new PropertyMetadata(1, OnRowCountChanged));
            ColumnCountProperty = DependencyProperty.RegisterAttached("ColumnCount", typeof(int), typeof(CustomGrid),
                new PropertyMetadata(1, OnColumnCountChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomGrid), new FrameworkPropertyMetadata(typeof(CustomGrid)));
        }

        public static int GetRowCount(DependencyObject obj)
        {
            return (int)obj.GetValue(RowCountProperty);
        }
        public static void SetRowCount(DependencyObject obj, int value)
        {
            obj.SetValue(RowCountProperty, value);
        }

        public static int GetColumnCount(DependencyObject obj)
        {
            return (int)obj.GetValue(ColumnCountProperty);
        }
        public static void SetColumnCount(DependencyObject obj, int value)
        {
            obj.SetValue(ColumnCountProperty, value);
        }

        private static void OnRowCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChangeDefinitions(d, e, g => g.RowDefinitions, () => new RowDefinition { Height = GridLength.Auto });
        }

        private static void OnColumnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChangeDefinitions(d, e, g => g.ColumnDefinitions, () => new ColumnDefinition { Width = GridLength.Auto });
        }

        private static void ChangeDefinitions<T>(
            DependencyObject d, 
            DependencyPropertyChangedEventArgs e,
            System.Func<System.Windows.Controls.Grid, ICollection<T>> getDefinitions,
            System.Func<T> createDefinition)
        {
            // Only a Grid target is rebuilt; on other elements the value is stored with no effect.
            // For example, ColumnCount 3 clears the columns and adds three Auto columns, while 0
            // or a negative count leaves the collection empty.
            if ((d is System.Windows.Controls.Grid) && (e.NewValue is int))
            {
                var grid = (System.Windows.Controls.Grid)d;
                var rowcount = (int)e.NewValue;

                var rowdefs = getDefinitions(grid);

                rowdefs.Clear();

                for (var i = 0; i < rowcount; i++)
                {
                    rowdefs.Add(createDefinition());
                }
            }
        }
    }
}
