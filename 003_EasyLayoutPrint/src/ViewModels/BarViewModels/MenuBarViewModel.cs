/*
 * Backs the main menu bar. Each menu item binds to a DelegateCommand that is created on first
 * read. Most commands only raise a public event for the owning window to handle. The rest act
 * directly on the shared MainModel: they toggle toolbar, status bar and ruler visibility in its
 * OptionInfo, select all objects, close the main window or open help. Enabled states depend on the
 * edit mode passed to UpdateEnabled and on MainModel flags, and are refreshed by handlers on
 * OptionInfo, the favorites, the print history and, once CollectionPropertyChanged has run, the
 * mode model and its first logical page. RemoveCollectionPropertyChanged detaches those mode-model
 * handlers, so the two calls pair up around each mode model.
 */
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.Interfaces.PageType;
using EasyLayoutPrint.ViewModels.Interfaces;
using EasyLayoutPrint.ViewModels.ModeType;
using EasyLayoutPrint.ViewModels.ModeType.Interfaces;
using EasyLayoutPrint.ViewModels.PageType;
using EasyLayoutPrint.Views.Controls;
using Elp;
using Elp.ALM;
using Elp.Common;
using Elp.Config;
using Elp.Defines;
using Elp.OperationModels.CutSheet;
using Elp.Pages;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace EasyLayoutPrint.ViewModels.BarViewModels
{
    /// <summary>
    /// MenuBarのViewModel
    /// </summary>
    public class MenuBarViewModel : ViewModelBase
    {
        /// <summary>
        /// メインモデル
        /// </summary>
        private MainModel mainModel;

        /// <summary>
        /// 現在の編集モードの種類
        /// </summary>
        private IEditModeType currentModeType;

        /// <summary>
        /// 開く
        /// </summary>
        private DelegateCommand openCommand;

        /// <summary>
        /// プロジェクトファイルを開く
        /// </summary>
        private DelegateCommand openProjectCommand;

        /// <summary>
        /// プロジェクトファイルを保存する
        /// </summary>
        private DelegateCommand saveProjectCommand;

        /// <summary>
        /// 印刷履歴から復元
        /// </summary>
        private DelegateCommand restorePrintHistoryCommand;

        /// <summary>
        /// お気に入り
        /// </summary>
        private DelegateCommand favoriteManagementCommand;

        /// <summary>
        /// オプション
        /// </summary>
        private DelegateCommand optionCommand;

        /// <summary>
        /// 終了
        /// </summary>
        private DelegateCommand endCommand;

        /// <summary>
        /// すべて選択
        /// </summary>
        private DelegateCommand selectedAllCommand;

        /// <summary>
        /// ツールバー
        /// </summary>
        private DelegateCommand toolBarItemCommand;

        /// <summary>
        /// ステータスバー
        /// </summary>
        private DelegateCommand statusBarItemCommand;

        /// <summary>
        /// 定規
        /// </summary>
        private DelegateCommand rulerItemCommand;

        /// <summary>
        /// ヘルプ
        /// </summary>
        private DelegateCommand helpCommand;

        /// <summary>
        /// バージョン情報
        /// </summary>
        private DelegateCommand versionInfoCommand;

        /// <summary>
        /// クリックされたWebマニュアルへのリンク
        /// </summary>
        private DelegateCommand clickedWebManualLinkCommand;

        /// <summary>
        /// Backs DataImportGuideCommand and stays null until the view first reads that property.
        /// </summary>
        private DelegateCommand clickedDataImportGuideCommand;

        /// <summary>
        /// Backs UsageSurveyCommand and stays null until the view first reads that property.
        /// </summary>
        private DelegateCommand clickedUsageSurveyCommand;

        /// <summary>
        /// 印刷履歴のアイテムリスト
        /// </summary>
        public ObservableCollection<PrintHistoryMenuItemData> PrintHistoryItemList { get; } =
            new ObservableCollection<PrintHistoryMenuItemData>();

        /// <summary>
        /// 各メニュー項目クリック時のイベント
        /// </summary>
        public event EventHandler OnFileOpen;
        /// <summary>
        /// Every event here is raised with the command parameter as sender and null EventArgs, so
        /// handlers must take what they need from sender or from the shared model.
        /// </summary>
        public event EventHandler OnProjectFileOpen;
        public event EventHandler OnProjectFileSave;
        public event EventHandler OnRestorePrintHistory;
        public event EventHandler OnFavoriteManagementMenuItem;
        public event EventHandler OnOptionMenuItem;
        public event EventHandler OnVersionInfoMenuItem;
        public event EventHandler OnClickedWebManualLink;
        public event EventHandler OnClickedDataImportGuide;
        public event EventHandler OnClickedUsageSurvey;

        /// <summary>
        /// View上でプロパティにバインドするコマンド
        /// </summary>
        public ICommand OpenCommand
        {
            // Each command getter builds its command on first read, so a command the view never
            // bound is still null; UpdateEnabled and the handlers below use null-conditional calls
            // for that reason.
            get
            {
                if (this.openCommand == null)
                {
                    this.openCommand = new DelegateCommand(this.Open, this.OpenCommandCanExecute);
                }

                return this.openCommand;
            }
        }

        public ICommand OpenProjectCommand
        {
            get
            {
                if (this.openProjectCommand == null)
                {
                    this.openProjectCommand = new DelegateCommand(
                        this.OpenProject,
                        null);
                }

                return this.openProjectCommand;
            }
        }

        public ICommand SaveProjectCommand
        {
            get
            {
                if (this.saveProjectCommand == null)
                {
                    this.saveProjectCommand = new DelegateCommand(
                        this.SaveProject,
                        this.SaveProjectCommandCanExecute);
                }

                return this.saveProjectCommand;
            }
        }
        public ICommand RestorePrintHistoryCommand
        {
            get
            {
                if (this.restorePrintHistoryCommand == null)
                {
                    this.restorePrintHistoryCommand = new DelegateCommand(
                        this.RestorePrintHistory,
                        this.RestorePrintHistoryCommandCanExecute);
                }

                return this.restorePrintHistoryCommand;
            }
        }

        public ICommand FavoriteManagementCommand
        {
            get
            {
                if (this.favoriteManagementCommand == null)
                {
                    this.favoriteManagementCommand = new DelegateCommand(
                        this.ClickedFavoriteManagementMenuItem,
                        this.FavoriteManagementCommandCanExecute);
                }

                return this.favoriteManagementCommand;
            }
        }
        public ICommand OptionCommand
        {
            get
            {
                if (this.optionCommand == null)
                {
                    this.optionCommand = new DelegateCommand(
                        this.ClickedOptionMenuItem,
                        this.OptionCommandCanExecute);
                }

                return this.optionCommand;
            }
        }
        public ICommand EndCommand
        {
            get
            {
                if (this.endCommand == null)
                {
                    this.endCommand = new DelegateCommand(
                        this.ClickedEndMenuItem,
                        null);
                }

                return this.endCommand;
            }
        }

        public ICommand SelectedAllCommand
        {
            get
            {
                if (this.selectedAllCommand == null)
                {
                    this.selectedAllCommand = new DelegateCommand(
                        this.ClickedSelectedAllMenuItem,
                        this.SelectedAllCommandCanExecute);
                }

                return this.selectedAllCommand;
            }
        }

        public ICommand ToolBarItemCommand
        {
            get
            {
                if (this.toolBarItemCommand == null)
                {
                    this.toolBarItemCommand = new DelegateCommand(
                        this.ClickedToolBarMenuItem,
                        this.ToolBarItemCommandCanExecute);
                }

                return this.toolBarItemCommand;
            }
        }
        public ICommand StatusBarItemCommand
        {
            get
            {
                if (this.statusBarItemCommand == null)
                {
                    this.statusBarItemCommand = new DelegateCommand(
                        this.ClickedStatusBarMenuItem,
                        this.StatusBarItemCommandCanExecute);
                }

                return this.statusBarItemCommand;
            }
        }
        public ICommand RulerItemCommand
        {
            get
            {
                if (this.rulerItemCommand == null)
                {
                    this.rulerItemCommand = new DelegateCommand(
                        this.ClickedRulerMenuItem,
                        this.RulerItemCommandCanExecute);
                }

                return this.rulerItemCommand;
            }
        }
        public ICommand HelpCommand
        {
            get
            {
                if (this.helpCommand == null)
                {
                    this.helpCommand = new DelegateCommand(
                        this.ClickedHelpMenuItem,
                        null);
                }

                return this.helpCommand;
            }
        }

        public ICommand VersionInfoCommand
        {
            get
            {
                if (this.versionInfoCommand == null)
                {
                    this.versionInfoCommand = new DelegateCommand(
                        this.ClickedVersionInfoItem,
                        this.VersionInfoCommandCanExecute);
                }

                return this.versionInfoCommand;
            }
        }

        public ICommand WebManualLinkCommand
        {
            get
            {
                if (this.clickedWebManualLinkCommand == null)
                {
                    this.clickedWebManualLinkCommand = new DelegateCommand(
                        this.ClickedWebManualLink,
                        this.ClickedWebManualLinkCommandCanExecute);
                }

                return this.clickedWebManualLinkCommand;
            }
        }

        public ICommand DataImportGuideCommand
        {
            get
            {
                if (this.clickedDataImportGuideCommand == null)
                {
                    this.clickedDataImportGuideCommand = new DelegateCommand(
                        this.ClickedDataImportGuide,
                        this.ClickedDataImportGuideCommandCanExecute);
                }

                return this.clickedDataImportGuideCommand;
            }
        }

        public ICommand UsageSurveyCommand
        {
            get
            {
                if (this.clickedUsageSurveyCommand == null)
                {
                    this.clickedUsageSurveyCommand = new DelegateCommand(
                        this.ClickedUsageSurvey,
                        this.ClickedUsageSurveyCommandCanExecute);
                }

                return this.clickedUsageSurveyCommand;
            }
        }

        /// <summary>
        /// ツールバーの表示チェックの状態
        /// </summary>
        public bool IsVisibleToolBar
        {
            get
            {
                // Any value other than Visible, including Hidden, reads as unchecked.
                return this.mainModel.ConfigManagement.OptionInfo.ToolBarVisibility == Visibility.Visible;
            }

            set
            {
                // Unchecking always writes Collapsed, never Hidden, so the hidden bar gives up its
                // layout space; the grid, status bar and ruler setters below follow the same rule.
                if (value)
                {
                    this.mainModel.ConfigManagement.OptionInfo.ToolBarVisibility = Visibility.Visible;
                }
                else
                {
                    this.mainModel.ConfigManagement.OptionInfo.ToolBarVisibility = Visibility.Collapsed;
                }

                this.NotifyPropertyChanged(nameof(this.IsVisibleToolBar));
            }
        }

        /// <summary>
        /// ステータスバーの表示チェックの状態
        /// </summary>
        public bool IsVisibleStatusBar
        {
            get
            {
                return this.mainModel.ConfigManagement.OptionInfo.StatusBarVisibility == Visibility.Visible;
            }

            set
            {
                if (value)
                {
                    this.mainModel.ConfigManagement.OptionInfo.StatusBarVisibility = Visibility.Visible;
                }
                else
                {
                    this.mainModel.ConfigManagement.OptionInfo.StatusBarVisibility = Visibility.Collapsed;
                }

                this.NotifyPropertyChanged(nameof(this.IsVisibleStatusBar));
            }
        }

        /// <summary>
        /// 定規の表示チェックの状態
        /// </summary>
        public bool IsVisibleRuler
        {
            get
            {
                return this.mainModel.ConfigManagement.OptionInfo.RulerVisibility == Visibility.Visible;
            }

            set
            {
                if (value)
                {
                    this.mainModel.ConfigManagement.OptionInfo.RulerVisibility = Visibility.Visible;
                }
                else
                {
                    this.mainModel.ConfigManagement.OptionInfo.RulerVisibility = Visibility.Collapsed;
                }

                this.NotifyPropertyChanged(nameof(this.IsVisibleRuler));
            }
        }

        /// <summary>
        /// グリッドの表示チェックの状態
        /// </summary>
        public bool IsVisibleGrid
        {
            get
            {
                return this.mainModel.ConfigManagement.OptionInfo.GridVisibility == Visibility.Visible;
            }

            set
            {
                if (value)
                {
                    this.mainModel.ConfigManagement.OptionInfo.GridVisibility = Visibility.Visible;
                }
                else
                {
                    this.mainModel.ConfigManagement.OptionInfo.GridVisibility = Visibility.Collapsed;
                }

                this.NotifyPropertyChanged(nameof(this.IsVisibleGrid));
            }
        }

        /// <summary>
        /// 印刷履歴から復元ボタンの有効・無効状態<br/>
        /// </summary>
        public bool IsEnableRestoreHistory
        {
            get
            {
                // The lifted comparison yields false when the history info or its collection is
                // null, so a missing history and an empty history both disable restore; one entry
                // or more enables it.
                return this.mainModel.PrintHistoryModel.PrintHistoryInfo?.PrintHistoryCollection?.Count > 0;
            }
        }

        /// <summary>
        /// ツールバーのViewModel
        /// </summary>
        public ToolBarViewModel ToolBarVM { get; private set; }

        public Visibility PrivacySettingsMenuVisibility
        {
            get
            {
                // No change notification is raised for this property anywhere in this class, so
                // the binding only sees the value it reads.
                if (mainModel.IsHidePrivacySettings)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// MenuBarViewModelのインスタンスを初期化する
        /// </summary>
        public MenuBarViewModel(MainModel mainModel, ToolBarViewModel toolBarVM)
        {
            // With either argument null the constructor returns before storing anything or
            // subscribing to any model event.
            if (mainModel == null || toolBarVM == null)
            {
                return;
            }

            this.mainModel = mainModel;
            ToolBarVM = toolBarVM;

            // 印刷履歴のリストを作成
            this.UpdatePrintHistoryList();

            // コレクション内のいずれかのプロパティ値が変更された時のイベントハンドラ
            if (this.mainModel.ConfigManagement?.OptionInfo != null)
            {
                // OptionInfo changes reach the OnPropertyChanged override below, which forwards
                // only GridVisibility and IsSavePrintHistory to the view.
                this.mainModel.ConfigManagement.OptionInfo.PropertyChanged += this.OnPropertyChanged;
            }

            // お気に入りの数の変更時のイベントハンドラ
            if (this.mainModel.ConfigManagement.FavoriteCollection != null)
            {
                // Adding or removing a favorite re-queries the favorites command, whose enable
                // state needs at least one favorite.
                this.mainModel.ConfigManagement.FavoriteCollection.CollectionChanged +=
                    this.OnSelectedFavoriteCollectionChanged;
            }

            // 印刷履歴リストの変更時
            if (this.mainModel.PrintHistoryModel != null)
            {
                // Any add, remove or reset in the stored history rebuilds the whole printer/entry
                // menu list rather than patching it.
                this.mainModel.PrintHistoryModel.PrintHistoryInfo.PrintHistoryCollection.CollectionChanged +=
                    this.OnPrintHistoryCollectionChanged;
            }
        }

        /// <summary>
        /// メニューの有効、無効状態を更新する
        /// </summary>
        /// <param name="currentModeType">現在の編集モードタイプ</param>
        public void UpdateEnabled(IEditModeType currentModeType)
        {
            // The mode is stored before any re-query because every CanExecute check that gates on
            // the edit page reads currentModeType.
            this.currentModeType = currentModeType;

            selectedAllCommand?.OnCanExecuteChanged();

            // 各コマンドのイベントを発火
            this.toolBarItemCommand?.OnCanExecuteChanged();
            this.statusBarItemCommand?.OnCanExecuteChanged();
            this.rulerItemCommand?.OnCanExecuteChanged();

            // The toolbar receives the same mode so its buttons switch in step with the menu
            // items.
            this.ToolBarVM.UpdateEnabled(currentModeType);

            this.favoriteManagementCommand?.OnCanExecuteChanged();
            this.optionCommand?.OnCanExecuteChanged();
            this.versionInfoCommand?.OnCanExecuteChanged();
            this.openCommand?.OnCanExecuteChanged();
            this.openProjectCommand?.OnCanExecuteChanged();
            this.saveProjectCommand?.OnCanExecuteChanged();
            this.clickedWebManualLinkCommand?.OnCanExecuteChanged();
            this.clickedDataImportGuideCommand?.OnCanExecuteChanged();
            this.clickedUsageSurveyCommand?.OnCanExecuteChanged();

            // Restore availability is exposed as a property rather than through a command
            // re-query, so it is refreshed by a property notification.
            this.NotifyPropertyChanged(nameof(this.IsEnableRestoreHistory));
        }

        /// <summary>
        /// 編集ページ切り替え時
        /// </summary>
        public void UpdateEnabledOnPagesChanged()
        {
            // Re-queries save, whose CanExecute depends on whether the current page is an edit
            // page or a print-setting page.
            saveProjectCommand?.OnCanExecuteChanged();
        }

        /// <summary>
        /// コレクション内のデータ変更時のイベントハンドラ設定
        /// </summary>
        public void CollectionPropertyChanged()
        {
            // Mode-model property changes share the OnPropertyChanged override; there,
            // IsTrimmingMode re-queries select all.
            this.mainModel.ModeModel.PropertyChanged += this.OnPropertyChanged;

            if (mainModel.EnumModeType == EnumModeType.FreeLayout)
            {
                // Walks first print page, then first physical page, then first page element; any
                // missing level or a non-LogicalPage element yields null.
                LogicalPage logicalPage = this.mainModel.ModeModel.PrintPageCollection
                    .FirstOrDefault()?.PhysicalPageCollection?.FirstOrDefault()?.PageElementCollection?.FirstOrDefault() as LogicalPage;

                if (logicalPage != null)
                {
                    // Objects added to or removed from this page re-query select all, which needs
                    // at least one image.
                    logicalPage.ObjectCollection.CollectionChanged += this.OnImageInfoCollectionChanged;
                }
                else if (this.mainModel.ModeModel.PrintPageCollection != null)
                {
                    // With no logical page yet, the handler waits for the print page list to
                    // change; OnPrintPageCollectionChanged attaches to the page on the first Add
                    // and then detaches itself.
                    this.mainModel.ModeModel.PrintPageCollection.CollectionChanged += this.OnPrintPageCollectionChanged;
                }
            }
        }

        public void RemoveCollectionPropertyChanged()
        {
            // Without a mode model there is nothing attached to remove.
            if (mainModel.ModeModel == null)
            {
                return;
            }

            this.mainModel.ModeModel.PropertyChanged -= this.OnPropertyChanged;

            LogicalPage logicalPage = this.mainModel.ModeModel.PrintPageCollection
                .FirstOrDefault()?.PhysicalPageCollection?.FirstOrDefault()?.PageElementCollection?.FirstOrDefault() as LogicalPage;

            if (logicalPage != null)
            {
                // Removing a delegate that was never added to an event has no effect, so these
                // removals can run whichever branch CollectionPropertyChanged took.
                logicalPage.ObjectCollection.CollectionChanged -= this.OnImageInfoCollectionChanged;
            }
            this.mainModel.ModeModel.PrintPageCollection.CollectionChanged -= this.OnPrintPageCollectionChanged;
        }

        /// <summary>
        /// プロパティを変更されたときのイベント<br/>
        /// Visible=true,false
        /// </summary>
        /// <param name="sender">OptionInfo</param>
        /// <param name="e">PropertyName</param>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            // One handler serves OptionInfo and the mode model, so cases match on property name
            // alone: a same-named property from either source takes the same branch.
            switch (e.PropertyName)
            {
                case nameof(Elp.OperationModels.ModeModelBase.IsTrimmingMode):
                    this.selectedAllCommand?.OnCanExecuteChanged();
                    break;

                // Of the four visibility options only GridVisibility is relayed here; the other
                // three are notified by this class's own setters and click handlers.
                case nameof(OptionInfo.GridVisibility):
                    this.NotifyPropertyChanged(nameof(this.IsVisibleGrid));
                    break;
                case nameof(OptionInfo.IsSavePrintHistory):
                    // Turning history saving on or off changes whether restore is offered, so the
                    // restore property is re-notified.
                    this.NotifyPropertyChanged(nameof(this.IsEnableRestoreHistory));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 切り抜きページの印刷物が変更されたときのイベント
        /// </summary>
        private void OnImageInfoCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.selectedAllCommand?.OnCanExecuteChanged();
        }

        /// <summary>
        /// お気に入りの数の変更時のイベントハンドラ
        /// </summary>
        private void OnSelectedFavoriteCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.favoriteManagementCommand?.OnCanExecuteChanged();
        }

        /// <summary>
        /// 印刷履歴リストの変更時イベント
        /// </summary>
        private void OnPrintHistoryCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The list is rebuilt before the notification so the menu content and the restore
            // enable state agree when the view reacts.
            this.UpdatePrintHistoryList();
            NotifyPropertyChanged(nameof(IsEnableRestoreHistory));
            Application.Current?.Dispatcher?.Invoke(() => this.restorePrintHistoryCommand?.OnCanExecuteChanged());
        }

        /// <summary>
        /// 開くが実行できるか確認する
        /// </summary>
        /// <param name="param"></param>
        private bool OpenCommandCanExecute(object param)
        {
            // A null mode means UpdateEnabled has not run yet, and Open is then enabled. Otherwise
            // the mode must be FreeLayoutModeType or PicDocModeType and the page an edit page; for
            // example, PicDoc on its print-setting page gives false.
            return this.currentModeType == null ||
                   ((this.currentModeType is FreeLayoutModeType || this.currentModeType is PicDocModeType) && this.CheckCurrentTypeIsEditPage());
        }

        /// <summary>
        /// プロジェクトファイルを保存が実行できるか確認する
        /// </summary>
        /// <param name="param"></param>
        private bool SaveProjectCommandCanExecute(object param)
        {
            if (this.currentModeType != null)
            {
                // Save needs an edit or print-setting page and at least one image; a null model
                // chain makes the lifted comparison false.
                IPageType pageType = this.currentModeType.GetCurrentPageType();
                if (pageType is EditPageType || pageType is PrintSettingPageType)
                {
                    return mainModel?.ModeModel?.ImageInfoCollection?.Count > 0;
                }
            }

            return false;
        }

        /// <summary>
        /// 印刷履歴から復元できるか確認する
        /// </summary>
        /// <param name="param"></param>
        private bool RestorePrintHistoryCommandCanExecute(object param)
        {
            return this.IsEnableRestoreHistory;
        }

        /// <summary>
        /// お気に入りが実行できるか確認する
        /// </summary>
        /// <param name="param"></param>
        private bool FavoriteManagementCommandCanExecute(object param)
        {
            // At least one favorite must exist, and the command is off while IsDropFileWaiting is
            // set; a null favorite list counts as none.
            return this.mainModel.ConfigManagement?.FavoriteCollection?.Count > 0 && !mainModel.IsDropFileWaiting;
        }

        private bool OptionCommandCanExecute(object param)
        {
            // The option, version, manual, import guide and usage survey commands share this
            // single condition on IsDropFileWaiting.
            return !mainModel.IsDropFileWaiting;
        }

        /// <summary>
        /// バージョン情報が実行できるか確認する
        /// </summary>
        /// <param name="param"></param>
        private bool VersionInfoCommandCanExecute(object param)
        {
            return !mainModel.IsDropFileWaiting;
        }

        /// <summary>
        /// Webマニュアルへのリンクが実行できるか
        /// </summary>
        /// <param name="param"></param>
        private bool ClickedWebManualLinkCommandCanExecute(object param)
        {
            return !mainModel.IsDropFileWaiting;
        }

        private bool ClickedDataImportGuideCommandCanExecute(object param)
        {
            return !mainModel.IsDropFileWaiting;
        }

        private bool ClickedUsageSurveyCommandCanExecute(object param)
        {
            return !mainModel.IsDropFileWaiting;
        }

        /// <summary>
        /// ツールバーが実行できるか確認する
        /// </summary>
        /// <param name="param"></param>
        private bool ToolBarItemCommandCanExecute(object param)
        {
            return this.CheckCurrentTypeIsEditPage();
        }

        /// <summary>
        /// ステータスバーが実行できるか確認する
        /// </summary>
        /// <param name="param"></param>
        private bool StatusBarItemCommandCanExecute(object param)
        {
            // The status bar can be toggled on any page, unlike the toolbar and ruler, which need
            // an edit page.
            return true;
        }

        /// <summary>
        /// 定規が実行できるか確認する
        /// </summary>
        /// <param name="param"></param>
        private bool RulerItemCommandCanExecute(object param)
        {
            return this.CheckCurrentTypeIsEditPage();
        }

        /// <summary>
        /// ページ内の要素を全選択が実行できるか確認する
        /// </summary>
        /// <param name="param"></param>
        private bool SelectedAllCommandCanExecute(object param)
        {
            // 切り抜きページのみ
            return mainModel?.ModeModel != null && mainModel.EnumModeType == EnumModeType.FreeLayout
                && this.CheckCurrentTypeIsEditPage()
                && !mainModel.ModeModel.IsTrimmingMode
                && mainModel.ModeModel.ImageInfoCollection.Any();
        }

        /// <summary>
        /// 開く
        /// </summary>
        /// <param name="param"></param>
        private void Open(object param)
        {
            // The command parameter is passed as sender so the handler can see which control fired
            // it.
            this.OnFileOpen?.Invoke(param, null);
        }

        private void OpenProject(object param)
        {
            this.OnProjectFileOpen?.Invoke(param, null);
        }

        private void SaveProject(object param)
        {
            this.OnProjectFileSave?.Invoke(param, null);
        }

        private void RestorePrintHistory(object param)
        {
            this.OnRestorePrintHistory?.Invoke(param, null);
        }

        /// <summary>
        /// お気に入りサブメニュークリック時
        /// </summary>
        /// <param name="param"></param>
        private void ClickedFavoriteManagementMenuItem(object param)
        {
            this.OnFavoriteManagementMenuItem?.Invoke(param, null);
        }

        /// <summary>
        /// オプションサブメニュークリック時
        /// </summary>
        /// <param name="param"></param>
        private void ClickedOptionMenuItem(object param)
        {
            this.OnOptionMenuItem?.Invoke(param, null);
        }

        /// <summary>
        /// 終了サブメニュークリック時
        /// </summary>
        /// <param name="param"></param>
        private void ClickedEndMenuItem(object param)
        {
            // Closing the main window goes through WPF's normal close path, so the window's
            // Closing handlers still run and may cancel it.
            Application.Current.MainWindow.Close();
        }

        /// <summary>
        /// すべて選択サブメニュークリック時
        /// </summary>
        /// <param name="param"></param>
        private void ClickedSelectedAllMenuItem(object param)
        {
            // 切り抜きページかつプリントページ
            if (this.mainModel.ModeModel != null && this.mainModel.ModeModel is FreeLayoutCutSheetModel)
            {
                // 要素を全選択
                ((FreeLayoutCutSheetModel)this.mainModel.ModeModel).SelectAllObject();
            }
        }

        /// <summary>
        /// ツールバーサブメニュークリック時
        /// </summary>
        /// <param name="param"></param>
        private void ClickedToolBarMenuItem(object param)
        {
            // When OptionInfo is missing, the click changes nothing and raises no notification.
            if (this.mainModel.ConfigManagement?.OptionInfo != null)
            {
                if (this.mainModel.ConfigManagement.OptionInfo.ToolBarVisibility == Visibility.Visible)
                {
                    this.mainModel.ConfigManagement.OptionInfo.ToolBarVisibility = Visibility.Collapsed;
                }
                else
                {
                    this.mainModel.ConfigManagement.OptionInfo.ToolBarVisibility = Visibility.Visible;
                }

                // The visibility is written straight to OptionInfo, bypassing the IsVisibleToolBar
                // setter, so the notification has to be raised here to keep the menu check mark in
                // sync.
                this.NotifyPropertyChanged(nameof(IsVisibleToolBar));
            }
        }

        /// <summary>
        /// ステータスバーサブメニュークリック時
        /// </summary>
        /// <param name="param"></param>
        private void ClickedStatusBarMenuItem(object param)
        {
            // Same flip as the toolbar item: Visible becomes Collapsed, and anything else becomes
            // Visible.
            if (this.mainModel.ConfigManagement?.OptionInfo != null)
            {
                if (this.mainModel.ConfigManagement.OptionInfo.StatusBarVisibility == Visibility.Visible)
                {
                    this.mainModel.ConfigManagement.OptionInfo.StatusBarVisibility = Visibility.Collapsed;
                }
                else
                {
                    this.mainModel.ConfigManagement.OptionInfo.StatusBarVisibility = Visibility.Visible;
                }

                this.NotifyPropertyChanged(nameof(IsVisibleStatusBar));
            }
        }

        /// <summary>
        /// 定規サブメニュークリック時
        /// </summary>
        /// <param name="param"></param>
        private void ClickedRulerMenuItem(object param)
        {
            // Same flip as the toolbar item, applied to the ruler.
            if (this.mainModel.ConfigManagement?.OptionInfo != null)
            {
                if (this.mainModel.ConfigManagement.OptionInfo.RulerVisibility == Visibility.Visible)
                {
                    this.mainModel.ConfigManagement.OptionInfo.RulerVisibility = Visibility.Collapsed;
                }
                else
                {
                    this.mainModel.ConfigManagement.OptionInfo.RulerVisibility = Visibility.Visible;
                }

                this.NotifyPropertyChanged(nameof(this.IsVisibleRuler));
            }
        }

        /// <summary>
        /// ヘルプサブメニュークリック時
        /// </summary>
        /// <param name="param"></param>
        private void ClickedHelpMenuItem(object param)
        {
            //ヘルプのURLを取得する
            string filePath = HtmlUtil.GetHtmlHelpUrl();

            // Process.Start hands the path or URL to the shell's default handler. If it throws,
            // the ALM call below is skipped.
            Process.Start(filePath);

            //ALMターゲット実行処理
            mainModel.OnAlmTargetExecuted(ALMManager.ALMTag.PUSH_HELP, null);
        }

        /// <summary>
        /// バージョン情報サブメニュークリック時
        /// </summary>
        /// <param name="param"></param>
        private void ClickedVersionInfoItem(object param)
        {
            this.OnVersionInfoMenuItem?.Invoke(param, null);
        }

        /// <summary>
        /// Webマニュアルのリンククリック
        /// </summary>
        private void ClickedWebManualLink(object param)
        {
            this.OnClickedWebManualLink?.Invoke(param, null);
        }

        private void ClickedDataImportGuide(object param)
        {
            this.OnClickedDataImportGuide?.Invoke(param, null);
        }

        private void ClickedUsageSurvey(object param)
        {
            this.OnClickedUsageSurvey?.Invoke(param, null);
        }

        /// <summary>
        /// 印刷履歴のリストを作成する
        /// </summary>
        private void UpdatePrintHistoryList()
        {
            // List changes are marshalled to the UI dispatcher because the collection is bound to
            // the menu. With no Application, the history is still walked but no change reaches the
            // list.
            var dispatcher = Application.Current?.Dispatcher;
            // Display names use the application's system culture, while folder names below use the
            // invariant culture so they do not vary with user settings.
            DateTimeFormatInfo dtFormat = App.SystemCultureInfo.DateTimeFormat;

            // クリア
            dispatcher?.Invoke(() => { this.PrintHistoryItemList.Clear(); });

            // 印刷履歴リスト取得
            foreach (var itemPrinterHistory in mainModel.PrintHistoryModel.PrintHistoryInfo.PrintHistoryCollection
                .GroupBy(u => u.PrinterName).Select(grp => grp.ToList()).ToList())
            {
                // プリンターごとの履歴リスト作成
                if (itemPrinterHistory.Count == 0)
                {
                    continue;
                }

                // One parent item per printer; it carries no thumbnail and takes its date from its
                // newest child further down.
                var itemPrinter = new PrintHistoryMenuItemData
                {
                    Name = itemPrinterHistory[0].PrinterName,
                    IsPrinter = true,
                    IsHistoryName = false,
                };

                // 子要素を履歴リストで作成する
                foreach (var history in itemPrinterHistory)
                {
                    // The thumbnail is looked up under the history folder in a subfolder named
                    // from the print time in yyyyMMddHHmmss form; a print at 09:05:30 gives a
                    // folder name ending in 090530, followed by Thumbnail.png.
                    var thumbnailPath = Path.Combine(
                        Path.Combine(
                            ELEFileDefine.HISTORY_FOLDER_PATH,
                            Convert.ToDateTime(history.PrintDate).ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo)),
                        "Thumbnail.png");

                    DateTime printDate = history.PrintDate;
                    // The label is the culture's short date, then hours and minutes padded to two
                    // digits, then the file names. A print at 9:05:30 shows 09:05, and the seconds
                    // are dropped.
                    var itemName = printDate.ToString(dtFormat.ShortDatePattern) + " " + printDate.TimeOfDay.Hours.ToString("D2") + ":" + printDate.TimeOfDay.Minutes.ToString("D2") + " " + history.FileNames;

                    var item = new PrintHistoryMenuItemData()
                    {
                        Name = itemName,
                        Thumbnail = thumbnailPath,
                        PrinterName = history.PrinterName,
                        PrintDate = history.PrintDate,
                        IsPrinter = false,
                        IsHistoryName = true,
                    };

                    // Each entry keeps PrinterName and PrintDate so a restore request can be
                    // matched back to its stored history record.
                    itemPrinter.Children.Add(item);
                }

                // 降順にする
                itemPrinter.Children.SortDescending(x => x.PrintDate);
                // After the descending sort, Children[0] is the newest entry, so each printer
                // takes the date of its latest print; the group always has at least one entry
                // here.
                itemPrinter.PrintDate = itemPrinter.Children[0].PrintDate;

                // リストに追加
                dispatcher?.Invoke(() => { this.PrintHistoryItemList.Add(itemPrinter); });
            }

            // プリンターリスト降順ソート
            dispatcher?.Invoke(() => { this.PrintHistoryItemList.SortDescending(x => x.PrintDate); });
        }

        /// <summary>
        /// 現在編集ページなのか
        /// </summary>
        /// <returns></returns>
        private bool CheckCurrentTypeIsEditPage()
        {
            if (this.currentModeType == null)
            {
                // With no mode set yet, every command gated on the edit page stays disabled.
                return false;
            }

            return this.currentModeType.GetCurrentPageType() is EditPageType;
        }

        /// <summary>
        /// 切り抜きページの使用する印刷物が変更された時のイベントハンドラ
        /// </summary>
        private void OnPrintPageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only an Add can supply the first page, so other actions are ignored while waiting.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                LogicalPage logicalPage = this.mainModel.ModeModel.PrintPageCollection.First().PhysicalPageCollection.First().PageElementCollection.First() as LogicalPage;

                // This hooks the same object-collection handler that CollectionPropertyChanged
                // attaches when a logical page already exists.
                logicalPage.ObjectCollection.CollectionChanged += this.OnImageInfoCollectionChanged;
                // The handler removes itself after the first Add, so later page additions do not
                // subscribe the object collection a second time.
                this.mainModel.ModeModel.PrintPageCollection.CollectionChanged -= this.OnPrintPageCollectionChanged;
            }
        }
    }
}
