/*
 * Hosts the main page: file drops go to MainViewModel, and the edit and favorite tabs start their
 * storyboards on mouse clicks and arrow keys. When the label loads, its margin is set from
 * whichever tab is selected, and then that tab's storyboard starts. The tab control's font size is
 * chosen from the resource culture when it is initialized.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using EasyLayoutPrint.ViewModels;

namespace EasyLayoutPrint.Views.Controls.TopPage
{
    /// <summary>
    /// TopPage.xaml の相互作用ロジック
    /// </summary>
    public partial class TopPage : System.Windows.Controls.Page
    {
        public TopPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A drop is ignored unless the DataContext is a MainViewModel.
        /// </summary>
        private void WindowDrop(object sender, DragEventArgs e)
        {
            var viewModel = DataContext as MainViewModel;

            viewModel?.OnDragAndDrop(sender, e);
        }

        private void WindowPreviewDragOver(object sender, DragEventArgs e)
        {
            // Drag-over is marked handled only when file-drop data is present, with conversion
            // allowed; any other payload goes through normal drag handling.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true)) e.Handled = true;
        }

        private void FavoriteTab_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((Storyboard) FindResource("OnFavoriteTabClicked")).Begin();
        }

        private void EditTab_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((Storyboard) FindResource("OnEditTabClicked")).Begin();
        }

        private void OnMovableLabelLoaded(object sender, RoutedEventArgs e)
        {
            var favoriteTab = (TabItem) FindName("FavoriteTab");
            var movableLabel = (Label) FindName("MovableLabel");

            // The top margin is always 32. A left or right offset of 170 is added depending on the
            // selected tab, and the matching storyboard then starts from that position.
            var marginThickness = new Thickness(0, 32, 0, 0);

            if (favoriteTab.IsSelected)
            {
                var storyboard = (Storyboard) FindResource("OnFavoriteTabClicked");
                marginThickness.Left = 170;
                movableLabel.Margin = marginThickness;
                storyboard.Begin();
            }
            else
            {
                var storyboard = (Storyboard) FindResource("OnEditTabClicked");
                marginThickness.Right = 170;
                movableLabel.Margin = marginThickness;
                storyboard.Begin();
            }
        }

        private void OnMenuTabControlInitialized(object sender, EventArgs e)
        {
            // For the culture with LCID 1036 the tab font drops to 12; every other culture gets
            // 14.
            if (Properties.Resources.Culture.LCID == 1036)
            {
                MenuTabControl.FontSize = 12;
            }
            else
            {
                MenuTabControl.FontSize = 14;
            }
        }

        private void EditTab_KeyDown(object sender, KeyEventArgs e)
        {
            var editTab = (TabItem) FindName("EditTab");

            // The storyboard starts only for the Right key while the tab item itself has focus. A
            // key press on a child element is ignored.
            if (e.Key == Key.Right && editTab.IsFocused)
            {
                ((Storyboard) FindResource("OnFavoriteTabClicked")).Begin();
            }
        }

        private void FavoriteTab_KeyDown(object sender, KeyEventArgs e)
        {
            var favoriteTab = (TabItem) FindName("FavoriteTab");

            // This mirrors EditTab_KeyDown, using the Left key and the edit-tab storyboard.
            if (e.Key == Key.Left && favoriteTab.IsFocused)
            {
                ((Storyboard) FindResource("OnEditTabClicked")).Begin();
            }
        }
    }
}
