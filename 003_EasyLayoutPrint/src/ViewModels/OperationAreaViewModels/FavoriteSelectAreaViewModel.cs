/*
 * Lists saved favorite settings, fills a hover popup from one favorite, and starts a layout
 * session from a chosen favorite. ToolTipOpening stores the hovered index and clears the cached
 * favorite. CurrentFavoriteInfo then resolves that favorite on demand, and every popup override
 * reads from it. Executing a favorite picks a print queue by printer name and driver model and
 * checks that a printer and input data are available. A missing printer or missing data raises a
 * dialog through ErrorMessenger. Otherwise the queue, CPPT, mode and the visible detail settings
 * go into MainModel and OnSelectLayoutMode is raised. The cached favorite is shared by the popup,
 * execution and delete paths. It is cleared only after a successful execution or a new hover.
 */
using Elp;
using Elp.Common;
using Elp.ContentsVisibilities.Interfaces;
using Elp.Defines;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.Utils.MessageDialog;
using Elp.Log;
using Elp.Config;
using Elp.Util;
using EasyLayoutPrint.ViewModels.ModalWindowViewModels.Interfaces;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;
using System.Printing;
using System.Windows.Interop;
using EasyLayoutPrint.Properties;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.ModalWindowViewModels;

namespace EasyLayoutPrint.ViewModels.OperationAreaViewModels
{
    /// <summary>
    /// 「選択エリア」のViewModelクラス
    /// </summary>
    public class FavoriteSelectAreaViewModel : FavoriteContentsViewModelBase, IFavorite
    {
        /// <summary>
        /// ポップアップ表示に使用するカレントFavoriteInfoクラス
        /// </summary>
        private FavoriteInfo currentFavorite = null; // FavoriteInfo

        /// <summary>
        /// Carries the missing-printer and missing-data dialogs to the view. The callback passed
        /// with each Raise holds the follow-up steps, such as sending the warning event or offering
        /// a data import.
        /// </summary>
        private Messenger errorMessenger = new Messenger();

        public FavoriteSelectAreaViewModel(MainModel model)
        {
            // The model is shared with the other area view models, so the queue, mode and print
            // settings written here are the ones the rest of the screen reads.
            MainModel = model;
            MainModel.PropertyChanged += OnPropertyChanged;

            // 「FavoriteManagement」ボタンが押下された時のコマンド
            ClickedFavoriteManagement = new DelegateCommand(ClickedFavoriteManagementBtn);
            // 「FavoriteItem_ExecutePrint」ボタンが押下された時のコマンド
            ClickedSelectFavoriteExecuteCommand = new DelegateCommand(ClickedSelectFavoriteExecuteBtn);
            // 「DeleteCommand」アイコン
            DeleteCommand = new DelegateCommand(OnDeleteFavoritCommand, DeleteCommandCanExecute);
            // 「TooolTip」
            ToolTipOpeningCommand = new DelegateCommand(ToolTipOpening);
        }

        #region Event

        public event EventHandler OnClickFavoriteManagement;
        /// <summary>
        /// Raised only at the end of a successful favorite execution, after MainModel has received
        /// the queue, mode and settings and TransitionMode has been set to the thumbnail step.
        /// </summary>
        public event EventHandler OnSelectLayoutMode;
        #endregion

        #region プロパティ

        /// <summary>
        /// Favoriteスプレッドインデックス
        /// 
        /// <br>Note       : Favoriteスプレッドインデックスを取得する</br>
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// ファイルドロップ待機中かどうか
        /// </summary>
        public bool IsDropFileWaiting { get { return MainModel.IsDropFileWaiting; } set { MainModel.IsDropFileWaiting = value; } }

        /// <summary>
        /// ポップアップ表示に使用するコンテンツ
        /// </summary>
        public override string SelectedGlueWidth { get { return CurrentFavoriteInfo().GlueWidth; } }

        /// <summary>
        /// Like every popup override here, this getter calls CurrentFavoriteInfo on each read and
        /// caches nothing itself. The value therefore follows whichever favorite was last resolved
        /// from SelectedIndex or assigned to CurrentFavorite.
        /// </summary>
        public override string SelectedGapQuantity { get { return CurrentFavoriteInfo().GapQuantity; } }

        public override string Gutter { get { return CurrentFavoriteInfo().Gutter; } }

        public override string SelectedColorMode { get { return CurrentFavoriteInfo().ColorMode; } }

        public override string SelectedFrameBorder { get { return CurrentFavoriteInfo().FrameBorder; } }

        public override string SelectedGutterEdge { get { return CurrentFavoriteInfo().GutterEdge; } }

