/*
 * Turns the previous, next and print buttons into an ordered series of events that the page host
 * handles. For navigation, a permission flag is reset to true, a validation event lets subscribers
 * veto by clearing it, and then the preparation and switch events fire in that order. Printing may
 * first show a confirmation dialog, which can cancel the print or turn off later confirmations.
 * The preparation and execute events follow. The button visibility bindings read straight from
 * MainModel.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Elp;
using Elp.Common;
using Elp.Log;

using EasyLayoutPrint.Properties;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.Utils.MessageDialog;
using EasyLayoutPrint.Utils.MessageDialog.ViewModel;
using System.Printing;

namespace EasyLayoutPrint.ViewModels.OperationAreaViewModels
{
    /// <summary>
    /// 「ページ遷移操作エリア」のViewModelクラス
    /// </summary>
    public class PageNavigateAreaViewModel : ViewModelBase
    {
        private MainModel mainModel = null;

        #region フィールド

        private DelegateCommand prevClicked; // 「PREV」ボタンが押下された時のコマンド
        private DelegateCommand nextClicked; // 「NEXT」ボタンが押下された時のコマンド
        private DelegateCommand printClicked; // 「PRINT」ボタンが押下された時のコマンド

        /// <summary>
        /// Carries the print confirmation dialog; its response callback fills the cancel and
        /// hide-confirmation choices.
        /// </summary>
        private Messenger dialogMessenger = new Messenger();
        #endregion

        #region コンストラクタ

        public PageNavigateAreaViewModel(MainModel model)
        {
            mainModel = model;

            // 「PREV」ボタンが押下された時のコマンド
            this.prevClicked = new DelegateCommand(PrevBtnClicked);
            // 「NEXT」ボタンが押下された時のコマンド
            this.nextClicked = new DelegateCommand(NextBtnClicked);
            // 「PRINT」ボタンが押下された時のコマンド
            this.printClicked = new DelegateCommand(PrintBtnClicked);
        }

        #endregion

        #region Event

        /// <summary>
        /// 次画面への遷移時のバリデーションを行うイベント
        /// </summary>
        public event EventHandler OnValidationSwitchNextPage;

        /// <summary>
        /// Handlers block a backward move by setting CanSwitchPrevPage to false while this event is
        /// raised.
        /// </summary>
        public event EventHandler OnValidationSwitchPrevPage;

        /// <summary>
        /// 次画面へのページ遷移前に、遷移に必要な情報を渡すためのイベント
        /// </summary>
        public event EventHandler OnPreparationSwitchNextPage;

        /// <summary>
        /// 次画面へのページ遷移を行うイベント
        /// </summary>
        public event EventHandler OnSwitchNextPage;

        public event EventHandler OnPreparationSwitchPrevPage;

        public event EventHandler OnSwitchPrevPage;

        public event EventHandler OnExecutePrinting;

        public event EventHandler OnPreparationPrinting;
        #endregion

        #region プロパティ

        /// <summary>
        /// ページ遷移ボタンの押下ができるかどうか
        /// </summary>
        public bool CanSwitchPage { get; set; }

        /// <summary>
        /// Reset to true at every PREV click before validation, so a veto from an earlier click
        /// never carries over.
        /// </summary>
        public bool CanSwitchPrevPage { get; set; }

        #region Command プロパティ

        /// <summary>
        /// 「PREV」ボタンがクリックされた時にコールされるコマンドを取得する
        /// </summary>
        public ICommand PrevClicked { get { return this.prevClicked; } }

        /// <summary>
        /// 「NEXT」ボタンがクリックされた時にコールされるコマンドを取得する
        /// </summary>
        public ICommand NextClicked { get { return this.nextClicked; } }

        /// <summary>
        /// 「PRINT」ボタンがクリックされた時にコールされるコマンドを取得する
        /// </summary>
        public ICommand PrintClicked { get { return this.printClicked; } }

        #endregion

        /// <summary>
        /// ＰＲＥＶボタンがクリックされた時の処理
        /// </summary>
        /// <param name="param"></param>
        private void PrevBtnClicked(object param)
        {
            CursorChangeUtil.ChangeCursor();

            //遷移可能か、現在の状態から確認する
            CanSwitchPrevPage = true;
            // Validation runs synchronously, so the flag is final when it is read on the next
            // line. If a handler clears it, neither preparation nor the page switch happens.
            OnValidationSwitchPrevPage?.Invoke(this, null);

            if (CanSwitchPrevPage)
            {
                //遷移前処理
                OnPreparationSwitchPrevPage?.Invoke(this, null);

                //画面遷移
                OnSwitchPrevPage?.Invoke(this, null);
            }
        }

        /// <summary>
        /// ＮＥＸＴボタンがクリックされた時の処理
        /// </summary>
        /// <param name="param"></param>
        private void NextBtnClicked(object param)
        {
            CursorChangeUtil.ChangeCursor();

            //遷移可能か、現在の状態から確認する
            CanSwitchPage = true;
            // Same veto pattern as PREV: a handler that sets CanSwitchPage to false stops
            // preparation and the page switch.
            OnValidationSwitchNextPage?.Invoke(this, null);

            if (CanSwitchPage)
            {
                //遷移前処理
                OnPreparationSwitchNextPage?.Invoke(this, null);

                //画面遷移
                OnSwitchNextPage?.Invoke(this, null);
            }
        }

        /// <summary>
        /// ＰＲＩＮＴボタンがクリックされた時の処理
        /// </summary>
        /// <param name="param"></param>
        private void PrintBtnClicked(object param)
        {
            CursorChangeUtil.ChangeCursor();

            // The dialog appears only while the option is on; otherwise printing goes straight to
            // the preparation and execute events.
            if (mainModel.ConfigManagement.OptionInfo.IsShowPrintDialog)
            {
                // 印刷確認ダイアログ表示
                bool isPrintCancel = false;
                bool isCheckedHidePrintDialog = false;

                // The callback writes locals that are read right after Raise, so the cancel and
                // hide choices are known only if the callback has run by the time Raise returns.
                DialogMessenger.Raise(
                    new DialogMessage(Resources.DLGPrintConfirmationTitle, DialogType.PrintConfirmation, "", IconType.None),
                    m => 
                    {
                        DialogViewModel dVM = m.Response as DialogViewModel;
                        isPrintCancel = dVM.IsCancelClicked;
                        isCheckedHidePrintDialog = dVM.IsCheckedHideConfirm;
                    });

                // Cancelling skips both printing events, so nothing is prepared or printed.
                if (isPrintCancel)
                {
                    // 処理を抜けて、再度印刷状態を設定できるように、再び「印刷」ボタンを押下可能状態にする
                    return;
                }
                CursorChangeUtil.ChangeCursor();
                // Turning the option off here means the next PRINT click skips the confirmation
                // dialog.
                if (isCheckedHidePrintDialog)
                {
                    mainModel.ConfigManagement.OptionInfo.IsShowPrintDialog = false;
                }
            }

            // 印刷開始前処理
            OnPreparationPrinting?.Invoke(this, null);


            // 印刷処理
            OnExecutePrinting?.Invoke(this, null);
        }

        #region バインド用プロパティ

        /// <summary>
        /// 「PREV」ボタンの表示可否状態
        /// </summary>
        public Visibility PrevBtnVisiblity
        {
            // Reads the model on each access; the PREV, NEXT and PRINT visibilities are all
            // decided by MainModel.
            get { return mainModel.PrevBtnVisiblity; }
        }

        /// <summary>
        /// 「NEXT」ボタンの押下可否状態
        /// </summary>
        public bool NextBtnEnable
        {get { return true; }}

        /// <summary>
        /// 「NEXT」ボタンの表示可否状態
        /// </summary>
        public Visibility NextBtnVisiblity
        { get { return mainModel.NextBtnVisiblity; } }

        /// <summary>
        /// 「PRINT」ボタンの押下可否状態
        /// </summary>
        public bool PrintBtnEnable
        { get { return true; } }

        /// <summary>
        /// 「PRINT」ボタンの表示可否状態
        /// </summary>
        public Visibility PrintBtnVisiblity
        { get { return mainModel.PrintBtnVisiblity; } }

        /// <summary>
        /// 確認ダイアログメッセンジャー取得
        /// </summary>
        public Messenger DialogMessenger { get { return dialogMessenger; } }

        #endregion


        #endregion
    }
}
