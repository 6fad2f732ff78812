/*
 * Starts a layout session for one of three fixed modes and exposes the printer queue picker. Each
 * mode button sets MainModel.EnumModeType and raises OnSelectLayoutMode so the view can move to
 * the layout editor. SelectedQueue and QueueList read and write the model's print settings
 * directly, so a queue chosen here and one chosen by favorite execution are the same value.
 */
using Elp;
using Elp.Common;
using Elp.Defines;
using EasyLayoutPrint.Utils;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Printing;
using System.Windows.Input;

namespace EasyLayoutPrint.ViewModels.OperationAreaViewModels
{
    /// <summary>
    /// 「選択エリア」のViewModelクラス
    /// </summary>
    public class LayoutSelectAreaViewModel : ViewModelBase
    {
        private MainModel mainModel = null;

        #region フィールド

        private DelegateCommand clickedPicDoc;
        private DelegateCommand clickedFL;
        private DelegateCommand clickedPoster;
        #endregion

        #region コンストラクタ

        public LayoutSelectAreaViewModel(MainModel model)
        {
            this.mainModel = model;
            // Property changes on the shared model reach this view model through the inherited
            // handler.
            this.mainModel.PropertyChanged += OnPropertyChanged;

            // 「PICDOC」ボタンが押下された時のコマンド
            this.clickedPicDoc = new DelegateCommand(ClickedPicDocBtn);
            // 「FREELAYOUT」ボタンが押下された時のコマンド
            this.clickedFL = new DelegateCommand(ClickedFLBtn);
            // 「POSTER」ボタンが押下された時のコマンド
            this.clickedPoster = new DelegateCommand(ClickedPosterBtn);

        }

        #endregion

        #region Event

        /// <summary>
        /// 各種ボタンを押され、レイアウト編集画面に遷移する時に呼ばれるイベントハンドラ
        /// </summary>
        public event EventHandler OnSelectLayoutMode;
        #endregion

        #region プロパティ

        #region Frameborder

        public bool IsEnabledEditSelect
        {
            get
            {
                // Passes the model's flag through unchanged; this class holds no copy of it.
                return mainModel.IsEnabledEditSelect;
            }
        }

        #endregion

        /// <summary>
        /// スプールに表示する抜き出したセレクテッドキュー
        /// </summary>
        public PrintQueue SelectedQueue 
        {
            /// <summary>
            /// スプールで選択したプリンタのPrinterQueueを取得する
            /// </summary>
            get 
            { 
                // Reads the model on every access, so a queue changed elsewhere shows up here.
                return mainModel.ConfigManagement.PrintSettingInfo.Queue; 
            }
            /// <summary>
            /// スプールで選択したプリンタのPrinterQueue情報を設定する
            /// </summary>
            set
            {
                // A null value is ignored entirely: the queue is not changed, no notification is
                // raised and nothing is sent.
                if (value != null)
                {
                    // The stopwatch times only the queue assignment and its notification under the
                    // wait cursor. The elapsed seconds are sent as the change_printer timing.
                    Stopwatch sw = Stopwatch.StartNew();
                    sw.Start();
                    using (new WaitCursor())
                    {
                        mainModel.ConfigManagement.PrintSettingInfo.Queue = value;
                        // プロパティ通知
                        this.NotifyPropertyChanged("SelectedQueue");
                    }
                    sw.Stop();
                    // The model name and user-property events follow the assignment, after the
                    // wait cursor has ended, so they carry the new queue's driver.
                    mainModel.PrinterModelName = value.QueueDriver.Name; // プリンタ機種名
                    mainModel.OnAPSendUserProperties("selected_printer");
                    mainModel.OnAPSendUserProperties("form_db_num");
                    mainModel.OnAPSendTiming("change_printer",new[] { sw.Elapsed.TotalSeconds.ToString() }) ;
                }
            }
        }

        /// <summary>
        /// スプールに表示するキューの一覧を取得する
        /// </summary>
        public ObservableCollection<PrintQueue> QueueList { get { return mainModel.ConfigManagement.PrintSettingInfo.PrintQueueCollection; } }

        #region Command プロパティ
        /// <summary>
        /// 「PicDoc」ボタンが押下された時にコールされるコマンドを取得する
        /// </summary>
        public ICommand ClickedPicDoc { get { return this.clickedPicDoc; } }
        /// <summary>
        /// 「FreeLayout」ボタンが押下された時にコールされるコマンドを取得する
        /// </summary>
        public ICommand ClickedFreeLayout { get { return this.clickedFL; } }
        /// <summary>
        /// 「Poster」ボタンが押下された時にコールされるコマンドを取得する
        /// </summary>
        public ICommand ClickedPoster { get { return this.clickedPoster; } }
        #endregion

        #endregion

        #region method
        /// <summary>
        /// PicDoc押下でレイアウト編集画面へ移動
        /// </summary>
        /// <param name="sender"></param>
        private void ClickedPicDocBtn( object sender )
        {
            CursorChangeUtil.ChangeCursor();
            // Each mode button sets the mode before raising the event, so subscribers already see
            // the new EnumModeType.
            mainModel.EnumModeType = EnumModeType.PICDOC;
            OnSelectLayoutMode?.Invoke(sender, null);
        }
        /// <summary>
        /// FreeLayout押下でレイアウト編集画面へ移動
        /// </summary>
        /// <param name="sender"></param>
        private void ClickedFLBtn( object sender )
        {
            CursorChangeUtil.ChangeCursor();
            mainModel.EnumModeType = EnumModeType.FREELAYOUT;
            OnSelectLayoutMode?.Invoke( sender, null );
        }
        /// <summary>
        /// Poster押下でレイアウト編集画面へ移動
        /// </summary>
        /// <param name="sender"></param>
        private void ClickedPosterBtn( object sender )
        {
            CursorChangeUtil.ChangeCursor();
            mainModel.EnumModeType = EnumModeType.POSTER;
            OnSelectLayoutMode?.Invoke(sender, null);
        }
        #endregion
    }
}
