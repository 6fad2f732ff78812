/*
 * The other part of MainPageViewModelBase: the zoom rate of ViewScalingTypes.ModeOriginalValue.
 * A mode with a view of its own (photo/document, free layout) overrides it; elsewhere the whole
 * page is shown.
 */
using System.Collections;

namespace EasyLayoutPrint.ViewModels.PageViewModels {

  public abstract partial class MainPageViewModelBase {

    /// <summary>
    /// モード固有の表示倍率を計算します。
    /// </summary>
    /// <param name="targetCollection">サイズ取得に使われるリスト。</param>
    /// <returns>表示倍率に設定する値。</returns>
    internal virtual double CalcModeOriginalViewScalingRate(IList targetCollection) {
      return this.CalcOverallScalingRate(targetCollection);
    }
  }
}
