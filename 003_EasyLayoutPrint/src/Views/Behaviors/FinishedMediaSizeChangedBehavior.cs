/*
 * Watches the finished size combo box in the settings area. When the custom paper size entry is
 * about to be chosen, it opens the custom size window through the area's view model and cancels
 * the change if that call returns false. Once the panel is loaded, it finds the combo box by first
 * searching for the labeled part whose label is the finished size text, then for the
 * CustomComboBox inside it. If no such part is shown, nothing is hooked. Unloading removes the
 * handlers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using EasyLayoutPrint.Properties;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.Views.Controls.Common;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// Attach to the StackPanel whose DataContext is the EditSettingAreaViewModel that provides
    /// ShowCustomSizeWindow.
    /// </summary>
    public class FinishedMediaSizeChangedBehavior : Behavior<StackPanel>
    {
        /// <summary>
        /// コンボボックス
        /// </summary>
        private CustomComboBox comboBox;

        /// <summary>
        /// 設定エリアViewModel
        /// </summary>
        private EditSettingAreaViewModel EditSettingAreaViewModel;

        /// <summary>
        /// 仕上がりサイズパーツ
        /// </summary>
        private LabelComboParts finishedSizePart;

        protected override void OnAttached()
        {
            base.OnAttached();

            //対象のコントロールがロードされていない場合はロードイベントを設定
            if (!this.AssociatedObject.IsLoaded)
            {
                // Setup needs the visual tree to search, so it waits for Loaded when the panel
                // isn't loaded yet.
                this.AssociatedObject.Loaded += OnLoadedAssosiatedObject;
                return;
            }
            // Passing null event args is fine because the handler uses neither argument.
            OnLoadedAssosiatedObject(this, null);
        }

        protected override void OnDetaching()
        {
            //コンボボックスの選択変更前のイベントを解除
            if (comboBox != null)
            {
                comboBox.SelectionChanging -= new CustomComboBox.SelectionChangingEventHandler(ComboBox_SelectionChanging);
            }

            //対象のコントロールのアンロードイベントを削除
            this.AssociatedObject.Unloaded -= this.AssociatedObject_Unloaded;
            this.AssociatedObject.Loaded -= OnLoadedAssosiatedObject;

            base.OnDetaching();
        }

        /// <summary>
        /// ロード時のイベントハンドラ
        /// </summary>
        /// <param name="sender">対象</param>
        /// <param name="e">イベント引数</param>
        private void OnLoadedAssosiatedObject(object sender, RoutedEventArgs e)
        {
            //対象のコントロールのロードイベントを削除
            this.AssociatedObject.Loaded -= OnLoadedAssosiatedObject;

            this.AssociatedObject.Unloaded += this.AssociatedObject_Unloaded;
            // The SelectionChanging handler relies on this being an EditSettingAreaViewModel,
            // since it calls it without a null check.
            this.EditSettingAreaViewModel = this.AssociatedObject.DataContext as EditSettingAreaViewModel;

            //仕上がりサイズパーツを取得
            this.finishedSizePart = WindowUtility.SearchView<LabelComboParts>(this.AssociatedObject, new System.Collections.Generic.Dictionary<DependencyProperty, object>
            {
                {
                    LabelComboParts.LabelContentProperty,
                    Resources.STFSize
                },
            });

            //仕上がりサイズパーツの取得に成功した場合(設定エリアに表示されている場合のみ)
            if (finishedSizePart != null)
            {
                //仕上がりサイズパーツからコンボボックスを取得
                comboBox = WindowUtility.SearchView<CustomComboBox>(this.finishedSizePart, null);

                //コンボボックスの選択変更前のイベントを設定
                comboBox.SelectionChanging += new CustomComboBox.SelectionChangingEventHandler(ComboBox_SelectionChanging);
            }
        }

        /// <summary>
        /// アンロードした時の処理
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">アンロードイベントの引数</param>
        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaves no handler from this behavior on the panel or the combo box.
            this.OnDetaching();
        }

        /// <summary>
        /// コンボボックスの選択変更前のイベントハンドラ
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void ComboBox_SelectionChanging(object sender, CustomComboBox.SelectionChangingEventArgs e)
        {
            //選択した項目にカスタムサイズが含まれている場合はカスタムサイズウィンドウを表示する
            if (e.AddedItems.Contains(Resources.CMBCustomSize))
            {
                // Setting Cancel keeps the previous selection, so only a true result from the
                // window lets the custom size entry stay selected.
                e.Cancel = !EditSettingAreaViewModel.ShowCustomSizeWindow();
            }
        }
    }
}
