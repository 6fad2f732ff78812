/*
 * Backs the favourite management dialog, where stored print favourites are reviewed, renamed,
 * deleted and saved. The constructor copies the stored favourites into a separate collection.
 * Every getter, rename and delete then works on that copy through SelectedIndex and
 * CurrentFavoriteInfo. The stored collection in MainModel.ConfigManagement is replaced, and
 * SaveFavorite called, only by the OK command. Changing the selection or loading the view looks up
 * the favourite's mode visibilities and rebuilds the detail rows through UpdateVisibiity, while
 * the deletion itself is left to FavoriteDeleting subscribers.
 */
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.ViewModels.Defines;
using ALMTag = Elp.ALM.ALMManager.ALMTag;
using Elp;
using Elp.Config;
using Elp.ContentsVisibilities.Interfaces;
using Elp.Util;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;
using EasyLayoutPrint.ViewModels.ModalWindowViewModels.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace EasyLayoutPrint.ViewModels.ModalWindowViewModels
{
    public class FavoriteManagementViewModel : FavoriteContentsViewModelBase, IFavorite
    {
        #region イベント
        /// <summary>
        /// Raised by the delete command. The subscribers perform the removal, so with no subscriber
        /// the delete command has no effect.
        /// </summary>
        public event EventHandler<DeleteFavoriteEventArgs> FavoriteDeleting;
        #endregion

        #region プロパティ
        /// <summary>
        /// -1 means nothing is selected; CurrentFavoriteInfo then returns an empty FavoriteInfo.
        /// </summary>
        private int selectedIndex = -1;
        private int dropTargetItemIndexOfFavoriteList = -1;

        private ObservableCollection<FavoriteInfo> editFavoriteCollection;

        /// <summary>
        /// ドロップ中のターゲットアイテムのIndex(お気に入り設定)
        /// </summary>
        public int DropTargetItemIndexOfFavoriteList
        {
            get { return this.dropTargetItemIndexOfFavoriteList; }
            set
            {
                this.dropTargetItemIndexOfFavoriteList = value;
                NotifyPropertyChanged("DropTargetItemIndexOfFavoriteList");
            }
        }

        /// <summary>
        /// 選択中の分割接着縁の幅設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedGlueWidth { get { return (this.CurrentFavoriteInfo().GlueWidth); } }

        /// <summary>
        /// 選択中の分割数設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedGapQuantity { get { return (this.CurrentFavoriteInfo().GapQuantity); } }

        /// <summary>
        /// 選択中の余白のりしろ値を取得する
        /// </summary>
        public override string Gutter { get { return (this.CurrentFavoriteInfo().Gutter); } }

        /// <summary>
        /// 選択中の分割行数設定(プロパティ)を取得する
        /// </summary>
        public override string PosterSplitRowCount
        {
            get
            {
                FavoriteInfo favoriteInfo = this.CurrentFavoriteInfo();
                // An empty stored string falls back to the number held in ELPSettingInfo,
                // formatted as text. Only string.Empty triggers the fallback, so a null stored
                // value is returned as null.
                return favoriteInfo.PosterSplitRowCount != string.Empty ? favoriteInfo.PosterSplitRowCount : $"{favoriteInfo.ELPSettingInfo.PosterSplitRowCount}";
            }
        }

        /// <summary>
        /// 選択中の分割列数設定(プロパティ)を取得する
        /// </summary>
        public override string PosterSplitColumnCount
        {
            get
            {
                FavoriteInfo favoriteInfo = this.CurrentFavoriteInfo();
                return favoriteInfo.PosterSplitColumnCount != string.Empty ? favoriteInfo.PosterSplitColumnCount : $"{favoriteInfo.ELPSettingInfo.PosterSplitColumnCount}";
            }
        }
        /// <summary>
        /// 選択中のカラー設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedColorMode { get{ return (this.CurrentFavoriteInfo().ColorMode); } }

        /// <summary>
        /// 選択中のフレーム/とめ枠設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedFrameBorder { get { return (this.CurrentFavoriteInfo().FrameBorder); } }

        /// <summary>
        /// 選択中ののりしろエッジ設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedGutterEdge { get { return (this.CurrentFavoriteInfo().GutterEdge); } }

        /// <summary>
        /// 選択中の両面印刷設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedDuplex { get { return (this.CurrentFavoriteInfo().Duplex); } }

        /// <summary>
        /// 選択中の給紙元トレイ設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedJobInputBin{get{ return (this.CurrentFavoriteInfo().JobInputBin); } }

        /// <summary>
        /// 選択中のページ余白/フチなし設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedPageBorderless {get { return (this.CurrentFavoriteInfo().PageBorderless); } }

        /// <summary>
        /// 選択中の用紙種類設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedPageMediaType {get { return (this.CurrentFavoriteInfo().PageMediaType); } }

        /// <summary>
        /// 選択中の用紙ガイド設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedPrintGuide { get{ return (this.CurrentFavoriteInfo().PrintGuide); } }

        /// <summary>
        /// 選択中の印刷品質設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedQuality { get{ return (this.CurrentFavoriteInfo().Quality); } }

        /// <summary>
        /// 選択中のNin1モード(プロパティ)を取得する
        /// </summary>
        public override string SelectedNin1Mode
        {
            get
            {
                FavoriteInfo favoriteInfo = this.CurrentFavoriteInfo();
                // When no Nin1 mode text is stored, the label is looked up in
                // ElpItemDictionary.COB_NIN1MODE using the selection saved in ELPSettingInfo.
                return favoriteInfo.Nin1Mode != string.Empty ? favoriteInfo.Nin1Mode : ElpItemDictionary.COB_NIN1MODE[this.CurrentFavoriteInfo().ELPSettingInfo.SelectedNin1Mode];
            }
        }

        /// <summary>
        /// 選択中のNin1フレームボーダー(プロパティ)を取得する
        /// </summary>
        public override string SelectedNin1FrameBorder
        {
            get
            {
                FavoriteInfo favoriteInfo = this.CurrentFavoriteInfo();
                return favoriteInfo.Nin1FrameBorder !=string.Empty ? favoriteInfo.Nin1FrameBorder : ElpItemDictionary.COB_NIN1FRAMEBORDER[favoriteInfo.ELPSettingInfo.SelectedNin1FrameBorder];
            }
        }

        /// <summary>
        /// 選択中のNin1配置順(プロパティ)を取得する
        /// </summary>
        public override string SelectedNin1PageOrder
        {
            get
            {
                FavoriteInfo favoriteInfo = this.CurrentFavoriteInfo();
                // The fallback takes the Label of the COB_PAGEORDER entry for the page order saved
                // in ELPSettingInfo.
                return favoriteInfo.Nin1PageOrder != string.Empty ? favoriteInfo.Nin1PageOrder : ElpItemDictionary.COB_PAGEORDER[this.CurrentFavoriteInfo().ELPSettingInfo.SelectedNin1PageOrder].Label;
            }
        }

        /// <summary>
        /// 選択中の用紙サイズ設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedPageSize{get{return(this.CurrentFavoriteInfo().PageSize);}}

        /// <summary>
        /// 選択中の印刷の向き(プロパティ)を取得する
        /// </summary>
        public override string SelectedOrientation {get { return (this.CurrentFavoriteInfo().Orientation); } }

        /// <summary>
        /// 選択中の部単位印刷設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedCollate{get{ return (this.CurrentFavoriteInfo().Collate); } }

        /// <summary>
        /// 選択中の部数設定(プロパティ)を取得する
        /// </summary>
        public override string SelectedCopyCount{get{ return ( this.CurrentFavoriteInfo().CopyCount ); } }

        /// <summary>
        /// お気に入りのコレクション
        /// </summary>
        public override ObservableCollection<FavoriteInfo> FavoriteCollection
        {
            get
            {
                // This overrides the base property so that the dialog and the delete event see the
                // working copy, not the stored favourites.
                return this.editFavoriteCollection;
            }
            protected set
            {
                this.editFavoriteCollection = value;
                NotifyPropertyChanged("FavoriteCollection");
            }
        }
        /// <summary>
        /// お気に入り設定の選択index
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                // The field is assigned first because CurrentFavoriteInfo reads SelectedIndex. A
                // negative value, such as when the list clears its selection, skips the refresh
                // but still notifies. A favourite whose EnumModeType has no entry in
                // ModeTypeVisibilities keeps the previous detail rows.
                this.selectedIndex = value;
                if (this.selectedIndex >= 0)
                {
                    this.FavoriteName = this.CurrentFavoriteInfo().FavoriteSettingName;
                    IContentsVisibility curModeType;
                    if (this.MainModel.ModeTypeVisibilities.TryGetValue(this.CurrentFavoriteInfo().EnumModeType, out curModeType))
                    {
                        this.UpdateVisibiity(curModeType);
                    }
                }
                NotifyPropertyChanged("SelectedIndex");
            }
        }
        /// <summary>
        /// 削除コマンド
        /// </summary>
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Okボタン押下時のコマンド
        /// </summary>
        public ICommand OkCommand { get; set; }

        /// <summary>
        /// ロード時のコマンド
        /// </summary>
        private System.Windows.Input.ICommand loadedCommand;
        public System.Windows.Input.ICommand LoadedCommand
        {
            get
            {
                // Created on the first read and reused afterwards, so every binding gets the same
                // command instance.
                if (this.loadedCommand == null)
                {
                    this.loadedCommand = new DelegateCommand(this.OnLoaded);
                }
                return this.loadedCommand;
            }
        }

        #endregion

        #region コンストラクタ
        public FavoriteManagementViewModel(MainModel mainModel,int selectedIndex)
        {
            this.MainModel = mainModel;
            this.FixedFavoritNameCommand = new DelegateCommand(this.OnFixedFavoritNameCommand);

            // A new collection is filled with a new FavoriteInfo built from each stored entry.
            // Adding, removing or reordering in the dialog therefore leaves
            // MainModel.ConfigManagement.FavoriteCollection unchanged until OK is pressed.
            this.editFavoriteCollection = new ObservableCollection<FavoriteInfo>();
            this.MainModel.ConfigManagement.FavoriteCollection.ForEach(item =>
            {
                this.editFavoriteCollection.Add(new FavoriteInfo(item)); // クローンを渡す
            });

            // The index is written to the field, not the property, so no refresh runs during
            // construction; OnLoaded does the first refresh. The index is not range-checked and
            // must lie within the list, or CurrentFavoriteInfo throws on its next read. With an
            // empty list it stays -1.
            if( this.editFavoriteCollection.Any() )
            {
                this.selectedIndex = selectedIndex;
            }
            // Delete is enabled only while the working copy holds at least one favourite.
            this.DeleteCommand = new DelegateCommand(
                this.OnDeleteFavoritCommand,
                _ => { return this.editFavoriteCollection.Any(); });//一つでもあったら

            this.OkCommand = new DelegateCommand(this.OnFavoritSaveCommand);
        }
        #endregion

        #region メソッド

        /// <summary>
        /// モード共通のビューモデル更新
        /// </summary>
        /// <param name="currentModeVisibility"></param>
        public override void UpdateVisibiity(IContentsVisibility currentModeVisibility)
        {
            // The mode, favourite and printer names are set before the base rebuilds the rows, and
            // the wait cursor stays until both steps are done.
            using (new WaitCursor())
            {
                this.ModeName = this.CurrentFavoriteInfo().ModeName;
                this.FavoriteName = this.CurrentFavoriteInfo().FavoriteSettingName;
                this.PrinterName = this.CurrentFavoriteInfo().PrinterName;

                base.UpdateVisibiity(currentModeVisibility);
            }
        }

        /// <summary>
        /// 選択中の編集対象のお気に入りの設定を取得する
        /// </summary>
        /// <returns>お気に入の設定</returns>
        private FavoriteInfo CurrentFavoriteInfo()
        {
            // Falls back to a new empty FavoriteInfo when nothing is selected or the list is
            // empty, so the getters read empty values instead of throwing. Anything written to
            // that fallback object is discarded.
            FavoriteInfo curFavoriteInfo = new FavoriteInfo();
            if (this.SelectedIndex >= 0 && this.editFavoriteCollection.Any())
            {
                curFavoriteInfo = this.editFavoriteCollection[this.SelectedIndex];
            }
            return curFavoriteInfo;
        }

        // お気に入り名の確定時のメソッド登録
        private void OnFixedFavoritNameCommand(object parameter)
        {
            // パラメータが文字列で、かつ、空白でなければ処理を実施
            if (parameter is string) 
            {
                // Null and non-string parameters fail the type test and are ignored, and blank
                // names are rejected, so a favourite's name can never be set to blank here. The
                // new name is written to the working copy only, and FavoriteName is not updated at
                // this point.
                if (string.IsNullOrWhiteSpace((string)parameter))
                {
                    return; // 対象外なので処理中止
                }
                this.CurrentFavoriteInfo().FavoriteSettingName = (string)parameter;
            }
        }

        //削除処理
        private void OnDeleteFavoritCommand(object param)
        {
            // The event carries the working collection and the selected favourite. With nothing
            // selected, it carries a new empty FavoriteInfo instead.
            this.FavoriteDeleting?.Invoke(this, new DeleteFavoriteEventArgs(this.FavoriteCollection, this.CurrentFavoriteInfo()));
        }

        // 変更したお気に入りを保存する
        private void OnFavoritSaveCommand(object param)
        {
            //変更前のお気に入りが欠けていれば、ALMを通知する
            if (this.MainModel.ConfigManagement.FavoriteCollection?.Select(fav => fav.FavoriteSettingName)
            .Intersect(this.editFavoriteCollection?.Select(temp => temp.FavoriteSettingName))
            .Count() != this.MainModel.ConfigManagement.FavoriteCollection.Count)
            {
                // The ALM tag is sent when any stored name is missing from the edited list. For
                // example, stored A, B, C and edited A, C intersect to two names against three
                // stored, and renaming B to D has the same result. Intersect also drops
                // duplicates, so a stored list with a repeated name triggers it too.
                this.MainModel.OnAlmTargetExecuted(ALMTag.PUSH_FAVO_CHANGE);
            }

            // The working copy becomes the stored collection before saving, so it stays in
            // MainModel.ConfigManagement even if SaveFavorite fails.
            this.MainModel.ConfigManagement.FavoriteCollection = editFavoriteCollection;

            try
            {
                this.MainModel.ConfigManagement.SaveFavorite();
            }
            catch (FLPException ex)
            {
                // On a save failure, an "error_message" event carrying "Warning" and the error
                // code is sent, and then the error dialog is shown with the exception's code and
                // parameters. The exception is not rethrown.
                this.MainModel.OnAPSendEvent("error_message", new string[] { "Warning", ex.ErrorCode.ToString() });
                ErrorUtil.ShowSTAErrorDialog(ex.ErrorCode, ex.Params);
            }

        }
        /// <summary>
        /// ロード時
        /// </summary>
        /// <param name="param"></param>
        private void OnLoaded(object param)
        {
            // Runs on every load, whatever param is, so the detail rows reflect the current
            // selection before the window or list finishes loading.
            IContentsVisibility curModeType;
            if (this.MainModel.ModeTypeVisibilities.TryGetValue(this.CurrentFavoriteInfo().EnumModeType, out curModeType))
            {
                this.UpdateVisibiity(curModeType);
            }
            // The same command serves the window and the list box. A Window gets the shared load
            // handling, and a ListBox scrolls its selected item into view so that a preselected
            // favourite is visible.
            if (param is Window)
            {
                WindowProcedureUtility.WindowLoaded(param);
            }
            if (param is ListBox)
            {
                ListBox listbox = param as ListBox;
                listbox.ScrollIntoView(listbox.SelectedItem);
            }

        }

        #endregion
    }
}
