/*
 * Provides the shared state for the favourite-settings dialogs: the mode, favourite and printer
 * names, a validation flag, and two display lists of edit and print settings. Derived classes
 * supply every setting value through abstract string getters. UpdateVisibiity reads those getters
 * together with the visibilities reported by an IContentsVisibility, keeps only the visible rows,
 * and splits them into a first and a second column for the view. By default the favourite
 * collection reads and writes the one held by MainModel.ConfigManagement, so MainModel must be set
 * before that collection is used.
 */
using Elp;
using Elp.Config;
using Elp.ContentsVisibilities.Interfaces;
using Elp.Util;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace EasyLayoutPrint.ViewModels.ModalWindowViewModels
{
    /// <summary>
    /// Derived classes must assign MainModel and implement every abstract getter. UpdateVisibiity
    /// reads all of those getters on each refresh, even for rows that end up hidden.
    /// </summary>
    public abstract class FavoriteContentsViewModelBase : ViewModelBase
    {
        #region 変数
        /// <summary>
        /// At most five visible edit rows go into the first column, and the rest overflow into the
        /// second. For example, seven visible rows give five in the first column and two in the
        /// second.
        /// </summary>
        private const int EDIT_SETTINGITEM_ROW_MAX_COUNT = 5;
        /// <summary>
        /// Print rows use three per first column, so with all six print rows visible the view gets
        /// three in each column.
        /// </summary>
        private const int PRINT_SETTINGITEM_ROW_MAX_COUNT = 3;

        // モード
        private string modeName = string.Empty;
        // お気に入り名称
        private string favoriteName;
        // プリンタ名
        private string printerName;

        // 編集設定リスト
        private ObservableCollection<FavoriteDisplayData> editSettingList;
        // 印刷設定リスト
        private ObservableCollection<FavoriteDisplayData> printSettingList;

        private bool hasValidationError;

        #endregion

        #region プロパティ
        /// <summary>
        /// Like the other setters here, this one raises a change notification on every set, even
        /// when the value has not changed.
        /// </summary>
        public virtual string PrinterName
        {
            get
            {
                return this.printerName;
            }
            set
            {
                this.printerName = value;
                this.NotifyPropertyChanged("PrinterName");
            }
        }
        /// <summary>
        /// モード
        /// </summary>
        public string ModeName
        {
            get
            {
                return this.modeName;
            }
            set
            {
                this.modeName = value;
                NotifyPropertyChanged("ModeName");
            }
        }

        /// <summary>
        /// お気に入り名称
        /// </summary>
        public string FavoriteName
        {
            get
            {
                return this.favoriteName;
            }
            set
            {
                this.favoriteName = value;
                NotifyPropertyChanged("FavoriteName");
            }
        }

        /// <summary>
        /// バリデートチェック
        /// </summary>
        public virtual bool HasCurrentItemValidationError
        {
            get
            {
                return this.hasValidationError;
            }
            set
            {
                this.hasValidationError = value;
                NotifyPropertyChanged("HasCurrentItemValidationError");
            }
        }

        /// <summary>
        /// 編集設定リストを取得する
        /// </summary>
        public ObservableCollection<FavoriteDisplayData> EditSettingList
        {
            get
            {
                return this.editSettingList;
            }
            // UpdateVisibiity replaces this list as a whole instead of editing it in place, so the
            // notification from this setter is what makes the view rebind.
            protected set
            {
                this.editSettingList = value;
                NotifyPropertyChanged("EditSettingList");
            }
        }
        /// <summary>
        /// 印刷設定リストを取得する
        /// </summary>
        public ObservableCollection<FavoriteDisplayData> PrintSettingList
        {
            get
            {
                return this.printSettingList;
            }
            protected set
            {
                this.printSettingList = value;
                NotifyPropertyChanged("PrintSettingList");
            }
        }

        /// <summary>
        /// お気に入り名称の確定時のコマンド
        /// </summary>
        public System.Windows.Input.ICommand FixedFavoritNameCommand { get; protected set; }

        /// <summary>
        /// お気に入りのコレクション
        /// </summary>
        public virtual ObservableCollection<FavoriteInfo> FavoriteCollection
        {
            get
            {
                // Reads the stored favourites from MainModel.ConfigManagement, so MainModel must
                // be assigned before the first read. Overrides can point this at another
                // collection.
                return this.MainModel.ConfigManagement.FavoriteCollection;
            }
            protected set
            {
                // Setting this replaces the configuration's collection object itself, not its
                // contents.
                this.MainModel.ConfigManagement.FavoriteCollection = value;
                NotifyPropertyChanged("FavoriteCollection");
            }
        }
        /// <summary>
        /// メインモデル
        /// </summary>
        protected MainModel MainModel { get; set; }

        /// <summary>
        /// 選択中のページ余白/フチなし設定(パッケージ名+値)を取得する
        /// </summary>
        public abstract string SelectedPageBorderless { get; }

        /// <summary>
        /// 選択中のフレーム/とめ枠設定(パッケージ名+値)を取得する
        /// </summary>
        public abstract string SelectedFrameBorder { get; }

        /// <summary>
        /// 選択中ののりしろエッジ設定(パッケージ名+値)を取得する
        /// </summary>
        public abstract string SelectedGutterEdge { get; }

        /// <summary>
        /// 選択中の両面印刷設定(パッケージ名+値)を取得する
        /// </summary>
        public abstract string SelectedDuplex { get; }

        /// <summary>
        /// 選択中の分割行数設定(値)を取得する
        /// </summary>
        public abstract string PosterSplitRowCount { get; }

        /// <summary>
        /// 選択中の分割列数設定(値)を取得する
        /// </summary>
        public abstract string PosterSplitColumnCount { get; }

        /// <summary>
        /// 選択中の分割接着縁の幅設定(値)を取得する
        /// </summary>
        public abstract string SelectedGlueWidth { get; }

        /// <summary>
        /// 選択中の分割分割数設定(値)を取得する
        /// </summary>
        public abstract string SelectedGapQuantity { get; }

        /// <summary>
        /// 選択中の余白のりしろ値を取得する
        /// </summary>
        public abstract string Gutter { get; }

        /// <summary>
        /// 選択中のNin1モード設定(値)を取得する
        /// </summary>
        public abstract string SelectedNin1Mode { get; }

        /// <summary>
        /// 選択中のNin1モード枠線指定(値)を取得する
        /// </summary>
        public abstract string SelectedNin1FrameBorder { get; }

        /// <summary>
        /// 選択中のNin1ページ配置順設定(値)を取得する
        /// </summary>
        public abstract string SelectedNin1PageOrder { get; }

        /// <summary>
        /// 選択中の用紙サイズ設定(値)を取得する
        /// </summary>
        public abstract string SelectedPageSize { get; }

        /// <summary>
        /// 選択中の印刷の向き設定(値)を取得する
        /// </summary>
        public abstract string SelectedOrientation { get; }

        /// <summary>
        /// 選択中の部単位印刷設定(値)を取得する
        /// </summary>
        public abstract string SelectedCollate { get; }

        /// <summary>
        /// 選択中の部数設定(値)を取得する
        /// </summary>
        public abstract string SelectedCopyCount { get; }

        /// <summary>
        /// 選択中の用紙種類設定(値)を取得する
        /// </summary>
        public abstract string SelectedPageMediaType { get; }

        /// <summary>
        /// 選択中のカラー設定(値)を取得する
        /// </summary>
        public abstract string SelectedColorMode { get; }

        /// <summary>
        /// 選択中の品質設定(値)を取得する
        /// </summary>
        public abstract string SelectedQuality { get; }

        /// <summary>
        /// 選択中の給紙方法設定(値)を取得する
        /// </summary>
        public abstract string SelectedJobInputBin { get; }

        /// <summary>
        /// 選択中の用紙ガイド印刷設定(値)を取得する
        /// </summary>
        public abstract string SelectedPrintGuide { get; }

        #endregion

        #region メソッド
        /// <summary>
        /// コンテントの可視性を更新する
        /// </summary>
        /// <param name="currentModeType">現在のモード</param>
        public virtual void UpdateVisibiity(IContentsVisibility currentModeType)
        {
            // A null mode leaves both lists as they were, so the rows of the previously shown
            // favourite stay on screen.
            if(currentModeType != null)
            {
                // Every row is built whatever its visibility, so every getter is evaluated. The
                // order here is the display order, filling the first column from the top and then
                // the second.
                List<FavoriteDisplayData> editSettingItemList = new List<FavoriteDisplayData>()
                {
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFMedia, Value= SelectedPageMediaType,Visibility = currentModeType.GetMediaVisibility()},
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFSize, Value = SelectedPageSize, Visibility = currentModeType.GetPaperSizeVisibility() },
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFOrientation, Value = SelectedOrientation, Visibility = currentModeType.GetPageOrientationVisibility()},
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFBorderless, Value = SelectedPageBorderless, Visibility = currentModeType.GetBorderlessVisibility() },
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFSplitRow, Value = PosterSplitRowCount, Visibility = currentModeType.GetPosterSplitCountVisibility()},
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFSplitColumn, Value = PosterSplitColumnCount, Visibility = currentModeType.GetPosterSplitCountVisibility()},
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFGlue, Value = SelectedGlueWidth, Visibility = currentModeType.GetGlueWidthVisibility() },
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFGapWidth, Value = SelectedGapQuantity, Visibility = currentModeType.GetGlueWidthVisibility() },
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFDuplex, Value = SelectedDuplex, Visibility = currentModeType.GetDuplexVisibility() },
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFGutterEdge, Value = SelectedGutterEdge, Visibility = currentModeType.GetGutterEdgeVisibility()},
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFGutter, Value = Gutter, Visibility = currentModeType.GetGutterVisibility()},
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFFrameBorder, Value = SelectedFrameBorder, Visibility = currentModeType.GetFrameBorderVisibility() },
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFNin1Mode, Value = SelectedNin1Mode, Visibility = currentModeType.GetNin1ModeVisibility()},
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFPageOrder, Value = SelectedNin1PageOrder, Visibility = currentModeType.GetNin1PageOrderVisibility() },
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFFrameBorder, Value = SelectedNin1FrameBorder, Visibility = currentModeType.GetNin1FrameBorderVisibility() },
                };
                // The visible rows beyond the fifth, counted in the order above, are moved to the
                // second column.
                this.EditSettingList = AdjustFavoriteDisplayDataList(editSettingItemList, EDIT_SETTINGITEM_ROW_MAX_COUNT);

                // The print rows follow the same pattern with a smaller first column.
                List<FavoriteDisplayData> printSettingItemList = new List<FavoriteDisplayData>()
                {
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFColor, Value = SelectedColorMode, Visibility = currentModeType.GetColorVisibility()},
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFQuality, Value = SelectedQuality, Visibility = currentModeType.GetQualityVisibility() },
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFPaperFeed, Value = SelectedJobInputBin, Visibility = currentModeType.GetPaperFeedVisibility() },
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFPrintGuide, Value = SelectedPrintGuide, Visibility = currentModeType.GetGuidePrintVisibility() },
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFCollate, Value = SelectedCollate, Visibility = currentModeType.GetCollateVisibility() },
                    new FavoriteDisplayData{ ItemName = Properties.Resources.STFCopies, Value = SelectedCopyCount, Visibility = currentModeType.GetCopyCountVisibility() },
                };
                this.PrintSettingList = AdjustFavoriteDisplayDataList(printSettingItemList, PRINT_SETTINGITEM_ROW_MAX_COUNT);
            }
        }
        /// <summary>
        /// 表示データリストの整形
        /// </summary>
        /// <param name="itemList">整形対象</param>
        /// <param name="RowMaxCount">行数</param>
        /// <returns>整形後のリスト</returns>
        private ObservableCollection<FavoriteDisplayData> AdjustFavoriteDisplayDataList(
            List<FavoriteDisplayData> itemList, int RowMaxCount)
        {
            // Rows that are not Visible, whether Hidden or Collapsed, are dropped. The first
            // RowMaxCount remaining rows are tagged "firstColumn" and the rest "secondColumn",
            // keeping the input order. The Select steps set SharedSizeGroupName on the
            // FavoriteDisplayData objects passed in, not on copies of them.
            ObservableCollection<FavoriteDisplayData> adjustedList = new ObservableCollection<FavoriteDisplayData>();

            itemList.Where(f => f.Visibility == Visibility.Visible)
                .Take(RowMaxCount)
                .Select(f =>
                {
                    f.SharedSizeGroupName = "firstColumn";
                    return f;
                })
                .ToList().ForEach(item => adjustedList.Add(item));

            // This query is deferred: it runs when Any and then ToList enumerate it, and each run
            // writes the same group name again, so running it twice changes nothing further. With
            // three visible rows and RowMaxCount 5 it yields nothing, and only the first column is
            // filled.
            IEnumerable<FavoriteDisplayData> union = itemList.Where(f => f.Visibility == Visibility.Visible)
                .Skip(RowMaxCount)
                .Select(f =>
                {
                    f.SharedSizeGroupName = "secondColumn";
                    return f;
                });

            if (union.Any())
            {
                union.ToList().ForEach(item => adjustedList.Add(item));
            }

            // An empty or fully hidden input gives an empty collection, never null.
            return adjustedList;
        }

        #endregion
    }
}