        public override string SelectedDuplex { get { return CurrentFavoriteInfo().Duplex; } }

        public override string SelectedJobInputBin { get { return CurrentFavoriteInfo().JobInputBin; } }

        public override string SelectedPageBorderless { get { return CurrentFavoriteInfo().PageBorderless; } }

        public override string SelectedPageMediaType { get { return CurrentFavoriteInfo().PageMediaType; } }

        public override string SelectedPrintGuide { get { return CurrentFavoriteInfo().PrintGuide; } }

        public override string SelectedQuality { get { return CurrentFavoriteInfo().Quality; } }

        public override string SelectedNin1Mode
        {
            get
            {
                var info = CurrentFavoriteInfo();

                // An empty stored label falls back to the dictionary label for the enum value in
                // ELPSettingInfo. A null label is not equal to string.Empty, so null is returned
                // unchanged rather than replaced.
                return info.Nin1Mode != string.Empty
                    ? info.Nin1Mode
                    : ElpItemDictionary.COB_NIN1MODE[info.ELPSettingInfo.SelectedNin1Mode];
            }
        }

        public override string SelectedNin1FrameBorder
        {
            get
            {
                var info = CurrentFavoriteInfo();

                return info.Nin1FrameBorder != string.Empty
                    ? info.Nin1FrameBorder
                    : ElpItemDictionary.COB_NIN1FRAMEBORDER[info.ELPSettingInfo.SelectedNin1FrameBorder];
            }
        }

        public override string PosterSplitRowCount
        {
            get
            {
                var info = CurrentFavoriteInfo();

                // Falls back to the integer setting formatted as text when no label is stored, for
                // example a row count of 3 becomes "3".
                return info.PosterSplitRowCount != string.Empty
                    ? info.PosterSplitRowCount
                    : $"{info.ELPSettingInfo.PosterSplitRowCount}";
            }
        }

        public override string PosterSplitColumnCount
        {
            get
            {
                var info = CurrentFavoriteInfo();

                return info.PosterSplitColumnCount != string.Empty
                    ? info.PosterSplitColumnCount
                    : $"{info.ELPSettingInfo.PosterSplitColumnCount}";
            }
        }

        public override string SelectedNin1PageOrder
        {
            get
            {
                var info = CurrentFavoriteInfo();

                // Unlike the mode and frame-border dictionaries, page-order entries are objects,
                // so their Label property supplies the text.
                return (info.Nin1PageOrder != string.Empty)
                    ? info.Nin1PageOrder
                    : ElpItemDictionary.COB_PAGEORDER[info.ELPSettingInfo.SelectedNin1PageOrder].Label;
            }
        }

        public override string SelectedPageSize { get { return CurrentFavoriteInfo().PageSize; } }

        public override string SelectedOrientation { get { return CurrentFavoriteInfo().Orientation; } }

        public override string SelectedCollate { get { return CurrentFavoriteInfo().Collate; } }

        public override string SelectedCopyCount { get { return CurrentFavoriteInfo().CopyCount; } }

        /// <summary>
        /// 取り出したお気に入り情報一覧
        /// </summary>
        public override ObservableCollection<FavoriteInfo> FavoriteCollection { get { return MainModel.ConfigManagement.FavoriteCollection; } }

        /// <summary>
        /// 選択したカレントお気に入り情報
        /// </summary>
        public FavoriteInfo CurrentFavorite { get { return currentFavorite; } set { currentFavorite = value; } }

        public Messenger ErrorMessenger { get { return errorMessenger; } }

        #endregion

        #region Command

        /// <summary>
        /// 「FavoriteManagement」ボタンがクリックされた時のコマンドを取得する
        /// </summary>
        public ICommand ClickedFavoriteManagement { get; private set; }

        /// <summary>
        /// 「DeleteCommand」アイコンのコマンドを取得する
        /// </summary>
        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// 「FavoriteItem_ExecutePrint」ボタンがクリックされた時のコマンドを取得する
        /// </summary>
        public ICommand ClickedSelectFavoriteExecuteCommand { get; private set; }

        /// <summary>
        /// 「ToolTip」
        /// </summary>
        public ICommand ToolTipOpeningCommand { get; private set; }

        #endregion

        #region イベント

        /// <summary>
        /// Handlers receive the whole favorite collection and the favorite to remove; the removal
        /// itself is left to the subscriber.
        /// </summary>
        public event EventHandler<DeleteFavoriteEventArgs> FavoritDeleting;

        /// <summary>
        /// Raised only after the missing-input-data dialog. Its arguments carry SwitchModePage and
        /// the favorite, so the subscriber can re-run the execution once data has been imported.
        /// </summary>
        public event EventHandler<SwitchModePageEventArgs> DataImportAndSwitchModePage;

