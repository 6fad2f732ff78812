/*
 * Gives the page view models the shared main model and empty navigation hooks, which derived pages
 * override to react to page loads and to prepare forward or backward page switches.
 */
using EasyLayoutPrint.ViewModels.PageViewModels.Interfaces;
using Elp;

namespace EasyLayoutPrint.ViewModels.PageViewModels {
  /// <summary>
  /// MVVMパターンを使ったアプリケーションのViewModelの為の基本クラスを定義します。
  /// </summary>
  public abstract class PageViewModelBase : ViewModelBase, IPageViewModelOperator {
    /// <summary>
    /// コンストラクタ。
    /// </summary>
    /// <param name="model">モデル</param>
    public PageViewModelBase(MainModel model) {
      // Stored once; the private setter lets derived classes read the model but not replace it.
      this.MainModel = model;
    }

    /// <summary>
    /// メインモデル
    /// </summary>
    protected MainModel MainModel {
      get;
      private set;
    }

    /// <summary>
    /// ページが遷移した時の処理を実装します。
    /// </summary>
    public virtual void OnNavigatePage() {
    }

    /// <summary>
    /// ページ起動時に遷移先のページを準備するための処理です。
    /// </summary>
    public virtual void OnPreparationNavigatePage() {
    }

    /// <summary>
    /// ページ起動時に遷移先のページを準備するための処理です。
    /// </summary>
    public virtual void OnPreparationBackPage() {
    }
  }
}
