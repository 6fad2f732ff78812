/*
 * Turns a StatusBarArgs snapshot and the shared option settings into the left and right status-bar
 * texts. Setting StatusArgs recomputes both texts at once. A later change of the option's
 * ViewSizeUnit recomputes them only when the current args have NeedUpdate set or name the custom
 * media size. A change of the
 * option's StatusBarVisibility is passed on under the same property name, while the visibility
 * value itself lives only in the option object. The handler attached in the constructor stays
 * attached until Dispose removes it.
 */
using System;
using System.Collections.Generic;
using Elp.Util;
using EasyLayoutPrint.Properties;
using System.ComponentModel;

namespace EasyLayoutPrint.ViewModels.BarViewModels
{
    /// <summary>
    /// ステータスバー表示用ViewModel
    /// </summary>
    public class StatusBarViewModel : ViewModelBase
    {
        #region メンバ変数

        /// <summary>
        /// Null until the first assignment; while null, UpdateStatusBar returns early and both
        /// texts keep their current values.
        /// </summary>
        private StatusBarArgs statusArgs;

        private Elp.Config.OptionInfo optionInfo;

        private string statusLeft = string.Empty;

        private string statusRight = string.Empty;

        #endregion メンバ変数
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StatusBarViewModel(Elp.Config.OptionInfo optionInfo)
        {
            this.optionInfo = optionInfo;
            // The option object now holds a reference to this view model through this handler, so
            // Dispose is needed to detach it; a null optionInfo throws here.
            this.optionInfo.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }

        #endregion コンストラクタ
        #region プロパティ

        /// <summary>
        /// ステータスバー左表示領域文言
        /// </summary>
        public string StatusLeft
        {
            get { return this.statusLeft; }
            // Texts change only through UpdateStatusBar, and every assignment raises a
            // notification, even when the value is the same.
            private set
            {
                this.statusLeft = value;
                NotifyPropertyChanged(nameof(StatusLeft));
            }
        }

        /// <summary>
        /// ステータスバー右表示領域文言
        /// </summary>
        public string StatusRight
        {
            get { return this.statusRight; }
            private set
            {
                this.statusRight = value;
                NotifyPropertyChanged(nameof(StatusRight));
            }
        }

        /// <summary>
        /// ステータスバー表示情報
        /// </summary>
        public StatusBarArgs StatusArgs
        {
            // Assigning args recomputes the texts immediately; assigning null leaves both texts
            // unchanged.
            set
            {
                this.statusArgs = value;
                UpdateStatusBar();
            }

            get { return this.statusArgs; }
        }

        /// <summary>
        /// ステータスバー表示状態
        /// </summary>
        public System.Windows.Visibility StatusBarVisibility
        {
            set
            {
                // No notification is raised here; it arrives when the option object raises
                // StatusBarVisibility and OnPropertyChanged forwards it.
                this.optionInfo.StatusBarVisibility = value;
            }

            get { return this.optionInfo.StatusBarVisibility; }
        }

        #endregion プロパティ

        #region プロパティ変更通知の受取り

        /// <summary>
        /// プロパティ通知ハンドラ
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "ViewSizeUnit":
                    // Only the custom-size text depends on the unit, so other args with NeedUpdate
                    // false keep their texts when the unit changes.
                    if ((null != StatusArgs) && (StatusArgs.NeedUpdate ||
                        Elp.Defines.CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE.Equals(StatusArgs.MediaSizeName)))
                    {
                        UpdateStatusBar();
                    }
                    break;
                case "StatusBarVisibility":
                    NotifyPropertyChanged("StatusBarVisibility");
                    break;
            }
        }
        #endregion プロパティ変更通知の受取り

        #region Protected Method

        /// <summary>
        /// The Disposed check makes repeated calls do nothing. Removing a newly built delegate
        /// still detaches the handler, because delegates with the same target and method compare
        /// equal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.Disposed)
            {
                return;
            }

            if (disposing)
            {
                // マネージ リソースを解放

                this.optionInfo.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
            }

            // 継承元のDispose()メソッドを呼び出す
            base.Dispose(disposing);
        }
        #endregion Protected Method

        #region Private Method
        /// <summary>
        /// ステータスバー更新
        /// </summary>
        private void UpdateStatusBar()
        {
            if (null == this.optionInfo)
            {
                return;
            }

            if (null == StatusArgs)
            {
                return;
            }

            SizeUnitTypes sizeUnit = optionInfo.ViewSizeUnit;
            string format = string.Empty;

            switch (StatusArgs.StatusType)
            {
                case StatusTypes.TopPage:
                    StatusLeft = string.Format(Resources.TXBSelectedObjectCount, StatusArgs.SelectedDocument);
                    StatusRight = string.Empty;
                    break;
                case StatusTypes.PicDocEditStep:
                case StatusTypes.PicDocPrintStep:
                case StatusTypes.FLEditStep:
                case StatusTypes.FLPrintStep:
                case StatusTypes.PosterEditStep:
                case StatusTypes.PosterPrintStep:
                    // With an empty media name StatusLeft is not assigned. It keeps its earlier
                    // value, for example the selected-count text from the top page.
                    if (false == string.IsNullOrEmpty(StatusArgs.MediaSizeName))
                    {
                        // カスタムサイズの場合
                        if (StatusArgs.MediaSizeName.Equals(Elp.Defines.CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
                        {
                            // Any unit other than inch uses the millimetre format.
                            switch (sizeUnit)
                            {
                                case SizeUnitTypes.inch:
                                    format = Resources.TXBPaperSizeInch;
                                    break;
                                case SizeUnitTypes.mm:
                                default:
                                    format = Resources.TXBPaperSizeMM;
                                    break;
                            }
                            StatusLeft = CreateSizeText(format, StatusArgs.StatusType);
                        }
                        else
                        {
                            // カスタムサイズ以外
                            format = Resources.TXBMediaSize;
                            StatusLeft = string.Format(format, StatusArgs.MediaSizeName);
                        }
                    }

                    // With an empty printer name StatusRight also keeps its previous value.
                    if (false == string.IsNullOrEmpty(StatusArgs.PrinterName))
                    {
                        // For a printer named P1 the text is the printer label, one space, then
                        // P1.
                        StatusRight = Resources.COBPrinterSelect + @" " + StatusArgs.PrinterName;
                    }
                    break;
                // Any status type not listed above is treated like Empty and clears both texts.
                default:
                case StatusTypes.Empty:
                    StatusLeft = string.Empty;
                    StatusRight = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// 文字化生成
        /// </summary>
        private string CreateSizeText(string format, StatusTypes statusType)
        {
            // The array fills the format placeholders by position: width goes to {0} and height
            // goes to {1}.
            object[] printInfo = this.GetPrintInfoList(statusType);

            return string.Format(format, printInfo);
        }

        /// <summary>
        /// サイズ情報リスト
        /// </summary>
        private object[] GetPrintInfoList(StatusTypes statusType)
        {
            // Reads the unit again instead of reusing the caller's value. Both reads happen in the
            // same synchronous call, so they match.
            SizeUnitTypes sizeUnit = optionInfo.ViewSizeUnit;

            // 単位変換
            var width = SizeUnitConvertUtil.ConvertFromPixel(StatusArgs.PixelWidth, sizeUnit);
            var height = SizeUnitConvertUtil.ConvertFromPixel(StatusArgs.PixelHeight, sizeUnit);
            
            // The converted values are boxed in width-then-height order. Swapping them would swap
            // the numbers shown in the size text.
            List<object> objList = new List<object>(){
                width,
                height
            };

            return objList.ToArray();
        }

        #endregion Private Method
    }
}
