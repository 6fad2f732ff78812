/*
 * Holds the zoom and scroll state shared by the edit and print page view models, and turns each
 * zoom request into a rate applied to every page element and clip. Buttons, the combo box type,
 * the wheel and typed text all end in ViewScalingExec. It computes a rate, pushes a per-element
 * scale, moves the scroll offset so the same content point stays in view, and then stores
 * ViewScalingRate, whose setter refreshes the content size and button states. Preset, wheel and
 * typed rates are stored multiplied by ViewScaleForConsumerFromFLP, and that factor is divided out
 * whenever a percentage is shown or compared. Loading the page subscribes to the navigate view
 * model's switch events, and a switch unsubscribes them again.
 */
using Elp;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.Views.Defines;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace EasyLayoutPrint.ViewModels.PageViewModels {

  /// <summary>
  /// 編集、印刷画面の基底クラスです。
  /// </summary>
  public abstract partial class MainPageViewModelBase : PageViewModelBase {

    /// <summary>
    /// 拡縮率を数値に置き換えた場合に、数字以外の文字列を排除するための正規表現パターンを取得します。
    /// </summary>
    private static readonly string RegexPattern = @"^\d{0,5}";

    /// <summary>
    /// ページ遷移後のイベント用コマンド。
    /// </summary>
    private DelegateCommand pageLoadedCommand;

    /// <summary>
    /// ページ遷移時のイベント用コマンド
    /// </summary>
    private DelegateCommand pageUnloadedCommand;

    /// <summary>
    /// 拡大ボタン用コマンド。
    /// </summary>
    private DelegateCommand viewScaleUpButtonCommand;

    /// <summary>
    /// 縮小ボタン用コマンド。
    /// </summary>
    private DelegateCommand viewScaleDownButtonCommand;

    /// <summary>
    /// <see cref="ScrollViewerSize"/>に格納する値です。
    /// </summary>
    private Size scrollViewerSize;

    /// <summary>
    /// <see cref="ScrollViewerOffset"/>に格納する値です。
    /// </summary>
    private Point scrollViewerOffset;

    /// <summary>
    /// <see cref="ScrollViewerContentPos"/>に格納する値です。
    /// </summary>
    private Point scrollViewerContentPos;

    /// <summary>
    /// <see cref="ScrollViewerViewportSize"/>に格納する値です。
    /// </summary>
    private Size scrollViewerViewportSize;

    /// <summary>
    /// スクロールバー格納用変数。
    /// </summary>
    private DirectionValue<bool> isDisplayScrollBar;

    /// <summary>
    /// <see cref="ScrollViewerContentSize"/>に格納する値です。
    /// </summary>
    private Size scrollViewerContentSize;

    /// <summary>
    /// 拡縮率値。
    /// </summary>
    private double viewScalingRate;

    /// <summary>
    /// 拡縮選択の選択種。
    /// </summary>
    private ViewScalingTypes currentScalingType;

    /// <summary>
    /// 拡縮率の文字列。
    /// </summary>
    private string currentScalingName;

    /// <summary>
    /// 2種類の PageViewModel の基底クラス <see cref="MainPageViewModelBase"/> の更新に使われるコンストラクタです。
    /// </summary>
    /// <param name="model">メインデータ。</param>
    /// <param name="pageNavi">ナビゲートエリアVM。</param>
    /// <param name="statusBarVM">ステータスバーVM。</param>
    public MainPageViewModelBase(
        MainModel model,
        PageNavigateAreaViewModel pageNavi,
        StatusBarViewModel statusBarVM)
        : base(model) {
      // The navigate view model passed in is owned from here on: Dispose unsubscribes from it and
      // disposes it.
      this.PageNavigateVM = pageNavi;
      this.StatusBarVM = statusBarVM;
      // Created empty so the X and Y flags read by the fit calculations exist from the start;
      // Dispose releases it.
      this.isDisplayScrollBar = new DirectionValue<bool>();
      return;
    }

    /// <summary>
    /// ページロードイベント用のコマンドを取得します。
    /// </summary>
    public ICommand PageLoadedCommand {
      get {
        if (this.pageLoadedCommand == null) {
          // Created on first read and then reused, so the view always binds to one command
          // instance.
          this.pageLoadedCommand = new DelegateCommand(this.OnPageLoaded);
        }
        return this.pageLoadedCommand;
      }
    }

    /// <summary>
    /// ページアンロードイベント用のコマンドを取得します。
    /// </summary>
    public ICommand PageUnloadedCommand {
      get {
        if (this.pageUnloadedCommand == null) {
          this.pageUnloadedCommand = new DelegateCommand(this.OnPageUnloaded);
        }
        return this.pageUnloadedCommand;
      }
    }

    /// <summary>
    /// 拡大ボタン用のコマンドを取得します。
    /// </summary>
    public ICommand ViewScaleUpButtonCommand {
      get {
        if (this.viewScaleUpButtonCommand == null) {
          // Enabled while CanScaleExpand finds the shown percentage below MAX_VALUE;
          // UpdateScaleButtonEnable re-queries it after each rate change.
          this.viewScaleUpButtonCommand = new DelegateCommand(this.OnViewScaleUpByButton, this.CanScaleExpand);
        }
        return this.viewScaleUpButtonCommand;
      }
    }

    /// <summary>
    /// 縮小ボタン用のコマンドを取得します。
    /// </summary>
    public ICommand ViewScaleDownButtonCommand {
      get {
        if (this.viewScaleDownButtonCommand == null) {
          // The reduce command mirrors the expand command, checking CanScaleReduct against
          // MIN_VALUE.
          this.viewScaleDownButtonCommand = new DelegateCommand(this.OnViewScaleDownByButton, this.CanScaleReduct);
        }
        return this.viewScaleDownButtonCommand;
      }
    }

    /// <summary>
    /// 横スクロールの幅を取得または設定します。
    /// </summary>
    public double ScrollableWidth { get; set; }

    /// <summary>
    /// スクロールビューアーのサイズを取得または設定します。
    /// </summary>
    public Size ScrollViewerSize {
      get {
        return this.scrollViewerSize;
      }
      set {
        // Only a real size change triggers work. The current scaling type is re-run so fit-width
        // and whole-page views follow the new viewer size, while fixed percentages recompute to
        // the same rate.
        if (this.scrollViewerSize != value) {
          this.scrollViewerSize = value;
          this.NotifyPropertyChanged("ScrollViewerSize");
          this.ViewScalingExec(this.currentScalingType);
        }
      }
    }

    /// <summary>
    /// スクロールビューアーのスクロール位置を取得または設定します。
    /// </summary>
    public Point ScrollViewerOffset {
      get {
        return this.scrollViewerOffset;
      }
      set {
        // Each axis is checked on its own: a negative coordinate leaves that axis unchanged, so
        // (-1, 40) updates only Y. When both are negative nothing changes and no notification is
        // raised.
        if (value.X >= 0 || value.Y >= 0) {
          if (value.X >= 0) {
            this.scrollViewerOffset.X = value.X;
          }

          if (value.Y >= 0) {
            this.scrollViewerOffset.Y = value.Y;
          }
          this.NotifyPropertyChanged("ScrollViewerOffset");
        }
      }
    }

    /// <summary>
    /// スクロールビューアーのコンテンツの位置を取得または設定します。
    /// </summary>
    public Point ScrollViewerContentPos {
      get {
        return this.scrollViewerContentPos;
      }
      set {
        this.scrollViewerContentPos = value;
        this.NotifyPropertyChanged("ScrollViewerContentPos");
      }
    }

    /// <summary>
    /// スクロールビューアーの表示領域を取得または設定します。
    /// </summary>
    public Size ScrollViewerViewportSize {
      get {
        return this.scrollViewerViewportSize;
      }
      set {
        this.scrollViewerViewportSize = value;
        this.NotifyPropertyChanged("ScrollViewerViewportSize");
        // Hook for derived classes; the base implementation does nothing.
        this.OnScrollViewerViewportSizeChanged();
      }
    }

    /// <summary>
    /// スクロールバーの表示非表示を取得または設定します。
    /// </summary>
    public DirectionValue<bool> IsDisplayScrollBar {
      get {
        return this.isDisplayScrollBar;
      }
      set {
        this.isDisplayScrollBar = value;
        this.NotifyPropertyChanged("IsDisplayScrollBar");
        // Showing or hiding a bar changes the usable width or height, so the fit rates are
        // recomputed. Unlike ScrollViewerSize, this runs on every assignment, even an equal one.
        this.ViewScalingExec(this.currentScalingType);
      }
    }

    /// <summary>
    /// スクロールビューアーのコンテンツのサイズを取得します。
    /// </summary>
    public Size ScrollViewerContentSize {
      get {
        return this.scrollViewerContentSize;
      }
      protected set {
        this.scrollViewerContentSize = value;
        this.NotifyPropertyChanged("ScrollViewerContentSize");
      }
    }

    /// <summary>
    /// 拡縮の倍率を取得または設定します。
    /// </summary>
    public double ViewScalingRate {
      get {
        return this.viewScalingRate;
      }
      set {
        // The tolerant comparison ignores rounding-level differences, so OnViewScalingRateChanged,
        // which recomputes content size and button states, runs only for a real change.
        if (!DoubleExtensions.SafeEquals(this.viewScalingRate, value)) {
          this.viewScalingRate = value;
          this.NotifyPropertyChanged("ViewScalingRate");
          this.OnViewScalingRateChanged();
        }
      }
    }

    /// <summary>
    /// UIコンボボックス連動用の拡縮率の選択種である
    /// <see cref="ViewScalingTypes"/>型の値を取得または設定します。
    /// </summary>
    public ViewScalingTypes CurrentScalingType {
      get {
        return this.currentScalingType;
      }
      set {
        // No notification is raised here: ViewScalingExec raises the CurrentScalingType
        // notification itself, and only while print pages exist. Assigning the same type again
        // still re-runs the scaling, which the wheel and input handlers rely on to refresh the
        // label.
        this.currentScalingType = value;
        this.ViewScalingExec(value);
      }
    }

    /// <summary>
    /// 全拡縮比率のキー値。
    /// </summary>
    public string CurrentScalingName {
      get {
        return this.currentScalingName;
      }
      set {
        this.currentScalingName = value;
        this.NotifyPropertyChanged("CurrentScalingName");
      }
    }

    /// <summary>
    /// アプリ編集モードの拡縮選択のディクショナリを取得します。
    /// </summary>
    public IEnumerable EditPageViewScaleDic {
      get {
        // Overridable through GetEditPageViewScaleDic, while the print list always uses the full
        // ViewScalingDefines table.
        return this.GetEditPageViewScaleDic();
      }
    }

    /// <summary>
    /// アプリ印刷モードの拡縮選択のディクショナリを取得します。
    /// </summary>
    public IEnumerable PrintPageViewScaleDic {
      get {
        return ViewScalingDefines.ViewScalingDic;
      }
    }

    /// <summary>
    /// 配下のクラスから参照されたソフトの拡縮率のデフォルトの値を取得します。
    /// </summary>
    public virtual double ViewScaleForConsumerFromFLP {
      get {
        // Preset, wheel and typed rates are multiplied by this value before being stored in
        // ViewScalingRate, and the stored rate is divided by it to get the shown percentage.
        // Several calculations cast it to int, so only its whole part counts there.
        return 5;
      }
    }

    /// <summary>
    /// マウスホイールのスクロールによる拡縮率変更時に使われる <see cref="Action{T}"/> を取得します。
    /// </summary>
    public Action<int> ViewScalingChangedByWheelAction {
      get {
        // Exposed as a delegate so the view can call the private wheel handler directly.
        return this.OnViewScalingChangedByWheel;
      }
    }

    /// <summary>
    /// テキストボックス入力による拡縮率変更時に使われる <see cref="Action{T}"/> を取得します。
    /// </summary>
    public Action<string> ViewScalingChangedByInputAction {
      get {
        return this.OnViewScalingChangedByInput;
      }
    }

    /// <summary>
    /// ページナビゲートエリアのViewModelクラスを取得します。
    /// </summary>
    public PageNavigateAreaViewModel PageNavigateVM {
      get;
      private set;
    }

    /// <summary>
    /// ステータスバーのViewModelクラスを取得します。
    /// </summary>
    public StatusBarViewModel StatusBarVM {
      get;
      private set;
    }

    /// <summary>
    /// ページが遷移した時の処理を実装します。
    /// </summary>
    public override void OnNavigatePage() {
      // Removing before adding keeps exactly one subscription per handler, even though this runs
      // on every page load; PreparationSwitchPage removes them again once a switch begins.
      this.PageNavigateVM.OnPreparationSwitchNextPage -= this.OnPreparationSwitchNextPage;
      this.PageNavigateVM.OnPreparationSwitchNextPage += this.OnPreparationSwitchNextPage;
      this.PageNavigateVM.OnPreparationSwitchPrevPage -= this.OnPreparationSwitchPrevPage;
      this.PageNavigateVM.OnPreparationSwitchPrevPage += this.OnPreparationSwitchPrevPage;
      return;
    }

    /// <summary>
    /// 拡縮率変更の実行処理を実装します。
    /// </summary>
    /// <param name="selectedValue">拡縮率の選択種。</param>
    public virtual void ViewScalingExec(ViewScalingTypes selectedValue) {
      // Stays 1 when there are no print pages, so an empty document ends with ViewScalingRate 1
      // and no element scales touched; DefaultValue also keeps this 1.
      double orgScalingRatio = 1;
      if (this.MainModel.ModeModel.PrintPageCollection != null && this.MainModel.ModeModel.PrintPageCollection.Count > 0) {
        // Only the first print page entry's physical pages are measured and rescaled.
        var pageInfo = this.MainModel.ModeModel.PrintPageCollection.FirstOrDefault();
        ObservableCollection<PhysicalPage> selectedPhysicalCollection = pageInfo.PhysicalPageCollection;

        this.NotifyPropertyChanged("CurrentScalingType");

        switch (selectedValue) {
          case ViewScalingTypes.ModeOriginalValue:
            orgScalingRatio = this.CalcModeOriginalViewScalingRate(selectedPhysicalCollection);
            // After the original-size rate is computed, the type may switch to AnyValue through
            // the field, which avoids re-entering this method.
            this.OnCalcModeOriginalValue();
            break;
          case ViewScalingTypes.FitWidth:
            orgScalingRatio = this.CalcFitWidthScalingRate(selectedPhysicalCollection);
            this.CurrentScalingName = ViewScalingDefines.ViewScalingDic[selectedValue];
            break;
          case ViewScalingTypes.Overall:
            orgScalingRatio = this.CalcOverallScalingRate(selectedPhysicalCollection);
            this.CurrentScalingName = ViewScalingDefines.ViewScalingDic[selectedValue];
            break;
          case ViewScalingTypes.AnyValue:
            // AnyValue keeps the current rate and only rebuilds the label: the stored rate divided
            // by ViewScaleForConsumerFromFLP gives the percentage shown.
            var anyValue = this.CalcScalingValue(this.ViewScalingRate / this.ViewScaleForConsumerFromFLP);
            this.CurrentScalingName = string.Format(Properties.Resources.STFScaleFormat, anyValue.ToString());
            orgScalingRatio = this.ViewScalingRate;
            break;
          case ViewScalingTypes.DefaultValue:
            break;
          default:
            // Preset members carry their percentage as the enum value. For example, a member
            // valued 200 gives CalcScalingRatio(200), which is then multiplied by
            // ViewScaleForConsumerFromFLP for storage.
            orgScalingRatio = this.CalcScalingRatio((int)selectedValue);
            this.CurrentScalingName = ViewScalingDefines.ViewScalingDic[selectedValue];
            orgScalingRatio *= this.ViewScaleForConsumerFromFLP;
            break;
        }

        var clipInfoCollection = this.MainModel.ModeModel.ClipInfoList;

        // Every page element and clip gets the same scale, derived from the rounded percentage of
        // the new rate, so all of them are drawn consistently.
        double newScale = this.CalcScalingValue(orgScalingRatio) / 100;

        // ContentSizeパラメータにもViewScaleを乗算し拡縮率を設定
        selectedPhysicalCollection.ForEach(t => {
          t.PageElementCollection.ToList().ForEach(pe => {
            pe.ViewScaleRate = newScale;
          });
        });

        // Clip info may be absent, in which case only the page elements are scaled.
        if (clipInfoCollection != null) {
          clipInfoCollection.ForEach(ci => {
            ci.ViewScaleRate = newScale;
          });
        }

        // Content is reloaded only when a real rate was chosen, the print button is visible and
        // the app is in print mode; otherwise only the scale values are updated.
        if (selectedValue != ViewScalingTypes.DefaultValue && this.MainModel.PrintBtnVisiblity == System.Windows.Visibility.Visible && this.MainModel.EnumModeType == Elp.Defines.EnumModeType.Print) {
          // 印刷モードかつ印刷サイズのページを表示している場合
          selectedPhysicalCollection.ForEach(t => {
            t.LoadContent(false, true);
          });
        }
      }

      // The old rate must be read before ViewScalingRate is assigned, because the offset is
      // rescaled from the old rate to the new one. Assigning last also lets the rate setter
      // refresh content size and buttons after the elements are scaled.
      double beforeViewScalingRate = this.ViewScalingRate;
      this.SetScrollViewerOffsetFromViewScaling(beforeViewScalingRate, orgScalingRatio);

      this.ViewScalingRate = orgScalingRatio;
    }

    /// <summary>
    /// Applies an already computed rate, as wheel and typed input do, with the same element scaling
    /// and offset rescaling as the type-based overload but without touching the type or label.
    /// Callers set CurrentScalingType afterwards to refresh those.
    /// </summary>
    public void ViewScalingExec(double value)
    {
        // PrintPageCollection must not be null here, since Count is read directly.
        if (this.MainModel.ModeModel.PrintPageCollection.Count > 0)
        {
            var pageInfo = this.MainModel.ModeModel.PrintPageCollection.FirstOrDefault();
            ObservableCollection<PhysicalPage> selectedPhysicalCollection = pageInfo.PhysicalPageCollection;

            var clipInfoCollection = this.MainModel.ModeModel.ClipInfoList;

            double newScale = this.CalcScalingValue(value) / 100;

            // ContentSizeパラメータにもViewScaleを乗算し拡縮率を設定
            selectedPhysicalCollection.ForEach(t =>
            {
                t.PageElementCollection.ToList().ForEach(pe =>
                {
                    pe.ViewScaleRate = newScale;
                });
            });

            if (clipInfoCollection != null)
            {
                clipInfoCollection.ForEach(ci =>
                {
                    ci.ViewScaleRate = newScale;
                });
            }
        }

        double beforeViewScalingRate = this.ViewScalingRate;
        this.SetScrollViewerOffsetFromViewScaling(beforeViewScalingRate, value);

        this.ViewScalingRate = value;
    }

    /// <summary>
    /// 変更後の拡縮率の選択種の取得し、現在の拡縮率の選択種を変更します。
    /// </summary>
    /// <param name="currentType">現在の拡縮率の選択種。</param>
    /// <param name="isExpansion">拡大するかどうか。</param>
    public void ViewScalingChanged(ViewScalingTypes currentType, bool isExpansion) {
      // The step is taken from the stored rate rather than the type. After fit-width or a typed
      // value, the next preset above or below that rate is chosen, and at either end no preset
      // qualifies and nothing changes.
      ViewScalingTypes? nextScalingType = this.GetNextScalingType(this.currentScalingType, isExpansion);
      if (nextScalingType.HasValue) {
        this.CurrentScalingType = nextScalingType.Value;
      }
      return;
    }

    /// <summary>
    /// 拡縮率の拡大/縮小ボタンの状態を更新します。
    /// </summary>
    public void UpdateScaleButtonEnable() {
      // Null-conditional because the commands exist only after the view first reads them. Raising
      // CanExecuteChanged makes the buttons re-query CanScaleExpand and CanScaleReduct.
      this.viewScaleUpButtonCommand?.OnCanExecuteChanged();
      this.viewScaleDownButtonCommand?.OnCanExecuteChanged();
      return;
    }

    /// <summary>
    /// 横の長さを基準に表示倍率を計算します。
    /// </summary>
    /// <param name="targetCollection">最大サイズの計測に使われるリスト。</param>
    /// <returns>表示倍率に設定する値。</returns>
    internal virtual double CalcFitWidthScalingRate(IList targetCollection) {
      // Only the first entry's width is used; an empty list returns 0.
      IOperationInfo targetMaxSizeEntity = targetCollection.Cast<IOperationInfo>().FirstOrDefault();

      if (targetMaxSizeEntity == null) {
        return 0;
      }

      double scalingRatio = 0;
      // A margin unit is added on each side of the page width; the variable briefly holds this
      // margin before it is reused for the ratio.
      double sumMarginSize = PageLayoutDefine.EDIT_PAGE_MARGIN_UNIT * 2;

      scalingRatio += sumMarginSize; // 印刷ゆがみ補正用マージン

      // The vertical (Y) bar takes width away, so its flag decides whether the bar size is
      // subtracted.
      var isScrollBar = this.IsDisplayScrollBar.YDirValue;

      // スクロールビューアーから縦スクロールバーのサイズを引いた大きさを取得
      double viewerWidthWithoutScroll = this.GetScrollViewerPreviewAreaSize(this.scrollViewerSize.Width, isScrollBar);

      // 余白を足したページの幅
      double fitWidth = targetMaxSizeEntity.OrgWidth + scalingRatio;

      // 横にぴったりフィットさせる倍率を算出
      scalingRatio = viewerWidthWithoutScroll / fitWidth;
      
      // Example: a usable width of 800 and a page 380 wide with 20 of total margin give 800 / 400
      // = 2.
      return scalingRatio;
    }

    /// <summary>
    /// 表示サイズを基にページ全体が映るように表示倍率を計算します。
    /// </summary>
    /// <param name="targetCollection">サイズ取得に使われるリスト。</param>
    /// <returns>表示倍率に設定する値。</returns>
    internal virtual double CalcOverallScalingRate(IList targetCollection) {
      double overallScalingRate = 0;
      double viewerHeightWithoutScroll = 0;
      double scalingRateHeight;
      double scalingRateWidth;

      double targetAreaHeight;

      // The pages' heights stacked, plus the vertical page margins; for example, two pages 500
      // high plus 40 of margin give 1040.
      targetAreaHeight = this.GetTargetAreaHeight(targetCollection.Count, targetCollection);

      // スクロールビューアーから横スクロールバーのサイズを引いた大きさを取得
      viewerHeightWithoutScroll = this.GetScrollViewerPreviewAreaSize(this.scrollViewerSize.Height, this.IsDisplayScrollBar.XDirValue);

      // 縮小率を算出 = 描画エリアの高さ/ファイルのサイズ
      scalingRateHeight = viewerHeightWithoutScroll / targetAreaHeight;

      // フィットする場合の縮小率を算出
      scalingRateWidth = this.CalcFitWidthScalingRate(targetCollection);

      // 縦横の表示倍率を見比べて小さい方を採用
      overallScalingRate = Math.Min(scalingRateHeight, scalingRateWidth);

      // The smaller ratio wins, so the whole page fits both ways: a height ratio of 1.5 and a
      // width ratio of 2 give 1.5. An empty list makes the width ratio 0, so the result is then 0
      // unless the height ratio is lower.
      return overallScalingRate;
    }

    /// <summary>
    /// 表示領域から表示スケール計算用スクロールビューアー表示領域を計算して返却します。
    /// </summary>
    /// <param name="scrollViewerSize">スクロールビューアーの表示領域。</param>
    /// <param name="isDisplayScrollBar">反対方向のスクロールバーが表示されているか。</param>
    /// <returns>スクロールビューアーの実質表示エリアを返却します。</returns>
    internal double GetScrollViewerPreviewAreaSize(double scrollViewerSize, bool isDisplayScrollBar) {
      var viewerAreaMinusScrollBar = scrollViewerSize;
      // The flag describes the bar on the opposite axis: a visible horizontal bar takes height,
      // and a vertical one takes width.
      if (isDisplayScrollBar) {
        viewerAreaMinusScrollBar -= PageLayoutDefine.SCROLL_BAR_SIZE;
      }
      return viewerAreaMinusScrollBar;
    }

    /// <summary>
    /// ページの遷移時の処理を実装します。
    /// </summary>
    /// <param name="param">パラメータ。</param>
    internal virtual void OnPageLoaded(object param) {
      // NaviバーのViewModel初期化
      this.OnNavigatePage();

      // 初期状態では表示倍率に「ページ全体表示」を適用
      this.CurrentScalingType = ViewScalingTypes.Overall;

      // カーソルの状態を元に戻す
      CursorChangeUtil.RestoreCursor(null);

      return;
    }

    /// <summary>
    /// ページの遷移時の処理を実装します。
    /// </summary>
    /// <param name="param">パラメータ。</param>
    internal virtual void OnPageUnloaded(object param) {

    }

    /// <summary>
    /// 全拡縮の値と名称のディクショナリを取得します。
    /// </summary>
    /// <returns><see cref="IEnumerable"/>型のディクショナリ。</returns>
    internal virtual IEnumerable GetEditPageViewScaleDic() {
      // The base returns the same table as the print list; derived classes may return another.
      return ViewScalingDefines.ViewScalingDic;
    }

    /// <summary>
    /// 拡縮比率をpreviewAreaSizeに収めるように算出して返します。
    /// </summary>
    /// <param name="previewAreaSize">プレビューエリアのサイズ。</param>
    /// <param name="pageSize">ページのサイズ。</param>
    /// <returns>拡縮比率。</returns>
    internal virtual double CalcFitScalingRate(double previewAreaSize, double pageSize) {
      double sumMarginSize = PageLayoutDefine.SCROLL_BAR_SIZE;

      // One scroll bar width is taken off the area before dividing. For example, an area that
      // leaves 1000 after the bar, against a page of 500, gives 2.
      return (previewAreaSize - sumMarginSize) / pageSize;
    }

    /// <summary>
    /// リソースの解放を行います。
    /// </summary>
    /// <param name="disposing">管理リソースを破棄する場合は <c>true</c>、破棄しない場合は<c>false</c>。</param>
    protected override void Dispose(bool disposing) {
      // Repeated calls return here, so the unsubscribe and child disposal run only once.
      if (this.Disposed) {
        return;
      }

      if (disposing) {
        if (this.PageNavigateVM != null) {
          // Handlers are removed before disposal so the navigate view model no longer holds this
          // instance.
          this.PageNavigateVM.OnPreparationSwitchNextPage -= this.OnPreparationSwitchNextPage;
          this.PageNavigateVM.OnPreparationSwitchPrevPage -= this.OnPreparationSwitchPrevPage;
          this.PageNavigateVM.Dispose();
        }
        if (this.isDisplayScrollBar != null) {
          this.isDisplayScrollBar.Dispose();
        }
      }

      // Base cleanup runs last, after the children owned here are released.
      base.Dispose(disposing);

      return;
    }

    /// <summary>
    /// 拡大縮小値をレンジ調整を行い返却します。
    /// </summary>
    /// <param name="value">拡大縮小値</param>
    /// <returns>レンジ調整済み拡大縮小値</returns>
    protected double RangeResizeScalingValue(double value) {
      double newValue = value;
      // Limits are in stored-rate space: the MIN and MAX percentages are scaled by
      // ViewScaleForConsumerFromFLP before conversion, matching how ViewScalingRate holds preset
      // rates.
      double minValue = this.CalcScalingRatio(ViewScalingDefines.MIN_VALUE * (int)this.ViewScaleForConsumerFromFLP);
      double maxValue = this.CalcScalingRatio(ViewScalingDefines.MAX_VALUE * (int)this.ViewScaleForConsumerFromFLP);
      // Values at or beyond a limit become that limit; values in between pass through unchanged.
      if (value <= minValue) {
        newValue = minValue;
      } else if (value >= maxValue) {
        newValue = maxValue;
      }
      return newValue;
    }

    /// <summary>
    /// 計算対象を1000分の1にして返却します。
    /// </summary>
    /// <param name="targetValue">変換する1000分の1のDouble値</param>
    /// <returns>計算結果(%)</returns>
    protected int CalcScalingValue(double targetValue) {
      // Converts a rate to a whole percentage, rounded to nearest. CalcScalingRatio is the
      // inverse, so converting a percentage there and back returns the same integer.
      return (int)Math.Round(targetValue * 100 * ViewScalingDefines.ONE_DOT_PER_MILLI);
    }

    /// <summary>
    /// 計算対象を1000分の1にして返却します。
    /// </summary>
    /// <param name="targetValue">変換する1000分の1のDouble値</param>
    /// <returns>計算結果(%)</returns>
    protected int CalcFloorScalingValue(double targetValue) {
      // The same conversion truncated downward, so a rate just under a whole percentage reports
      // the lower one.
      return (int)Math.Floor(targetValue * 100 * ViewScalingDefines.ONE_DOT_PER_MILLI);
    }

    /// <summary>
    /// パーセンテージ値を倍率値に変換します。
    /// </summary>
    /// <param name="targetValue">変換する%値</param>
    /// <returns>変換した倍率値</returns>
    protected double CalcScalingRatio(int targetValue) {
      // 100d forces floating division, so an int percentage gives a fractional rate.
      return targetValue / 100d / ViewScalingDefines.ONE_DOT_PER_MILLI;
    }

    /// <summary>
    /// パーセンテージ値を倍率値に変換します。
    /// </summary>
    /// <param name="targetValue">変換する%値</param>
    /// <returns>変換した倍率値</returns>
    protected double CorrectScalingRatioToAnyValue(double targetValue) {
      // Works in steps of ViewScaleForConsumerFromFLP percent. The rate's percentage is divided by
      // the factor and rounded, and the loop below lowers it until the snapped rate no longer
      // exceeds the input, giving the largest step not above it. With a factor of 5 and an input
      // of 123%, 24.6 rounds to 25; 125% is too high, so 24 gives 120%.
      int calcValue = (int)Math.Round(this.CalcScalingValue(targetValue) / this.ViewScaleForConsumerFromFLP);
      double correctValue = this.CalcScalingRatio(calcValue * (int)this.ViewScaleForConsumerFromFLP);
      while (targetValue.SafeLessThan(correctValue)) {
        calcValue--;
        correctValue = this.CalcScalingRatio(calcValue * (int)this.ViewScaleForConsumerFromFLP);
      }
      // Clamping compares the step count against MIN_VALUE and MAX_VALUE, then returns that limit
      // scaled by the factor.
      if (calcValue > ViewScalingDefines.MAX_VALUE) {
        correctValue = this.CalcScalingRatio(ViewScalingDefines.MAX_VALUE * (int)this.ViewScaleForConsumerFromFLP);
      } else if (calcValue < ViewScalingDefines.MIN_VALUE) {
        correctValue = this.CalcScalingRatio(ViewScalingDefines.MIN_VALUE * (int)this.ViewScaleForConsumerFromFLP);
      }
      return correctValue;
    }

    /// <summary>
    /// <see cref="ScrollViewerContentSize"/>に値を適用します。
    /// </summary>
    protected void SetScrollViewerContentSize() {
      // Both sizes are floored and applied only when positive, so a zero or empty layout leaves
      // the previous content size in place.
      double height = Math.Floor(this.CalcScrollViewerContentHeight());
      double width = Math.Floor(this.CalcScrollViewerContentWidth());
      if (height > 0 && width > 0) {
        this.ScrollViewerContentSize = new Size(width, height);
      }
    }

    /// <summary>
    /// ページ全体の高さを計算します。
    /// </summary>
    protected virtual double CalcScrollViewerContentHeight() {
      var calcHeight = 0.0;

      var mainModel = this.MainModel.ModeModel;
      // The rate is read once and applied to each page in the sum below; for example, two pages
      // 500 high at rate 2 give 2000.
      var currentViewScalingRate = this.ViewScalingRate;

      // コンテンツの高さはPhysicalPage全てPageサイズ
      calcHeight += mainModel.PhysicalPageCollection.Sum(pp => pp.OrgHeight * currentViewScalingRate);

      return calcHeight;
    }

    /// <summary>
    /// ページ全体の横幅を計算します。
    /// </summary>
    protected virtual double CalcScrollViewerContentWidth() {
      var calcWidth = 0.0;

      var mainModel = this.MainModel.ModeModel;
      var currentViewScalingRate = this.ViewScalingRate;
      var firstPage = mainModel.PhysicalPageCollection.FirstOrDefault();
      if (firstPage != null) {
        calcWidth += firstPage.OrgWidth * currentViewScalingRate;
      }

      // The returned width is the larger of the scaled page width and the viewer width, less the
      // bar width when a vertical bar shows.
      var viewerWidth = this.ScrollViewerSize.Width;

      // ScrollViewParam.ScrollViewerSizeを使っているが、
      // 実際に表示されているスクロールエリアからはみ出す値が一時的に入ってくる場合がある
      if (this.IsDisplayScrollBar.YDirValue) {
        viewerWidth -= PageLayoutDefine.SCROLL_BAR_SIZE;
      }

      return Math.Max(calcWidth, viewerWidth);
    }

    /// <summary>
    /// 拡縮値の倍率をスクロールに適用するようにします。
    /// </summary>
    /// <param name="oldScalingRate">拡縮値の変更前倍率。</param>
    /// <param name="newScalingRate">拡縮値の変更後倍率。</param>
    protected virtual void SetScrollViewerOffsetFromViewScaling(double oldScalingRate, double newScalingRate) {
      // Nothing to convert when there is no previous rate to divide by, the view sits at the
      // origin, or the rate is unchanged.
      if (oldScalingRate == 0
          || (ScrollViewerOffset.X == 0 && ScrollViewerOffset.Y == 0)
          || oldScalingRate.SafeEquals(newScalingRate)) {
        return;
      }

      // The offset is turned into unscaled content units and then rescaled, keeping the same
      // content point at the top left. For example, (200, 100) at rate 2 becomes (100, 50), and
      // then (300, 150) at rate 3.
      var scrollViewOffset = new Point {
        X = ScrollViewerOffset.X / oldScalingRate,
        Y = ScrollViewerOffset.Y / oldScalingRate
      };

      var updateScrollViewOffset = new Point {
        X = scrollViewOffset.X * newScalingRate,
        Y = scrollViewOffset.Y * newScalingRate
      };

      // Assigned through the property so negative values are filtered and the view is notified.
      this.ScrollViewerOffset = updateScrollViewOffset;
    }

    /// <summary>
    /// <see cref="ScrollViewerViewportSize"/>に値が入った時のイベント。
    /// </summary>
    protected virtual void OnScrollViewerViewportSizeChanged() {
      // DO_NOTHING!
    }

    /// <summary>
    /// ViewScalingRate変更時のコールバック
    /// </summary>
    protected virtual void OnViewScalingRateChanged() {
      // Runs after every real rate change: recomputes the scrollable content size, then re-queries
      // the zoom buttons.
      this.SetScrollViewerContentSize();
      this.UpdateScaleButtonEnable();
    }

    /// <summary>
    /// 次に操作を行った時の拡縮値を計算して返却します。
    /// </summary>
    /// <param name="currentType">現在設定されている拡縮値。</param>
    /// <param name="isExpansion">拡大操作の場合は<c>true</c>、<c>false</c>は縮小操作の場合。</param>
    /// <returns>現在の設定と操作の結果、次操作で設定される拡縮値を返却します。</returns>
    private ViewScalingTypes? GetNextScalingType(ViewScalingTypes currentType, bool isExpansion) {
      // The stored rate is divided by ViewScaleForConsumerFromFLP so it can be compared with
      // preset ratios, which CalcScalingRatio produces without that factor.
      double nowOrgScaleRatio = this.ViewScalingRate / this.ViewScaleForConsumerFromFLP;
      double scaler = double.NaN;
      ViewScalingTypes? nextScalingType = null;
      var eArray = Enum.GetValues(typeof(ViewScalingTypes));
      foreach (ViewScalingTypes value in eArray) {
        // Only fixed-percentage presets are candidates; the computed modes are skipped.
        if (value == ViewScalingTypes.ModeOriginalValue
            || value == ViewScalingTypes.AnyValue
            || value == ViewScalingTypes.DefaultValue
            || value == ViewScalingTypes.FitWidth
            || value == ViewScalingTypes.Overall) {
          continue;
        }
        double calcScaleRatio = this.CalcScalingRatio((int)value);
        // Expansion keeps the smallest preset strictly above the current ratio, and reduction the
        // largest strictly below. For example, presets of 50, 100 and 200 percent with 75 shown
        // give 100 up and 50 down. A preset equal within tolerance is never chosen, and null is
        // returned when none lies beyond.
        if (isExpansion && nowOrgScaleRatio < calcScaleRatio && !nowOrgScaleRatio.SafeEquals(calcScaleRatio)) {
          if (double.IsNaN(scaler)) {
            nextScalingType = value;
            scaler = calcScaleRatio;
          } else {
            if (scaler > calcScaleRatio) {
              nextScalingType = value;
              scaler = calcScaleRatio;
            }
          }
        } else if (!isExpansion && nowOrgScaleRatio > calcScaleRatio && !nowOrgScaleRatio.SafeEquals(calcScaleRatio)) {
          if (double.IsNaN(scaler)) {
            nextScalingType = value;
            scaler = calcScaleRatio;
          } else {
            if (scaler < calcScaleRatio) {
              nextScalingType = value;
              scaler = calcScaleRatio;
            }
          }
        }
      }
      return nextScalingType;
    }

    /// <summary>
    /// 拡縮率の縮小ボタンが活性化かどうか判定します。
    /// </summary>
    /// <param name="param">コマンドメソッドに渡されたパラメータ。</param>
    /// <returns>活性可否情報を示す<see cref="bool"/>型の値。</returns>
    private bool CanScaleReduct(object param) {
      // Enabled while the shown percentage is above MIN_VALUE; CanScaleExpand mirrors this against
      // MAX_VALUE.
      return this.CalcScalingValue(this.ViewScalingRate / this.ViewScaleForConsumerFromFLP) > ViewScalingDefines.MIN_VALUE;
    }

    /// <summary>
    /// 拡縮率の拡大ボタンが活性化かどうか判定します。
    /// </summary>
    /// <param name="param">コマンドメソッドに渡されたパラメータ。</param>
    /// <returns>活性可否情報を示す<see cref="bool"/>型の値。</returns>
    private bool CanScaleExpand(object param) {
      return this.CalcScalingValue(this.ViewScalingRate / this.ViewScaleForConsumerFromFLP) < ViewScalingDefines.MAX_VALUE;
    }

    /// <summary>
    /// 全ての要素を含む高さを取得します。
    /// </summary>
    /// <param name="targetPageCount">サイズ取得対象のページ数。</param>
    /// <param name="targetCollection">サイズ取得対象のリスト。</param>
    /// <returns>全要素を含む高さ</returns>
    private double GetTargetAreaHeight(int targetPageCount, IList targetCollection) {
      double sumHeight = 0;

      // Top and bottom page margins are counted even for an empty list.
      sumHeight = PageLayoutDefine.EDIT_PAGE_MARGIN.SumVerticalThickness(); // 上下マージン

      if (targetCollection.Count > 0) {
        double headerHeight = 1;
        // Sums the original heights of the first targetPageCount entries; the only caller passes
        // the full count, so all pages are stacked.
        headerHeight = targetCollection.Cast<IOperationInfo>().Take(targetPageCount).Sum(pp => pp.OrgHeight);
        sumHeight += headerHeight;
      }

      return sumHeight;
    }

    /// <summary>
    /// 拡縮率選択変更時のイベント。
    /// </summary>
    /// <param name="param">パラメータ。</param>
    private void OnSelectedViewScaleChanged(object param) {
      this.ViewScalingExec((ViewScalingTypes)param);
    }

    /// <summary>
    /// <see cref="ViewScalingChanged"/>へ拡大操作で処理していくためのハンドラ。
    /// </summary>
    /// <param name="param">コマンドメソッドに渡されたパラメータ。</param>
    private void OnViewScaleUpByButton(object param) {
      // Forwarded with the current type; the step itself is chosen from the stored rate.
      this.ViewScalingChanged(this.currentScalingType, true);
    }

    /// <summary>
    /// <see cref="ViewScalingChanged"/>へ縮小操作で処理していくためのハンドラ。
    /// </summary>
    /// <param name="param">コマンドメソッドに渡されたパラメータ。</param>
    private void OnViewScaleDownByButton(object param) {
      this.ViewScalingChanged(this.currentScalingType, false);
    }

    /// <summary>
    /// <see cref="ViewScalingChanged"/>へのハンドラ（分離コードバージョン)。
    /// </summary>
    /// <param name="sender">コマンドメソッドに渡されたパラメータ。</param>
    /// <param name="e">イベントで渡された情報</param>
    public void OnViewScaleUpByButton(object sender, EventArgs e) {
      // Event-handler signature for code-behind wiring; behaves like the command handler.
      this.ViewScalingChanged(this.currentScalingType, true);
    }

    /// <summary>
    /// <see cref="ViewScalingChanged"/>へのハンドラ（分離コードバージョン)。
    /// </summary>
    /// <param name="sender">コマンドメソッドに渡されたパラメータ。</param>
    /// <param name="e">イベントで渡された情報</param>
    public void OnViewScaleDownByButton(object sender, EventArgs e) {
      this.ViewScalingChanged(this.currentScalingType, false);
    }

    /// <summary>
    /// マウスホールでの拡縮値変更時の操作ハンドラ。
    /// </summary>
    /// <param name="wheelDelta">マウスホイールの回転した量。上方向だと120、下方向だと-120。</param>
    private void OnViewScalingChangedByWheel(int wheelDelta) {
      double scaler = 0;
      bool isExpansion = true;

      // Nothing can be scaled before a mode model exists.
      if (this.MainModel.ModeModel == null) {
        // モード指定の初期化前に操作した場合は処理実行不要
        return;
      }
      if (this.MainModel.ModeModel.IsDragProcessing) {
        // 操作中にドラッグ操作すると表示崩れを起こすので処理を終了
        return;
      }

      // Zero delta counts as a reduction, since only positive values expand.
      if (wheelDelta > 0) {
        isExpansion = true;
      } else {
        isExpansion = false;
      }
      // The next wheel percentage, already clamped to MIN_VALUE..MAX_VALUE.
      int newValue = this.RoundResizeStepValue(isExpansion);

      // Converts the percentage back to a ratio, which is then multiplied by
      // ViewScaleForConsumerFromFLP to match the stored-rate space.
      scaler = (double)newValue / 100d / ViewScalingDefines.ONE_DOT_PER_MILLI;
      this.ViewScalingExec(scaler * this.ViewScaleForConsumerFromFLP);
      // Assigning the type re-runs ViewScalingExec. A matching preset recomputes the same rate and
      // sets its name; otherwise AnyValue keeps the rate and rebuilds the percentage label.
      this.CurrentScalingType = this.GetScalingTypesEqualsValue(newValue);
    }

    /// <summary>
    /// 拡縮テキストボックス変更時のイベントハンドラ。
    /// </summary>
    /// <param name="param">正規表現対象となる文字列。</param>
    private void OnViewScalingChangedByInput(string param) {
      // Defaults to the current type, so invalid text re-applies it and restores the label for the
      // current rate.
      ViewScalingTypes selectedType = this.currentScalingType;
      // The accepted shape is the scale display format with its number slot filled by up to five
      // digits. A '?' makes the last character of that pattern optional, and the pattern is
      // anchored at the end.
      var mmRegex = new Regex(string.Format(string.Format("{0}{1}", Properties.Resources.STFScaleFormat, "?$"), RegexPattern));

      // Null text is treated as empty.
      if (param == null) {
        param = string.Empty;
      }

      if (mmRegex.IsMatch(param)) {
        Regex containsRegex = new Regex(RegexPattern);
        // Takes the leading digits only; an empty match fails TryParse and leaves the current type
        // to be re-applied.
        string matchString = containsRegex.Match(param).ToString();
        int inputValue = 0;

        if (int.TryParse(matchString, out inputValue)) {
          double scaler = 0;
          int newValue = 0;

          // レンジ調整を行う
          newValue = this.RangeResizeScalingValue(inputValue);
          scaler = (double)newValue / 100d / ViewScalingDefines.ONE_DOT_PER_MILLI;
          this.ViewScalingExec(scaler * this.ViewScaleForConsumerFromFLP);
          selectedType = this.GetScalingTypesEqualsValue(newValue);
        }
      }

      // Re-applying the type updates the label and combo selection after the rate was set above.
      this.CurrentScalingType = selectedType;
    }

    /// <summary>
    /// 拡大縮小値をレンジ調整を行い返却します。
    /// </summary>
    /// <param name="value">拡大縮小値</param>
    /// <returns>レンジ調整済み拡大縮小値</returns>
    private int RangeResizeScalingValue(int value) {
      int newValue = value;
      // Bounds are inclusive: a value equal to a limit is returned as that limit.
      if (value <= ViewScalingDefines.MIN_VALUE) {
        newValue = ViewScalingDefines.MIN_VALUE;
      } else if (value >= ViewScalingDefines.MAX_VALUE) {
        newValue = ViewScalingDefines.MAX_VALUE;
      }
      return newValue;
    }

    /// <summary>
    /// 現在値から最小変動値でX%アップ（ダウン）する値を返却します。
    /// </summary>
    /// <param name="isUp">拡大縮小フラグ(trueで拡大、falseで縮小)</param>
    /// <returns>計算結果(%)</returns>
    private int RoundResizeStepValue(bool isUp) {
      int retValue = 0;
      // 現在値から次の変動値を計算する
      int nowValue = this.CalcScalingValue(this.ViewScalingRate / this.ViewScaleForConsumerFromFLP);
      // Below the border the wheel moves in low steps aligned to MIN_VALUE; above it, in larger
      // steps aligned to the border. A value off the grid first snaps to the next grid point in
      // the wheel direction. With a step of 10 and a value 23 past the base, up adds 7 to land 30
      // past it, and down subtracts 3 to land 20 past it.
      int stepValue = ViewScalingDefines.WHEEL_STEP_VALUE_LOW;
      if (nowValue < ViewScalingDefines.WHEEL_STEP_VALUE_BORDER) {
        int surplus = (nowValue - ViewScalingDefines.MIN_VALUE) % stepValue;
        // The C# remainder keeps the dividend's sign, so a value below MIN_VALUE gives a negative
        // surplus. Its size becomes the step, which reaches MIN_VALUE upward, while a downward
        // move is clamped back to MIN_VALUE.
        if (surplus < 0) {
          // 負の整数の場合
          stepValue = -surplus;
        } else if (surplus != 0) {
          if (isUp) {
            stepValue -= surplus;
          } else {
            stepValue = surplus;
          }
        }
      } else if (nowValue > ViewScalingDefines.WHEEL_STEP_VALUE_BORDER) {
        stepValue = ViewScalingDefines.WHEEL_STEP_VALUE;
        int surplus = (nowValue - ViewScalingDefines.WHEEL_STEP_VALUE_BORDER) % stepValue;
        if (surplus != 0) {
          if (isUp) {
            stepValue -= surplus;
          } else {
            stepValue = surplus;
          }
        }
      } else if (nowValue == ViewScalingDefines.WHEEL_STEP_VALUE_BORDER && isUp) {
        // Leaving the border upward uses the larger step; leaving it downward keeps the low step.
        stepValue = ViewScalingDefines.WHEEL_STEP_VALUE;
      }

      // Steps are computed as sizes, so a reduction flips the sign here.
      if (!isUp) {
        stepValue *= -1;
      }

      retValue = nowValue + stepValue;

      // The private int overload clamps the result to MIN_VALUE..MAX_VALUE.
      return this.RangeResizeScalingValue(retValue);
    }

    /// <summary>
    /// 指定の拡縮値と拡縮指定enumが一致しているものを返すメソッドです。
    /// </summary>
    /// <param name="value">判定対象の拡縮値。</param>
    /// <returns><see cref="ViewScalingTypes"/>型の値。</returns>
    private ViewScalingTypes GetScalingTypesEqualsValue(int value) {
      // A percentage that matches no enum value maps to AnyValue; the first member with an equal
      // integer value wins.
      ViewScalingTypes selectedType = ViewScalingTypes.AnyValue;
      var eArray = Enum.GetValues(typeof(ViewScalingTypes));
      foreach (ViewScalingTypes scale in eArray) {
        if (value == (int)scale) {
          selectedType = scale;
          break;
        }
      }
      return selectedType;
    }

    /// <summary>
    /// 原寸表示の倍率取得後の処理を実装します。
    /// </summary>
    /// <returns>表示倍率が「原寸表示」から次の選択項目に切り替わった場合に<c>true</c>。</returns>
    private bool OnCalcModeOriginalValue() {
      bool isScalingNameChanged = false;
      // Original size falls back to AnyValue only once a label exists and outside the whole-page
      // view. The field is set directly, so no rescale is triggered.
      if (!string.IsNullOrEmpty(this.CurrentScalingName) && this.CurrentScalingType != ViewScalingTypes.Overall) {
        // 「原寸表示」から数値指定の表示倍率に切り替えます。
        this.currentScalingType = ViewScalingTypes.AnyValue;
        isScalingNameChanged = true;
      }
      return isScalingNameChanged;
    }

    /// <summary>
    /// 印刷前に遷移するための処理。
    /// </summary>
    /// <param name="sender">処理が呼ばれた元のクラス。</param>
    /// <param name="e">イベント発生時に渡される情報。</param>
    private void OnPreparationSwitchNextPage(object sender, EventArgs e) {
      // Derived preparation runs first; then this instance stops listening, so later switches do
      // not reach it.
      this.OnPreparationNavigatePage();
      this.PreparationSwitchPage();
    }

    /// <summary>
    /// 編集画面前に遷移するための処理。
    /// </summary>
    /// <param name="sender">処理が呼ばれた元のクラス。</param>
    /// <param name="e">イベント発生時に渡される情報。</param>
    private void OnPreparationSwitchPrevPage(object sender, EventArgs e) {
      this.OnPreparationBackPage();
      this.PreparationSwitchPage();
    }

    /// <summary>
    /// 付随処理込みで全てのページ遷移をリスナーから除外します。
    /// </summary>
    private void PreparationSwitchPage() {
      // Both handlers are removed after either switch; OnNavigatePage subscribes them again on the
      // next page load.
      this.PageNavigateVM.OnPreparationSwitchNextPage -= this.OnPreparationSwitchNextPage;
      this.PageNavigateVM.OnPreparationSwitchPrevPage -= this.OnPreparationSwitchPrevPage;
    }
  }
}
