/*
 * Dialog for the glue width that puts keyboard focus in its numeric spin box once its content has
 * rendered; OK closes it.
 */
using System;
using System.Windows;

namespace EasyLayoutPrint.Views.Controls.EditPage.EditPages.CutSheet
{
    public partial class GlueWidthWindow : Window
    {
        public GlueWidthWindow()
        {
            InitializeComponent();
        }

        private void GlueWidthWindowContentRendered(object sender, EventArgs e)
        {
            this.GlueWidthSpinBox.MyNumericUpDown.Focus();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