        /// <summary>
        /// 「FavoriteManagement」ボタンがクリックされた時の処理
        /// </summary>
        /// <param name="sender"></param>
        private void ClickedFavoriteManagementBtn(object sender)
        {
            // Passes null event arguments; subscribers get nothing but the sender.
            OnClickFavoriteManagement?.Invoke(sender, null);
        }

        /// <summary>
        /// カレントのお気に入り情報を取得する
        /// </summary>
        private FavoriteInfo CurrentFavoriteInfo()
        {
            // Resolves lazily and caches the result in CurrentFavorite until something clears it.
            // A negative SelectedIndex or an empty collection leaves an empty new FavoriteInfo as
            // the result. For example, SelectedIndex 2 with three favorites yields the third one.
            // An index at or beyond the collection count also leaves the empty FavoriteInfo.
            if (CurrentFavorite == null)
            {
                CurrentFavorite = new FavoriteInfo();

                if ((SelectedIndex >= 0) && (SelectedIndex < FavoriteCollection.Count))
                    CurrentFavorite = FavoriteCollection[SelectedIndex];
            }

            return CurrentFavorite;
        }

        private void ToolTipOpening(object param)
        {
            // Only an int parameter, the hovered row index, is acted on; any other parameter
            // leaves the popup state untouched.
            if (param is int selectedIndex)
            {
                SelectedIndex = selectedIndex;
                // Clearing the cache makes the next CurrentFavoriteInfo call resolve from the new
                // index. Without it the popup would keep showing the previously hovered favorite.
                currentFavorite = null;

                // The visibility update runs only when the favorite's mode has an entry in
                // ModeTypeVisibilities; otherwise the names and visibility keep their earlier
                // values.
                if (MainModel.ModeTypeVisibilities.TryGetValue(CurrentFavoriteInfo().EnumModeType, out IContentsVisibility currentModeVisibility))
                {
                    UpdateVisibiity(currentModeVisibility);
                }
            }
        }

        public override void UpdateVisibiity(IContentsVisibility currentModeVisibility)
        {
            // All three names come from the same cached favorite before the inherited visibility
            // update runs for the mode.
            ModeName = CurrentFavoriteInfo().ModeName;
            FavoriteName = CurrentFavoriteInfo().FavoriteSettingName;
            PrinterName = CurrentFavoriteInfo().PrinterName;
            base.UpdateVisibiity(currentModeVisibility);
        }

        /// <summary>
        /// Handed out inside SwitchModePageEventArgs as a callback. Pinning the favorite in
        /// CurrentFavorite first makes the repeated execution use it instead of resolving again
        /// from SelectedIndex.
        /// </summary>
        private void SwitchModePage(object sender, FavoriteInfo favoriteInfo)
        {
            this.CurrentFavorite = favoriteInfo;
            ClickedSelectFavoriteExecuteBtn(sender);
        }

