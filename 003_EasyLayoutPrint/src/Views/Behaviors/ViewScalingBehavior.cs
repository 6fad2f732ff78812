/*
 * Turns Ctrl plus the mouse wheel over a Grid into a zoom request. Attaching the behavior
 * subscribes to the grid's PreviewMouseWheel event. Each wheel step taken while either Ctrl key is
 * down passes the raw wheel delta to the bindable Callback and marks the event handled. The
 * scaling itself is done entirely by whatever the callback does.
 */
using System.Windows.Interactivity;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using EasyLayoutPrint.Views.Controls.Common;
using EasyLayoutPrint.Views.Controls.EditPage;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// 編集ページ用のビュー拡大縮小を行う挙動
    /// </summary>
    /// <remarks>通常、ビュー拡大縮小にはGridのLayoutTransformとScaleTransformを使用するが、
    /// WPF自体にバグがあるらしく、表示がおかしくなる（対象の図形の当り判定部分がズレる）。
    /// そのためこちらで独自に実装した。
    /// </remarks>
    public class ViewScalingBehavior : Behavior<Grid>
    {
        /// <summary>
        /// Registered as a dependency property so the callback can be bound from XAML. The default
        /// is null; the Ctrl+wheel event is then still marked handled and so is swallowed.
        /// </summary>
        public static readonly DependencyProperty CallbackProperty = DependencyProperty.Register(
            "Callback",
            typeof(Action<int>),
            typeof(ViewScalingBehavior),
            new PropertyMetadata());
        /// <summary>
        /// Ctrlキーを押しながらマウスホイールを回した時に呼び出す関数
        /// </summary>
        public Action<int> Callback
        { 
            get { return (Action<int>)GetValue(CallbackProperty); }
            set { SetValue(CallbackProperty, value); }
        }

        /// <summary>
        /// 挙動が割り当てられた時に呼ばれる
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // The tunnelling preview event reaches this grid before its descendants see the wheel.
            // Marking it handled also marks the paired bubbling MouseWheel, so an inner
            // ScrollViewer does not scroll as well.
            AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
        }
        /// <summary>
        /// 挙動が解除される時に呼ばれる
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Removes the same handler added in OnAttached, so a detached behavior no longer
            // reacts to the wheel.
            AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
        }

        /// <summary>
        /// Depth-first search that tests each child, then recurses into it before moving to the
        /// next sibling. It returns the first GridLineCanvas met, or null when the subtree holds
        /// none.
        /// </summary>
        private static GridLineCanvas SearchGridLineCanvas(Visual view)
        {
            GridLineCanvas result = null;

            var childCount = VisualTreeHelper.GetChildrenCount(view);
            for(int i = 0; i < childCount; i++)
            {
                var childView = (Visual)VisualTreeHelper.GetChild(view, i);
                if(childView is GridLineCanvas)
                {
                    result = (GridLineCanvas)childView;
                    break;
                }
                
                result = SearchGridLineCanvas(childView);
                if(result != null)
                {
                    break;
                }
            }

            return result;
        }
        private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // KeyStates is a flags value that also carries Toggled. Masking with Down keeps only
            // the pressed bit, so a toggled but released Ctrl does not count.
            var stateLeft = Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down;
            var stateRight = Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down;

            if (stateLeft == KeyStates.Down || stateRight == KeyStates.Down)
            {
                // A zero delta carries no direction and is ignored. Otherwise the signed value
                // goes out unchanged, for example +120 for one notch on a standard wheel turned
                // away from the user.
                if (e.Delta != 0)
                {
                    this.Callback?.Invoke(e.Delta);
                    e.Handled = true;
                }
            }
        }
    }
}
