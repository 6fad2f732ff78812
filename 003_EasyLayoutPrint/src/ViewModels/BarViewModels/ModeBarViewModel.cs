/*
 * Backs the mode bar's home, walkthrough and save-project buttons. Each button's command is built
 * in the constructor and only raises its event for the owner to handle. Save is re-queried through
 * UpdateEnabled or UpdateEnabledOnPagesChanged and, unlike the menu bar's save, needs only at
 * least one image, whatever the current page.
 */
using System;
using EasyLayoutPrint.ViewModels.PageType;
using Elp;
using Elp.Common;
using System.Windows.Input;

namespace EasyLayoutPrint.ViewModels.BarViewModels
{
    /// <summary>
    /// ModeBarのViewModel
    /// </summary>
    public class ModeBarViewModel : ViewModelBase
    {
        /// <summary>
        /// メインモデル
        /// </summary>
        private MainModel mainModel;

        /// <summary>
        /// ホームに戻るボタン
        /// </summary>
        private DelegateCommand homeCommand;
        private DelegateCommand clickedWalkThrough;
        private DelegateCommand saveProjectCommand;

        /// <summary>
        /// 各ボタンが押されたイベント
        /// </summary>
        public event EventHandler OnWalkThrough;
        public event EventHandler OnSwitchHomePage;
        public event EventHandler OnSaveProject;

        /// <summary>
        /// View上でプロパティにバインドするコマンド
        /// </summary>
        public ICommand HomeCommand
        {
            get
            {
                return this.homeCommand;
            }
        }
        public ICommand ClickedWalkThrough
        {
            get
            {
                return this.clickedWalkThrough;
            }
        }
        public ICommand SaveProjectCommand
        {
            get
            {
                return this.saveProjectCommand;
            }
        }

        #region コンストラクタ

        /// <summary>
        /// ModeBarViewModelのインスタンスを初期化する
        /// </summary>
        public ModeBarViewModel(MainModel mainModel)
        {
            this.mainModel = mainModel;
            // The commands are created eagerly here, unlike the menu bar's, which are created on
            // first read.
            this.homeCommand = new DelegateCommand(this.HomeBtnClicked, null);
            this.clickedWalkThrough = new DelegateCommand(this.ClickedWalkThroughBtn, null);
            this.saveProjectCommand = new DelegateCommand(this.SaveProject, this.SaveProjectCommandCanExecute);
        }

        #endregion

        /// <summary>
        /// This has the same effect as UpdateEnabledOnPagesChanged: both re-query save only.
        /// </summary>
        public void UpdateEnabled()
        {
            this.saveProjectCommand?.OnCanExecuteChanged();
        }

        /// <summary>
        /// 編集ページ切り替え時
        /// </summary>
        public void UpdateEnabledOnPagesChanged()
        {
            saveProjectCommand?.OnCanExecuteChanged();
        }

        /// <summary>
        /// ホームに戻るボタンクリック時
        /// </summary>
        /// <param name="param"></param>
        private void HomeBtnClicked(object param)
        {
            // The home event passes this view model as sender, while the walkthrough and save
            // events pass the command parameter.
            this.OnSwitchHomePage?.Invoke(this, null);
        }

        private void ClickedWalkThroughBtn(object sender)
        {
            this.OnWalkThrough?.Invoke(sender, null);
        }

        private void SaveProject(object sender)
        {
            this.OnSaveProject?.Invoke(sender, null);
        }

        private bool SaveProjectCommandCanExecute(object param)
        {
            // A null model or image list makes the lifted comparison false, so save stays
            // disabled.
            return mainModel?.ModeModel?.ImageInfoCollection?.Count > 0;
        }
    }

}
