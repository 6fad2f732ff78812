/*
 * Dialog for the gutter value that focuses its numeric spin box once its content has rendered;
 * OK closes it.
 */
using System;
using System.Windows;

namespace EasyLayoutPrint.Views.Controls.EditPage.EditPages.CutSheet
{
    public partial class GutterWindow : Window
    {
        public GutterWindow()
        {
            InitializeComponent();
        }

        private void GutterWindowContentRendered(object sender, EventArgs e)
        {
            this.GutterSpinBox.MyNumericUpDown.Focus();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
