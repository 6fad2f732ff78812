/*
 * Shows the walkthrough guide pages one at a time inside MainFrame and lets the user step back and
 * forward through them. The Loaded handler opens the first entry of pageList. Prev and Next use
 * the frame's journal when it has an entry in that direction, and otherwise step by the current
 * page's position in pageList. Every finished navigation raises MainFrame_Navigated, which
 * recomputes that position and shows or hides the prev, next and close buttons. Alt+F4 is
 * swallowed, so the window closes only through the two buttons wired to CloseButton_Click.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

namespace EasyLayoutPrint.Views.Controls.WindowControls
{
    /// <summary>
    /// WalkThroughWindowForConsumer.xaml の相互作用ロジック
    /// </summary>
    public partial class WalkThroughWindowForConsumer : Window
    {
        /// <summary>
        /// The pages are created once and reused, so IndexOf finds the displayed page by reference;
        /// the list order is the walkthrough order.
        /// </summary>
        private List<Page> pageList = new List<Page>() { new WalkThroughPage01(), new WalkThroughPage02() };

        /// <summary>
        /// Defaults to true and binds two-way by default, so an element bound to it writes its
        /// changes back here without declaring Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(WalkThroughWindowForConsumer), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// Taken from MainFrame in the constructor and used by every navigation handler.
        /// </summary>
        NavigationService navi;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WalkThroughWindowForConsumer()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because MainFrame does not exist before the XAML
            // is loaded.
            this.navi = MainFrame.NavigationService;
        }

        /// <summary>
        /// 前へボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            // The journal is tried first; the list lookup below only runs when the frame has no
            // back entry.
            if (navi.CanGoBack)
            {
                navi.GoBack();
            }
            else
            {
                // Index 0 means the first page is shown, so nothing happens; a page missing from
                // pageList gives -1, which also does nothing.
                var index = pageList.IndexOf((Page)navi.Content);
                if (index > 0)
                {
                    navi.Navigate(pageList[index - 1]);
                }
            }
            //前へボタンのフォーカスが消しておく
            FocusManager.SetFocusedElement(this, nextButton);
        }

        /// <summary>
        /// 次へボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // As with Prev, the journal goes first and the list lookup runs only when there is no
            // forward entry.
            if (navi.CanGoForward)
            {
                navi.GoForward();
            }
            else
            {
                // On the last page index equals Count - 1 and nothing happens; a page missing from
                // pageList gives -1 and navigates to pageList[0].
                var index = pageList.IndexOf((Page)navi.Content);
                if (index < pageList.Count - 1)
                {
                    navi.Navigate(pageList[index + 1]);
                }
            }
            //次へボタンのフォーカスが消しておく
            FocusManager.SetFocusedElement(this, closeButton);
        }

        /// <summary>
        /// 閉じるくリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The header icon button also calls this handler, so the window can be closed from any
            // page, even while the bottom close button is hidden.
            Close();
        }

        /// <summary>
        /// ウインドウキープレビューイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // キーが押されたときにAltが押されているとき
            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
            {
                // システムキーがF4の時
                if (e.SystemKey == Key.F4)
                {
                    // F4キー押下時に何も動かないようにフラグを立てておく
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// ウインドウローディングイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WalkThroughWindowForConsumer_Loaded(object sender, RoutedEventArgs e)
        {
            // This first navigation raises MainFrame_Navigated, which sets the buttons for page
            // one.
            navi.Navigate(pageList[0]);
        }

        /// <summary>
        /// フレームの再ナビゲート変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainFrame_Navigated(object sender, NavigationEventArgs e)
        {
            // With two pages, index 0 hides Prev and shows Next with Close hidden; index 1 shows
            // Prev, hides Next and shows Close. A page missing from pageList gives -1 and is
            // handled like the first page.
            var index = pageList.IndexOf((Page)navi.Content);

            if (index <= 0)
            {
                prevButton.IsEnabled = false;
                prevButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                prevButton.IsEnabled = true;
                prevButton.Visibility = Visibility.Visible;
            }

            if (index == pageList.Count - 1)
            {
                nextButton.IsEnabled = false;
                nextButton.Visibility = Visibility.Collapsed;
                closeButton.IsEnabled = true;
                closeButton.Visibility = Visibility.Visible;
            }
            else
            {
                nextButton.IsEnabled = true;
                nextButton.Visibility = Visibility.Visible;
                closeButton.IsEnabled = false;
                closeButton.Visibility = Visibility.Collapsed;
            }
        }
    }
}
