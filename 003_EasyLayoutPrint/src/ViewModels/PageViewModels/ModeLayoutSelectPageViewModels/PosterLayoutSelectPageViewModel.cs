/*
 * Lets the user choose how a poster is laid out, by gap quantity or by glue width, and carries
 * that choice between the poster model and the page. The choice is read from the model's flag on
 * construction and on each navigation. Before the edit page it is written back to the model and
 * the edit page is prepared. A separate skip method prepares the edit page without writing the
 * choice back.
 */
using Elp;
using Elp.OperationModels;
using Elp.OperationModels.CutSheet;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeLayoutSelectPageViewModels
{
    /// <summary>
    /// ポスターモードのレイアウト選択ページViewModelです。
    /// </summary>
    public class PosterLayoutSelectPageViewModel : MainPageViewModelBase
    {
        /// <summary>
        /// Backing field; set only through LayoutMode so that bindings are notified.
        /// </summary>
        private PosterLayoutMode layoutMode;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="model">本アプリケーションのモデルオブジェクト</param>
        /// <param name="pageNavi">ページ遷移用の操作エリアの公開プロパティのViewModelオブジェクト</param>
        public PosterLayoutSelectPageViewModel(Elp.MainModel model, PageNavigateAreaViewModel pageNavi, StatusBarViewModel statusBarVM)
            : base(model, pageNavi, statusBarVM)
        {
            this.ModeModel = (PosterCutSheetModel)model.ModeModel;
            if (this.ModeModel.UseGapQuantity)
            {
                this.LayoutMode = PosterLayoutMode.GapQuantity;
            }
            else
            {
                this.LayoutMode = PosterLayoutMode.GlueWidth;
            }
        }

        /// <summary>
        /// ポスターモデルモデルのプロパティ
        /// </summary>
        public PosterCutSheetModel ModeModel { get; private set; }

        /// <summary>
        /// レイアウト選択モード
        /// </summary>
        public PosterLayoutMode LayoutMode
        {
            get { return this.layoutMode; }
            set
            {
                this.layoutMode = value;
                this.NotifyPropertyChanged("LayoutMode");
            }
        }

        /// <summary>
        /// ページ遷移時に実行される処理を実装するメソッドです。
        /// </summary>
        public override void OnNavigatePage()
        {
            base.OnNavigatePage();

            // Reloading from the model on each visit drops any choice that was not carried forward
            // to the edit page.
            if (this.ModeModel.UseGapQuantity)
            {
                this.LayoutMode = PosterLayoutMode.GapQuantity;
            }
            else
            {
                this.LayoutMode = PosterLayoutMode.GlueWidth;
            }
        }

        /// <summary>
        /// ページ遷移し終えた後に実行される処理を実装するメソッドです。
        /// </summary>
        public override void OnPreparationNavigatePage()
        {
            base.OnPreparationNavigatePage();

            // The flag is stored in the model before the edit page is prepared from the image
            // list, file collection and transition mode.
            this.ModeModel.SetUseGapQuantity(this.LayoutMode == PosterLayoutMode.GapQuantity);
            this.ModeModel.OnPreparationNavigateEditPage(this.MainModel.ImageInfoList, this.MainModel.ConfigManagement.FileManageCollection, this.MainModel.TransitionMode);
        }

        /// <summary>
        /// レイアウト選択画面をスキップするメソッド
        /// </summary>
        public void SkipLayoutSelectPage()
        {
            // The model's gap-quantity flag is left as it is, so the edit page is prepared with
            // the layout already stored in the model.
            this.ModeModel.OnPreparationNavigateEditPage(this.MainModel.ImageInfoList, this.MainModel.ConfigManagement.FileManageCollection, this.MainModel.TransitionMode);
        }
    }
}