        private void ClickedSelectFavoriteExecuteBtn(object sender)
        {
            Logger.WriteLine("Start from Favorite"); // 「Favorite」開始ログ

            // Leaves while a file drop is pending, before the cursor change and all checks.
            // CurrentFavorite stays as it was.
            if (MainModel.IsDropFileWaiting)
                return;

            CursorChangeUtil.ChangeCursor();

            var favoriteInfo = CurrentFavoriteInfo();

            ObservableCollection<PrintQueue> queueCollection = MainModel.PrintSettingInfo.PrintQueueCollection;
            PrintQueue printQueue = null;

            string printerName = string.Empty;

            // With no model name stored, only the queue name must match, and printerName becomes
            // null when no queue matches. With a model name, name plus driver is tried first, then
            // driver alone. For example, a favorite saved for queue "A" with driver "M" picks a
            // queue renamed "B" if B uses driver "M", and printerName becomes "B".
            if (string.IsNullOrEmpty(favoriteInfo.PrinterModelName))
            {
                // 値指定がなければ、プリンタを変更しない
                printQueue = queueCollection.FirstOrDefault(q => q.Name.Equals(favoriteInfo.PrinterName));
                printerName = printQueue?.Name;
            }
            else
            {
                printQueue = queueCollection.FirstOrDefault(q => q.Name.Equals(favoriteInfo.PrinterName) && q.QueueDriver.Name.Equals(favoriteInfo.PrinterModelName));

                if (printQueue == null)
                {
                    // 該当プリンタ名が登録されていない場合は、対象のプリンタ機種のみで一致するキューを探す
                    printQueue = queueCollection.FirstOrDefault(q => q.QueueDriver.Name.Equals(favoriteInfo.PrinterModelName));
                }

                printerName = printQueue?.Name;
            }

            // Because of short-circuiting, TryChangeCppt runs only when the printer is enabled. A
            // false result from it is handled exactly like a missing queue. The data check is
            // reached only when all three printer conditions pass.
            if (!MainModel.IsEnabledPrinter ||
                !favoriteInfo.TryChangeCppt(printerName) ||
                printQueue == null)
            {
                // プリンタレコードが存在しない
                ErrorMessenger.Raise(
                    new DialogMessage(
                        Resources.WTLTitleName,
                        DialogType.Message,
                        Resources.MEBNotFoundPrinter,
                        IconType.None),
                    m =>
                    {
                        MainModel.OnAPSendEvent("error_message", new[] { "Warning", ((int)CommonErrorCode.ERR_PRINTER_UNCONNECTED).ToString() });
                    });
                // Returning here keeps CurrentFavorite set, so a retry targets the same favorite.
                return;
            }
            else if (!MainModel.IsEnabledData)
            {
                //入力データがない
                ErrorMessenger.Raise(
                    new DialogMessage(
                        Resources.WTLTitleName,
                        DialogType.Message,
                        Resources.MEBNotFoundInputData,
                        IconType.None),
                    m =>
                    {
                        MainModel.OnAPSendEvent("error_message", new[] { "Warning", ((int)CommonErrorCode.ERR_PRINTER_UNCONNECTED).ToString() });
                        // The callback and favorite travel together so that the import handler can
                        // call back into this execution with the same favorite.
                        var switchModePageEventArgs = new SwitchModePageEventArgs(
                            SwitchModePage,
                            favoriteInfo);
                        DataImportAndSwitchModePage?.Invoke(sender, switchModePageEventArgs);
                    });
                return;
            }

            // The queue is replaced only when its name differs, and the user-property events are
            // sent only in that case. The name was just matched in the same collection, so the
            // lookup finds that queue.
            if (!MainModel.PrintSettingInfo.Queue.Name.Equals(printerName))
            {
                MainModel.PrintSettingInfo.Queue = (MainModel.PrintSettingInfo.PrintQueueCollection.ToList()).FirstOrDefault(q => q.Name.Equals(printerName));

                MainModel.PrinterModelName = MainModel.PrintSettingInfo.Queue.QueueDriver.Name; // プリンタ機種名
                MainModel.OnAPSendUserProperties("selected_printer");
                MainModel.OnAPSendUserProperties("form_db_num");
            }

            // CPPT is taken from the favorite only after TryChangeCppt has accepted the chosen
            // printer name.
            MainModel.PrintSettingInfo.CPPT = favoriteInfo.Cppt;
            MainModel.EnumModeType = favoriteInfo.EnumModeType;
            // Set again outside the branch because the queue may have been unchanged, and the
            // model name must still match the current queue's driver.
            MainModel.PrinterModelName = MainModel.PrintSettingInfo.Queue.QueueDriver.Name; // プリンタ機種名

            // CurrentFavorite is still set here, so CurrentFavoriteInfo returns the same
            // favoriteInfo. Settings are merged only when the mode has a visibility entry.
            if (MainModel.ModeTypeVisibilities.TryGetValue(CurrentFavoriteInfo().EnumModeType, out IContentsVisibility currentModeVisibility))
            {
                // 詳細設定の可視情報を更新して詳細設定の取得を行う。(プリンタ機種)
                UpdateELPSettingInfoToFavariteInfo(favoriteInfo.ELPSettingInfo, currentModeVisibility);
            }

            MainModel.TransitionMode = TransitionMode.Favorite;
            OnSelectLayoutMode?.Invoke(sender, null);

            // Clearing the cache after a successful run makes the next popup or execution resolve
            // from SelectedIndex again.
            CurrentFavorite = null;
        }

        private void OnDeleteFavoritCommand(object param)
        {
            // Deletion stops before any event when disk space is short. A warning event is sent
            // and the error dialog is shown.
            if (!Elp.Util.CheckDiskSpaceUtil.CheckDiskSpace())
            {
                MainModel.OnAPSendEvent("error_message", new[] { "Warning", ((int)CommonErrorCode.ERR_DISK_FULL_NG).ToString() });
                ErrorUtil.ShowSTAErrorDialog((int)CommonErrorCode.ERR_DISK_FULL_NG);
                return; 
            }

            // A FavoriteInfo parameter wins; otherwise the cached CurrentFavorite is used, which
            // may be null if nothing was hovered or executed.
            var data = param as FavoriteInfo;
            if (data == null)
                data = CurrentFavorite;

            FavoritDeleting?.Invoke(this, new DeleteFavoriteEventArgs(FavoriteCollection, data));
        }

