/*
 * Window helpers of the view models and views: bring a window to the front, let pending layout
 * run, and find elements of a type (and with given property values) under an element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace EasyLayoutPrint.Utils
{
    public static class WindowUtility
    {
        /// <summary>
        /// ウィンドウを前面に出してアクティブにする
        /// </summary>
        public static void Activate(IntPtr handle)
        {
            (HwndSource.FromHwnd(handle)?.RootVisual as Window)?.Activate();
        }

        /// <summary>
        /// 保留中のレイアウト更新(描画優先度以上の処理)が終わるまで待つ
        /// </summary>
        public static void WaitForUpdateLayout()
        {
            Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }

        /// <summary>
        /// 条件(依存関係プロパティの値)に合う最初の子孫要素を検索する
        /// </summary>
        public static T SearchView<T>(DependencyObject parent, Dictionary<DependencyProperty, object> conditions) where T : DependencyObject
        {
            return SearchViewsEx<T>(parent, conditions).FirstOrDefault();
        }

        /// <summary>
        /// 条件に合う最初の子孫要素を検索する
        /// </summary>
        public static T SearchViewEx<T>(Visual parent, Dictionary<DependencyProperty, object> conditions) where T : DependencyObject
        {
            return SearchViewsEx<T>(parent, conditions).FirstOrDefault();
        }

        /// <summary>
        /// 条件に合う子孫要素をすべて検索する(ビジュアルツリー順)
        /// </summary>
        public static IList<T> SearchViewsEx<T>(DependencyObject parent, Dictionary<DependencyProperty, object> conditions) where T : DependencyObject
        {
            var result = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T target = child as T;
                if (target != null && (conditions == null || conditions.All(c => Equals(target.GetValue(c.Key), c.Value))))
                {
                    result.Add(target);
                }
                result.AddRange(SearchViewsEx<T>(child, conditions));
            }
            return result;
        }
    }
}
