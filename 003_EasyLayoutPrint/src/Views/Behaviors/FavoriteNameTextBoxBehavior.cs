/*
 * Selects the whole favourite name whenever the text box gets keyboard focus, so typing replaces
 * it at once. It also swallows the Insert key in the preview phase, which keeps the box from
 * switching into overwrite mode.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows;
using System.Windows.Input;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// お気に入り登録を制御するクラス
    /// </summary>
    public class FavoriteNameTextBoxBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// ビヘイビア：アタッチ時処理
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // イベントの設定
            AssociatedObject.GotKeyboardFocus += AssociatedObject_GotKeyboardFocus;
            AssociatedObject.PreviewKeyDown   += AssociatedObject_PreviewKeyDown;
        }

        /// <summary>
        /// ビヘイビア：デタッチ時処理
        /// </summary>
        protected override void OnDetaching()
        {
            // イベントの解除
            AssociatedObject.GotKeyboardFocus -= AssociatedObject_GotKeyboardFocus;
            AssociatedObject.PreviewKeyDown   -= AssociatedObject_PreviewKeyDown;
            base.OnDetaching();
        }

        /// <summary>
        /// キーボードフォーカスを取得
        /// </summary>
        private void AssociatedObject_GotKeyboardFocus( object sender, KeyboardFocusChangedEventArgs e )
        {
            // お気に入り名入力テキストにフォーカスを当てた場合でも、
            // すべて選択した状態にする
            if( sender is TextBox )
            { ((TextBox)sender).SelectAll(); }
        }

        /// <summary>
        /// キーを押した直後に発生するイベント
        /// </summary>
        private void AssociatedObject_PreviewKeyDown( object sender, KeyEventArgs e )
        {
            // 挿入キーを殺す
            if( e.Key == Key.Insert )
            {
                // Handling the key in PreviewKeyDown stops it before the TextBox processes it, so
                // overwrite mode cannot be toggled.
                e.Handled = true;
            }
        }
    }
}
