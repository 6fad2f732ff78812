/*
 * Sizes and places the delete button of a printing page so that it keeps a fixed size against the
 * zoom rate and stays within the page. A change to PageWidth, PageHeight or ViewScalingRate
 * recomputes the button's Width, Height and Margin. Size and margins are divided by the rate, so a
 * higher rate gives smaller values. When the button's default top-right spot would put its centre
 * past the page's centre, the button is shrunk if needed and moved toward the centre.
 */
namespace EasyLayoutPrint.Views.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;
    using Elp.Util;
    using Views.Defines;

    /// <summary>
    /// 印刷用物理ページ 削除ボタンのサイズを制御します。
    /// </summary>
    public class DeletePhysicalPageButtonSizeBehavior : Behavior<Button>
    {
        #region 添付プロパティ
        /// <summary>
        /// PageWidth 依存関係プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty PageWidthProperty = DependencyProperty.Register(
            nameof(PageWidth),
            typeof(double),
            typeof(DeletePhysicalPageButtonSizeBehavior),
            new PropertyMetadata(0.0, OnPageWidthPropertyUpdated));

        /// <summary>
        /// PageHeight 依存関係プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty PageHeightProperty = DependencyProperty.Register(
            nameof(PageHeight),
            typeof(double),
            typeof(DeletePhysicalPageButtonSizeBehavior),
            new PropertyMetadata(0.0, OnPageHeightPropertyUpdated));

        /// <summary>
        /// ViewScalingRate 依存関係プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty ViewScalingRateProperty = DependencyProperty.Register(
            nameof(ViewScalingRate),
            typeof(double),
            typeof(DeletePhysicalPageButtonSizeBehavior),
            new PropertyMetadata(1.0, OnViewScalingRatePropertyUpdated));
        #endregion

        #region プロパティ
        /// <summary>
        /// ページの幅を取得または設定します。
        /// </summary>
        public double PageWidth
        {
            get { return (double)GetValue(PageWidthProperty); }
            set { SetValue(PageWidthProperty, value); }
        }

        /// <summary>
        /// ページの高さを取得または設定します。
        /// </summary>
        public double PageHeight
        {
            get { return (double)GetValue(PageHeightProperty); }
            set { SetValue(PageHeightProperty, value); }
        }

        /// <summary>
        /// 表示倍率を取得または設定します。
        /// </summary>
        public double ViewScalingRate
        {
            get { return (double)GetValue(ViewScalingRateProperty); }
            set { SetValue(ViewScalingRateProperty, value); }
        }
        #endregion

        #region オーバーライド
        /// <summary>
        /// アタッチ時の処理
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
        }

        /// <summary>
        /// デタッチ時の処理
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// 論理ページ幅を更新する際に呼ばれる
        /// </summary>
        /// <param name="d">依存関係オブジェクト</param>
        /// <param name="e">引数</param>
        private static void OnPageWidthPropertyUpdated(object d, DependencyPropertyChangedEventArgs e)
        {
            // All three callbacks do the same thing, so the result depends only on the current
            // values of the three properties and not on which one changed.
            if (d is DeletePhysicalPageButtonSizeBehavior sender)
            {
                sender.UpdateSize();
            }
        }

        /// <summary>
        /// 論理ページ高さを更新する際に呼ばれる
        /// </summary>
        /// <param name="d">依存関係オブジェクト</param>
        /// <param name="e">引数</param>
        private static void OnPageHeightPropertyUpdated(object d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DeletePhysicalPageButtonSizeBehavior sender)
            {
                sender.UpdateSize();
            }
        }

        /// <summary>
        /// 表示倍率を更新する際に呼ばれる
        /// </summary>
        /// <param name="d">依存関係オブジェクト</param>
        /// <param name="e">引数</param>
        private static void OnViewScalingRatePropertyUpdated(object d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DeletePhysicalPageButtonSizeBehavior sender)
            {
                sender.UpdateSize();
            }
        }

        /// <summary>
        /// リージョンサイズを更新します。
        /// </summary>
        private void UpdateSize()
        {
            // 論理ページのサイズ、表示倍率が設定されていなければ、更新しない
            if (PageWidth.SafeEquals(0, 0.00001) ||
                PageHeight.SafeEquals(0, 0.00001) ||
                this.ViewScalingRate == 0)
            {
                // With a zero width, height or rate the button keeps its previous size and margin;
                // a zero rate would also make the divisions below by the rate invalid.
                return;
            }

            // 印刷範囲外の削除ボタンの位置
            // ドキュメントの右上をデフォルトの位置とする
            var professionalDeleteButtonSize = PageLayoutDefine.PHYSICAL_PAGE_DELETE_BUTTON_SIZE / this.ViewScalingRate;
            // Centre of the button at its default top-right place; for example, with width 100, a
            // rate of 1, a button size of 20 and right and top margins of 10, X is 100 - 10 - 10 =
            // 80 and Y is 10 + 10 = 20.
            var marginTopRight = new Point
            {
                X = PageWidth - (PageLayoutDefine.PHYSICAL_PAGE_DELETE_BUTTON_MARGIN.Right / this.ViewScalingRate) - (professionalDeleteButtonSize / 2),
                Y = (PageLayoutDefine.PHYSICAL_PAGE_DELETE_BUTTON_MARGIN.Top / this.ViewScalingRate) + (professionalDeleteButtonSize / 2)
            };

            // 論理ページの中心座標
            var pageCenterPoint = new Point
            {
                X = PageWidth / 2,
                Y = PageHeight / 2
            };

            // 削除ボタンの中心と論理ページ中心の差
            var centerDiffX = marginTopRight.X - pageCenterPoint.X;
            // A negative X difference means the button's centre is left of the page centre (page
            // too narrow); a negative Y difference means it is below the page centre (page too
            // short).
            var centerDiffY = pageCenterPoint.Y - marginTopRight.Y;

            // 削除ボタンの中心が論理ページの中心を超える場合は、位置と大きさを調整する
            if (centerDiffX.SafeLessThan(0) || centerDiffY.SafeLessThan(0))
            {
                // 印刷範囲外を外れて表示されないように、大きさを調整する
                double buttonSize = professionalDeleteButtonSize;

                // ボタンが収まらないほどページが小さい場合は、
                // ページサイズから、ボタンサイズを引いた余白を外れないようにする。
                var restPageWidth = PageWidth - professionalDeleteButtonSize;
                // For example, a page 30 wide and 200 tall with a size-20 button gives rests of 10
                // and 180, so the button keeps size 20.
                var restPageHeight = PageHeight - professionalDeleteButtonSize;
                // For a page 12 wide, restPageWidth is -8, so the button becomes 20 - 8 = 12,
                // exactly the page's narrower side.
                if (restPageWidth.SafeLessThan(0) ||
                    restPageHeight.SafeLessThan(0))
                {
                    // 余白を取った残りのページサイズを算出し、その大きさに収まるようボタンのサイズを調整する
                    var fixedButtonSize = Math.Min(restPageWidth, restPageHeight);

                    // ボタンサイズを調整
                    buttonSize = professionalDeleteButtonSize + fixedButtonSize;
                }

                var baseMargin = new Thickness(
                    Math.Floor(PageLayoutDefine.PHYSICAL_PAGE_DELETE_BUTTON_MARGIN.Left / this.ViewScalingRate),
                    Math.Floor(PageLayoutDefine.PHYSICAL_PAGE_DELETE_BUTTON_MARGIN.Top / this.ViewScalingRate),
                    Math.Floor(PageLayoutDefine.PHYSICAL_PAGE_DELETE_BUTTON_MARGIN.Right / this.ViewScalingRate),
                    Math.Floor(PageLayoutDefine.PHYSICAL_PAGE_DELETE_BUTTON_MARGIN.Bottom / this.ViewScalingRate));

                // 中心座標の差が正の場合は、超えていないので変更しない
                if (centerDiffX.SafeLessThan(0))
                {
                    // Half the space left beside the button; for the 30-wide page this is
                    // floor((30 - 20) / 2) = 5, which places the button centre at the page centre.
                    baseMargin.Right = Math.Floor((PageWidth - buttonSize) / 2);
                }

                if (centerDiffY.SafeLessThan(0))
                {
                    baseMargin.Top = Math.Floor((PageHeight - buttonSize) / 2);
                }

                // 大きさ、余白を設定
                AssociatedObject.Width = Math.Floor(buttonSize);
                // Sizes are floored to whole units, so a computed size of 12.7 becomes 12.
                AssociatedObject.Height = Math.Floor(buttonSize);

                // Only the sides found too small are recalculated here; the other sides of
                // baseMargin keep the values of PHYSICAL_PAGE_DELETE_BUTTON_MARGIN divided by the rate.
                AssociatedObject.Margin = baseMargin;

                return;
            }

            // ボタンサイズ
            AssociatedObject.Width = Math.Floor(professionalDeleteButtonSize);
            // Normal case: with a button size of 20 and a rate of 2 the button is 10 by 10, and
            // every margin side is likewise divided by 2 and floored.
            AssociatedObject.Height = Math.Floor(professionalDeleteButtonSize);

            // ボタン余白
            AssociatedObject.Margin = new Thickness(
                Math.Floor(PageLayoutDefine.PHYSICAL_PAGE_DELETE_BUTTON_MARGIN.Left / this.ViewScalingRate),
                Math.Floor(PageLayoutDefine.PHYSICAL_PAGE_DELETE_BUTTON_MARGIN.Top / this.ViewScalingRate),
                Math.Floor(PageLayoutDefine.PHYSICAL_PAGE_DELETE_BUTTON_MARGIN.Right / this.ViewScalingRate),
                Math.Floor(PageLayoutDefine.PHYSICAL_PAGE_DELETE_BUTTON_MARGIN.Bottom / this.ViewScalingRate));
        }
        #endregion
    }
}
