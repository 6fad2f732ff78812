/*
 * Shows crop handles over a photo only while its list item is selected and crop mode is on.
 * OnLoaded builds a TrimmingAdorner once from the handle template. Selection events then add or
 * remove that adorner on the decorating visual's adorner layer, and a crop-mode change re-applies
 * the choice by removing and re-adding it. isVisibleTrimmingAdorner records whether the adorner is
 * in the layer, so it is never added twice or removed when absent. ScaleCanvasLeft and
 * ScaleCanvasTop position the canvas itself inside its parent Canvas.
 */
using EasyLayoutPrint.Views.Adorners;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace EasyLayoutPrint.Views.Controls.EditPage
{
    /// <summary>
    /// トリミングCanvasコントロールです。
    /// </summary>
    public class TrimmingCanvas : Canvas
    {
        /// <summary>
        /// 矩形左です。
        /// </summary>
        public static readonly DependencyProperty ScaleCanvasLeftProperty =
            DependencyProperty.Register(
                nameof(ScaleCanvasLeft),
                typeof(double),
                typeof(TrimmingCanvas),
                new PropertyMetadata(default(double), OnPointChanged));
        /// <summary>
        /// Changes are written to Canvas.Left of this element through OnPointChanged.
        /// </summary>
        public double ScaleCanvasLeft
        {
            get { return (double)GetValue(ScaleCanvasLeftProperty); }
            set { SetValue(ScaleCanvasLeftProperty, value); }
        }

        /// <summary>
        /// 矩形上です。
        /// </summary>
        public static readonly DependencyProperty ScaleCanvasTopProperty =
            DependencyProperty.Register(
                nameof(ScaleCanvasTop),
                typeof(double),
                typeof(TrimmingCanvas),
                new PropertyMetadata(default(double), OnPointChanged));
        public double ScaleCanvasTop
        {
            get { return (double)GetValue(ScaleCanvasTopProperty); }
            set { SetValue(ScaleCanvasTopProperty, value); }
        }


        /// <summary>
        /// トリミング操作用のサムコントロールのテンプレート
        /// </summary>
        public static readonly DependencyProperty TrimmingHandleTemplateProperty = DependencyProperty.Register(
            nameof(TrimmingHandleTemplate),
            typeof(ControlTemplate),
            typeof(TrimmingCanvas),
            new PropertyMetadata(null));
        /// <summary>
        /// Read only in OnLoaded to build the handle control.
        /// </summary>
        public ControlTemplate TrimmingHandleTemplate
        {
            get
            {
                return (ControlTemplate)GetValue(TrimmingHandleTemplateProperty);
            }
            set
            {
                SetValue(TrimmingHandleTemplateProperty, value);
            }
        }


        /// <summary>
        /// トリミングモードの判定
        /// </summary>
        public static readonly DependencyProperty IsTrimmingModeProperty = DependencyProperty.Register(
            nameof(IsTrimmingMode),
            typeof(bool),
            typeof(TrimmingCanvas),
            new PropertyMetadata(false, IsTrimmingModePropertyChanged));
        /// <summary>
        /// When the item is selected, a change removes and re-adds the adorner, so it appears on
        /// entering crop mode and disappears on leaving it.
        /// </summary>
        public bool IsTrimmingMode
        {
            get
            {
                return (bool)GetValue(IsTrimmingModeProperty);
            }
            set
            {
                SetValue(IsTrimmingModeProperty, value);
            }
        }

        /// <summary>
        /// 観察するListBoxItemコントロール
        /// </summary>
        public static readonly DependencyProperty ObservedListBoxItemProperty =
            DependencyProperty.Register(
                nameof(ObservedListBoxItem),
                typeof(ListBoxItem),
                typeof(TrimmingCanvas),
                new PropertyMetadata(null));
        public ListBoxItem ObservedListBoxItem
        {
            get { return (ListBoxItem)GetValue(ObservedListBoxItemProperty); }
            set { SetValue(ObservedListBoxItemProperty, value); }
        }

        /// <summary>
        /// TrimmingAdornerを付与するFrameworkElement
        /// </summary>
        public static readonly DependencyProperty DecoratingVisualProperty =
            DependencyProperty.Register(
                nameof(DecoratingVisual),
                typeof(FrameworkElement),
                typeof(TrimmingCanvas),
                new PropertyMetadata(null));
        public FrameworkElement DecoratingVisual
        {
            get { return (FrameworkElement)GetValue(DecoratingVisualProperty); }
            set { SetValue(DecoratingVisualProperty, value); }
        }

        /// <summary>
        /// トリミングカーソルが動いているかどうか
        /// </summary>
        public static readonly DependencyProperty IsMovingTrimmingCursolProperty =
            DependencyProperty.Register(
                nameof(IsMovingTrimmingCursol),
                typeof(bool),
                typeof(TrimmingCanvas),
                new PropertyMetadata(false));
        /// <summary>
        /// No change callback is registered, so this canvas does nothing when the value changes.
        /// </summary>
        public bool IsMovingTrimmingCursol
        {
            get
            {
                return (bool)GetValue(IsMovingTrimmingCursolProperty);
            }
            set
            {
                SetValue(IsMovingTrimmingCursolProperty, value);
            }
        }

        /// <summary>
        /// Null until OnLoaded finds all three required properties set.
        /// </summary>
        private TrimmingAdorner trimmingAdorner = null;

        // トリミングアドーナーが描画されているかどうか
        private bool isVisibleTrimmingAdorner = false;

        #region コンストラクタ

        public TrimmingCanvas()
        {
            this.Loaded += this.OnLoaded;
        }

        private static void IsTrimmingModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TrimmingCanvas))
            {
                return;
            }

            var canvas = (TrimmingCanvas)d;

            // Example with the item selected: going from false to true, Remove only collapses
            // (nothing is flagged) and Add puts the adorner in the layer. Going from true to
            // false, Remove takes the adorner out and Add just collapses the canvas. An unselected
            // item is left alone, and its next selection applies the current mode.
            if (canvas.ObservedListBoxItem != null && canvas.ObservedListBoxItem.IsSelected)
            {
                // 上書きのため、いったん取り外して付ける
                canvas.RemoveTrimmingAdorner();
                canvas.AddTrimmingAdorner();
            }
        }

        private static void OnPointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is UIElement) || !(e.NewValue is double))
            {
                return;
            }

            UIElement element = (UIElement)obj;
            double newValue = (double)e.NewValue;
            // Any property other than ScaleCanvasLeft is treated as top, so only the two
            // registered position properties may use this callback.
            if (e.Property.Name.Equals(ScaleCanvasLeftProperty.Name))
            {
                // 左
                Canvas.SetLeft(element, newValue);
            }
            else
            {
                // 上
                Canvas.SetTop(element, newValue);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A missing value leaves the Loaded handler attached, so setup is retried on the next
            // Loaded.
            if (this.TrimmingHandleTemplate == null || this.DecoratingVisual == null || this.ObservedListBoxItem == null)
            {
                return;
            }

            Control imageHandle = new Control { Template = this.TrimmingHandleTemplate };
            // The adorner gets no DataContext here, and the selection handlers below are never
            // unsubscribed.
            this.trimmingAdorner = new TrimmingAdorner(this, imageHandle);

            this.ObservedListBoxItem.Selected += this.OnSelectedObservedListBoxItem;
            this.ObservedListBoxItem.Unselected += this.OnUnselectedObservedListBoxItem;

            // An item that is already selected raises no Selected event, so the adorner is
            // attached now.
            if (this.ObservedListBoxItem.IsSelected)
            {
                this.AddTrimmingAdorner();
            }

            this.Loaded -= this.OnLoaded;
        }

        #endregion // コンストラクタ

        #region イベントハンドラ

        private void OnSelectedObservedListBoxItem(object sender, RoutedEventArgs e)
        {
            this.AddTrimmingAdorner();
        }

        private void OnUnselectedObservedListBoxItem(object sender, RoutedEventArgs e)
        {
            this.RemoveTrimmingAdorner();
        }

        /// <summary>
        /// トリミングアドーナの取り付け
        /// </summary>
        private void AddTrimmingAdorner()
        {
            // The flag blocks a second add while the adorner is already in the layer.
            if (this.trimmingAdorner == null || this.DecoratingVisual == null || this.isVisibleTrimmingAdorner)
            {
                return;
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.DecoratingVisual);

            // Outside crop mode a selected item shows nothing: the adorner is not added and the
            // canvas is collapsed.
            if (this.IsTrimmingMode)
            {
                // 表示処理
                layer.Add(this.trimmingAdorner);
                this.isVisibleTrimmingAdorner = true;
            }
            else
            {
                // 非表示処理
                this.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// トリミングアドーナの取り外し
        /// </summary>
        private void RemoveTrimmingAdorner()
        {
            // && binds tighter than ||, so this returns when there is no decorating visual, or
            // when the adorner is flagged as shown but the reference is null.
            if (this.DecoratingVisual == null || this.isVisibleTrimmingAdorner && this.trimmingAdorner == null)
            {
                return;
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.DecoratingVisual);
            
            // 表示中なら削除
            if (this.isVisibleTrimmingAdorner)
            {
                layer.Remove(this.trimmingAdorner);
                this.isVisibleTrimmingAdorner = false;
            }

            // いずれにせよ、自分自身は非表示にする
            this.Visibility = Visibility.Collapsed;
        }
        #endregion
    }
}