        /// <summary>
        /// Works on a copy of the favorite's settings and writes each item into MainModel's ELPInfo
        /// only when that item is visible in the current mode. Hidden items keep their current
        /// value. For example, in a mode whose duplex visibility is Collapsed, SelectedDuplex is
        /// left unchanged. A null visibility object changes nothing.
        /// </summary>
        private void UpdateELPSettingInfoToFavariteInfo(ELPSettingInfo favoriteELPSettingInfo, IContentsVisibility currentModeType)
        {
            ELPSettingInfo copyInfo = new ELPSettingInfo(favoriteELPSettingInfo);
            ELPSettingInfo info = MainModel.PrintSettingInfo.ELPInfo;

            if (currentModeType != null)
            {
                info.SelectedFrameBorder =
                    ReturnValueToIsVisible<FrameBorder>(
                        copyInfo.SelectedFrameBorder,
                        info.SelectedFrameBorder,
                        currentModeType.GetFrameBorderVisibility());
                // Row and column counts both follow the poster split count visibility, and gap
                // quantity below follows the glue width visibility.
                info.PosterSplitRowCount =
                    ReturnValueToIsVisible<int>(
                        copyInfo.PosterSplitRowCount,
                        info.PosterSplitRowCount,
                        currentModeType.GetPosterSplitCountVisibility());
                info.PosterSplitColumnCount =
                    ReturnValueToIsVisible<int>(
                        copyInfo.PosterSplitColumnCount,
                        info.PosterSplitColumnCount,
                        currentModeType.GetPosterSplitCountVisibility());
                info.PixelGlueWidth =
                    ReturnValueToIsVisible<double>(
                        copyInfo.PixelGlueWidth,
                        info.PixelGlueWidth,
                        currentModeType.GetGlueWidthVisibility());
                info.PixelGapQuantity =
                    ReturnValueToIsVisible<double>(
                        copyInfo.PixelGapQuantity,
                        info.PixelGapQuantity,
                        currentModeType.GetGlueWidthVisibility());
                info.SelectedDuplex =
                    ReturnValueToIsVisible<Duplex>(
                        copyInfo.SelectedDuplex,
                        info.SelectedDuplex,
                        currentModeType.GetDuplexVisibility());
                info.SelectedGutterEdge =
                    ReturnValueToIsVisible<GutterEdge>(
                        copyInfo.SelectedGutterEdge,
                        info.SelectedGutterEdge,
                        currentModeType.GetGutterEdgeVisibility());
                info.PixelGutter =
                    ReturnValueToIsVisible<double>(
                        copyInfo.PixelGutter,
                        info.PixelGutter,
                        currentModeType.GetGutterVisibility());
                info.SelectedFrameBorder =
                    ReturnValueToIsVisible<FrameBorder>(
                        copyInfo.SelectedFrameBorder,
                        info.SelectedFrameBorder,
                        currentModeType.GetFrameBorderVisibility());
                info.SelectedNin1Mode =
                    ReturnValueToIsVisible<Nin1Mode>(
                        copyInfo.SelectedNin1Mode,
                        info.SelectedNin1Mode,
                        currentModeType.GetNin1ModeVisibility());
                info.SelectedNin1PageOrder =
                    ReturnValueToIsVisible<Nin1PageOrder>(
                        copyInfo.SelectedNin1PageOrder,
                        info.SelectedNin1PageOrder,
                        currentModeType.GetNin1PageOrderVisibility());
                info.SelectedNin1FrameBorder =
                    ReturnValueToIsVisible<Nin1FrameBorder>(
                        copyInfo.SelectedNin1FrameBorder,
                        info.SelectedNin1FrameBorder,
                        currentModeType.GetNin1FrameBorderVisibility());
                info.SelectedPrintGuide =
                    ReturnValueToIsVisible<PrintGuide>(
                        copyInfo.SelectedPrintGuide,
                        info.SelectedPrintGuide,
                        currentModeType.GetGuidePrintVisibility());
            }

        }
        #endregion

        private bool DeleteCommandCanExecute(object param)
        {
            // Enabled only when at least one favorite exists and no file drop is pending.
            return FavoriteCollection.Any() && !IsDropFileWaiting;
        }

        private T ReturnValueToIsVisible<T>(T visibleValue, T invisibleValue, Visibility currentVisibility)
        {
            // Both Hidden and Collapsed count as not visible and select invisibleValue.
            return  currentVisibility == Visibility.Visible ? visibleValue : invisibleValue;
        }


    }
}
