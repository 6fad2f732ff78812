/*
 * Holds the options dialog's state: display unit, grid spacing, auto-arrange spacing and order,
 * and the print dialog, update notification and print history flags. Edits go to viewOptionInfo, a
 * private copy of the saved OptionInfo; nothing reaches the saved settings until OK calls
 * SaveOptionInfo. Spacings are stored in pixels and shown in the chosen unit. Each has a
 * unit-dependent valid range, and a status that records whether the value sits exactly on that
 * range's Min or Max. When the unit changes, the ranges are rebuilt first and that status decides
 * how each spacing is carried into the new unit. On OK, the names of properties that differ from
 * the saved copy are collected in UpdatedOptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Elp;
using Elp.ALM;
using Elp.Config;
using Elp.Defines;
using Elp.Util;
using System.Reflection;

namespace EasyLayoutPrint.ViewModels.ModalWindowViewModels
{
    public class OptionWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Source of the saved OptionInfo, which is compared against on OK and copied from on load,
        /// and the target of the save.
        /// </summary>
        private MainModel mainModel;
        /// <summary>
        /// Working copy that every bound property reads and writes; its PropertyChanged events are
        /// forwarded to OnPropertyChanged.
        /// </summary>
        private OptionInfo viewOptionInfo;
        /// <summary>
        /// Names of OptionInfo properties changed by the last OK. Cleared only when the window
        /// loads, so repeated OK presses without a reload append again.
        /// </summary>
        private List<string> updatedOptions = new List<string>();

        /// <summary>
        /// Valid ranges in the current display unit, rebuilt whenever the unit changes; the spacing
        /// setters ignore values outside them.
        /// </summary>
        private EffectiveRange<double> gridSpacingRange;
        private EffectiveRange<double> autoArrangeSpacingRange;

        /// <summary>
        /// Whether a spacing value equals its range's Max, equals its Min, or lies elsewhere.
        /// </summary>
        private enum RANGE_STATUS
        {
            None,
            Min,
            Max
        }

        /// <summary>
        /// Status per spacing, consumed by RoundInRange during a unit change to pin a value that
        /// was at an edge to the same edge in the new unit.
        /// </summary>
        private RANGE_STATUS gridSpacingRangeStatus;
        private RANGE_STATUS autoArrangeSpacingRangeStatus;


        public OptionWindowViewModel(MainModel mainModel)
        {
            this.mainModel = mainModel;
            // The working copy is filled from the saved options before subscribing, so copying
            // does not trigger the unit-change handling during construction.
            viewOptionInfo = new OptionInfo();
            viewOptionInfo.CopyInstance(mainModel.ConfigManagement.OptionInfo);

            viewOptionInfo.PropertyChanged += OnPropertyChanged;

            // Ranges must exist before anything reads GridSpacingRangeStr or calls the spacing
            // setters, which dereference them.
            GridSpacingRange = GetGridSpacingRange();
            AutoArrangeSpacingRange = GetAutoArrangeSpacingRange();

            DefaultCommand = new DelegateCommand(ClickedDefaultButton);
            OkCommand = new DelegateCommand(ClickedOkButton);
            LoadedCommand = new DelegateCommand(OnWindowLoaded);
            CheckedChangeCommand = new DelegateCommand(OnCheckSavePrintHistory);
            DeleteHistoryCommand = new DelegateCommand(ClickedDeleteHistory);
        }

        #region プロパティ

        public event EventHandler<EasyLayoutPrint.ViewModels.Descriptions.EventArgs.BooleanEventArgs> CheckedSavePrintHistory;

        public event EventHandler ClickedButtonDeleteHistory;

        public string SavePrintingHistory
        {
            // Fills the resource text's format placeholder with 20.
            get { return string.Format(Properties.Resources.TXBSavePrintingHistory, 20); }
        }

        public SizeUnitTypes ViewSizeUnit
        {
            get { return viewOptionInfo.ViewSizeUnit; }
            set
            {
                // Writing the unit to viewOptionInfo is what lets a ViewSizeUnit change
                // notification reach OnPropertyChanged, which rebuilds the ranges and converts
                // both spacings.
                viewOptionInfo.ViewSizeUnit = value;
                NotifyPropertyChanged("ViewSizeUnit");
            }
        }

        //グリッド線の間隔
        public double GridSpacing
        {
            // Converted from the stored pixel value on every read, so the result follows the
            // current unit without a separate cache.
            get { return SizeUnitConvertUtil.ConvertFromPixel(viewOptionInfo.GridSpacingPixel, viewOptionInfo.ViewSizeUnit); }
            set
            {
                // Out-of-range values are dropped silently by SetGridSpacing, so the bound value
                // reverts to the stored one.
                SetGridSpacing(value);
            }
        }
        public EffectiveRange<double> GridSpacingRange
        {
            get { return gridSpacingRange; }
            // Raising the Str notification as well keeps the range label in step with the range.
            private set
            {
                gridSpacingRange = value;
                NotifyPropertyChanged("GridSpacingRange");
                NotifyPropertyChanged("GridSpacingRangeStr");
            }
        }
        public string GridSpacingRangeStr
        {
            get
            {
                // Inch ranges show two decimals and other units one; for example "(0.39-7.87)" in
                // inches and "(10.0-200.0)" in millimetres.
                if (viewOptionInfo.ViewSizeUnit == SizeUnitTypes.Inch)
                    return string.Format("({0:0.00}-{1:0.00})", GridSpacingRange.Min, GridSpacingRange.Max);
                else
                    return string.Format("({0:0.0}-{1:0.0})", GridSpacingRange.Min, GridSpacingRange.Max);
            }
        }

        //配置の間隔
        public double AutoArrangeSpacing
        {
            get { return SizeUnitConvertUtil.ConvertFromPixel(viewOptionInfo.AutoArrangeSpacingPixel, viewOptionInfo.ViewSizeUnit); }
            set
            {
                // Same silent range check as GridSpacing, applied through
                // SetAutoArrangeSpacingRange.
                SetAutoArrangeSpacingRange(value);
            }
        }
        public EffectiveRange<double> AutoArrangeSpacingRange
        {
            get { return autoArrangeSpacingRange; }
            private set
            {
                autoArrangeSpacingRange = value;
                NotifyPropertyChanged("AutoArrangeSpacingRange");
                NotifyPropertyChanged("AutoArrangeSpacingRangeStr");
            }
        }
        public string AutoArrangeSpacingRangeStr
        {
            get
            {
                if (viewOptionInfo.ViewSizeUnit == SizeUnitTypes.Inch)
                    return string.Format("({0:0.00}-{1:0.00})", AutoArrangeSpacingRange.Min, AutoArrangeSpacingRange.Max);
                else
                    return string.Format("({0:0.0}-{1:0.0})", AutoArrangeSpacingRange.Min, AutoArrangeSpacingRange.Max);
            }
        }

        //配置の整列順
        public ArrangeOrderTypes ArrangeOrderTypes
        {
            get { return viewOptionInfo.ArrangeOrderTypes; }
            set { viewOptionInfo.ArrangeOrderTypes = value; }
        }

        //プリントダイアログを表示
        public bool IsShowPrintDialog
        {
            get { return viewOptionInfo.IsShowPrintDialog; }
            set { viewOptionInfo.IsShowPrintDialog = value; }
        }

        //アプリケーション更新通知を表示
        public bool IsShowUpdateNotify
        {
            get { return viewOptionInfo.IsShowUpdateNotify; }
            set
            {
                viewOptionInfo.IsShowUpdateNotify = value;
                // The update_notification user property is sent at the moment of toggling, before
                // OK is pressed, and is not withdrawn if the dialog is closed without saving.
                mainModel.OnAPSendUserProperties("update_notification", value ? "On" : "Off");
            }
        }

        //印刷履歴を保存
        public bool IsSavePrintHistory
        {
            get { return viewOptionInfo.IsSavePrintHistory; }
            set { viewOptionInfo.IsSavePrintHistory = value; }
        }

        public string ViewSizeUnitString
        {
            get
            {
                return EasyLayoutPrint.ViewModels.Defines.SizeUnitDefines.SIZE_UNIT_DIC[ViewSizeUnit];
            }
        }

        public List<string> UpdatedOptions
        {
            // Returns the live list, not a copy; callers see later additions and the clear made on
            // window load.
            get { return updatedOptions; }
        }

        #endregion

        #region コマンド

        //「初期化」ボタン
        public System.Windows.Input.ICommand DefaultCommand { get; private set; }
        //「OK」ボタン
        public System.Windows.Input.ICommand OkCommand { get; private set; }
        //「Loaded」イベント
        public System.Windows.Input.ICommand LoadedCommand { get; private set; }
        //「Checked」「Unchecked」イベント
        public System.Windows.Input.ICommand CheckedChangeCommand { get; private set; }
        //「DeleteHistory」ボタン
        public System.Windows.Input.ICommand DeleteHistoryCommand { get; private set; }

        #endregion

        #region メソッド
        /// <summary>
        /// プロパティが変更された時に発生するイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handler runs first, then the cases below act on names raised by
            // viewOptionInfo.
            base.OnPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                // A pixel change, such as one made by the default button, refreshes the displayed
                // value and re-evaluates whether it now sits on a range edge.
                case "GridSpacingPixel":
                    NotifyPropertyChanged("GridSpacing");
                    UpdateGridSpacingRangeStatus();
                    break;
                case "AutoArrangeSpacingPixel":
                    NotifyPropertyChanged("AutoArrangeSpacing");
                    UpdateAutoArrangeSpacingRangeStatus();
                    break;
                // A unit change rebuilds both ranges and converts both spacings; see
                // ChangeViewSizeUnit.
                case "ViewSizeUnit":
                    ChangeViewSizeUnit();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 「初期化」ボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        private void ClickedDefaultButton(object sender)
        {
            // Resets only the working copy; the saved options stay untouched until OK. The
            // resulting property notifications refresh the bindings through OnPropertyChanged.
            viewOptionInfo.InitializeDefaultOptionInfo();
        }

        /// <summary>
        /// 「OK」ボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        private void ClickedOkButton(object sender)
        {
            //ALM機能 ここから
            this.ExecuteAlm();
            //ALM機能 ここまで

            //更新対象情報取得（保存前比較）
            var curOpt = mainModel.ConfigManagement.OptionInfo;
            // Every public OptionInfo property is compared by Equals between the saved copy and
            // the working copy, and the names of those that differ are added to updatedOptions.
            // The comparison runs before the save, while curOpt still holds the old values.
            typeof(OptionInfo).GetProperties().ForEach(prop =>
            {
                if (!prop.GetValue(curOpt).Equals(prop.GetValue(viewOptionInfo)))
                    updatedOptions.Add(prop.Name);
            });
            try
            {
                // On FLPException the code sends an error event and shows a dialog without
                // rethrowing, so the command returns normally either way.
                mainModel.ConfigManagement.SaveOptionInfo(viewOptionInfo, true);
            }
            catch (FLPException exception)
            {
                mainModel.OnAPSendEvent("error_message", "Error", exception.ErrorCode.ToString());
                EasyLayoutPrint.Utils.ErrorUtil.ShowSTAErrorDialog(exception.ErrorCode, exception.Params);
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="sender"></param>
        private void OnWindowLoaded(object sender)
        {
            // The working copy is refreshed from the saved options on every load, so edits from an
            // earlier showing are discarded. The same instance and its subscription are reused.
            viewOptionInfo.CopyInstance(mainModel.ConfigManagement.OptionInfo);

            // Edge statuses must match the freshly copied values before any unit change relies on
            // them.
            UpdateGridSpacingRangeStatus();
            UpdateAutoArrangeSpacingRangeStatus();
            this.updatedOptions.Clear();
        }

        /// <summary>
        /// 履歴保存「Checked」「Unchecked」時
        /// </summary>
        /// <param name="param"></param>
        private void OnCheckSavePrintHistory(object param)
        {
            // A bool parameter is passed through; null or any non-bool value becomes false.
            var isChecked = param as bool? ?? false;
            if (CheckedSavePrintHistory != null)
            {
                this.CheckedSavePrintHistory(this, new Descriptions.EventArgs.BooleanEventArgs(isChecked));
            }
        }

        /// <summary>
        /// 履歴削除時
        /// </summary>
        /// <param name="sender"></param>
        private void ClickedDeleteHistory(object sender)
        {
            if (ClickedButtonDeleteHistory != null)
            {
                // Raised with null sender and null args, so handlers must not depend on either.
                ClickedButtonDeleteHistory(null, null);
            }
        }

        //表示単位  プロパティ 
        /// <summary>
        /// グリッド線間隔単位プロパティ更新時の範囲ステータス更新
        /// </summary>
        private void UpdateGridSpacingRangeStatus()
        {
            // Exact equality is intended: only a value that sits exactly on an edge is pinned
            // there when the unit changes. A value that is merely close counts as None.
            if (GridSpacingRange.Max == GridSpacing)
            {
                gridSpacingRangeStatus = RANGE_STATUS.Max;
            }
            else if (GridSpacingRange.Min == GridSpacing)
            {
                gridSpacingRangeStatus = RANGE_STATUS.Min;
            }
            else
            {
                gridSpacingRangeStatus = RANGE_STATUS.None;
            }
        }

        /// <summary>
        /// 配置間隔単位プロパティ更新時の範囲ステータス更新
        /// </summary>
        private void UpdateAutoArrangeSpacingRangeStatus()
        {
            if (AutoArrangeSpacingRange.Max == AutoArrangeSpacing)
            {
                autoArrangeSpacingRangeStatus = RANGE_STATUS.Max;
            }
            else if (AutoArrangeSpacingRange.Min == AutoArrangeSpacing)
            {
                autoArrangeSpacingRangeStatus = RANGE_STATUS.Min;
            }
            else
            {
                autoArrangeSpacingRangeStatus = RANGE_STATUS.None;
            }
        }

        /// <summary>
        /// グリッド線間隔設定処理
        /// </summary>
        /// <param name="value"></param>
        private void SetGridSpacing(double value)
        {
            // Writes only when the value lies in the current range. The status is updated before
            // notifying, so a unit change that follows sees the new edge state.
            if (GridSpacingRange.IsInRange(value))
            {
                // Stored in pixels converted from the current unit, so the stored value does not
                // depend on the display unit.
                viewOptionInfo.GridSpacingPixel = SizeUnitConvertUtil.ConvertToPixel(value, viewOptionInfo.ViewSizeUnit);
                UpdateGridSpacingRangeStatus();
                NotifyPropertyChanged("GridSpacing");
            }
        }

        /// <summary>
        /// 配置間隔設定処理
        /// </summary>
        /// <param name="value"></param>
        private void SetAutoArrangeSpacingRange(double value)
        {
            if (AutoArrangeSpacingRange.IsInRange(value))
            {
                viewOptionInfo.AutoArrangeSpacingPixel = SizeUnitConvertUtil.ConvertToPixel(value, viewOptionInfo.ViewSizeUnit);
                UpdateAutoArrangeSpacingRangeStatus();
                NotifyPropertyChanged("AutoArrangeSpacing");
            }
        }

        /// <summary>
        /// 表示単位変更処理
        /// </summary>
        private void ChangeViewSizeUnit()
        {
            // By the time this runs, viewOptionInfo already holds the new unit, so the range
            // getters and spacing getters below work in that unit.
            NotifyPropertyChanged("ViewSizeUnitString");

            // Ranges are rebuilt before the values are written back, because the setters check
            // against GridSpacingRange and AutoArrangeSpacingRange and would reject a value valid
            // only in the new unit.
            GridSpacingRange = GetGridSpacingRange();
            AutoArrangeSpacingRange = GetAutoArrangeSpacingRange();

            // The current pixel value is read in the new unit, adjusted into the new range, and
            // assigned through the setter. The statuses captured before the switch are passed in,
            // because the setter overwrites them.
            double gridSpacing = GridSpacing;
            RoundInRange(gridSpacingRangeStatus, GridSpacingRange, ref gridSpacing);
            GridSpacing = gridSpacing;

            double autoArrangeSpacing = AutoArrangeSpacing;
            RoundInRange(autoArrangeSpacingRangeStatus, AutoArrangeSpacingRange, ref autoArrangeSpacing);
            AutoArrangeSpacing = autoArrangeSpacing;

            NotifyPropertyChanged("GridSpacing");
            NotifyPropertyChanged("AutoArrangeSpacing");
        }

        /// <summary>
        /// 有効範囲内で丸める
        /// </summary>
        /// <param name="status"></param>
        /// <param name="range"></param>
        /// <param name="spacing"></param>
        private void RoundInRange(RANGE_STATUS status, EffectiveRange<double> range, ref double spacing)
        {
            // Max or Min status snaps the value to that edge. For example, 200.0 mm at Max becomes
            // exactly 7.87 in inches, with no conversion drift.
            switch (status)
            {
                case RANGE_STATUS.Max:
                    spacing = range.Max;
                    break;
                case RANGE_STATUS.Min:
                    spacing = range.Min;
                    break;
                case RANGE_STATUS.None:
                default:
                    // An out-of-range value is clamped to the nearer side: 8.1 with range
                    // 0.39–7.87 becomes 7.87, and 0.2 becomes 0.39.
                    if (!range.IsInRange(spacing))
                    {
                        spacing = spacing > range.Max ? range.Max : range.Min;
                    }
                    else
                    {
                        // An in-range value that rounds to two decimals onto an edge is snapped to
                        // the rounded value. For example, 7.8698 rounds to 7.87, which equals Max,
                        // so it becomes 7.87. Other in-range values are kept unrounded.
                        if (range.Max == Math.Round(spacing, 2))
                        {
                            spacing = Math.Round(spacing, 2);
                        }
                        else if (range.Min == Math.Round(spacing, 2))
                        {
                            spacing = Math.Round(spacing, 2);
                        }
                    }
                    break;
            }
        }

        //表示単位  固有メソッド 
        //グリッド線の間隔
        private EffectiveRange<double> GetGridSpacingRange()
        {
            double min = 0.0;
            double max = 0.0;
            // Inch gives 0.39–7.87 and Mm gives 10.0–200.0. Any other unit keeps the 0–0 range, so
            // every non-zero spacing is rejected.
            switch (ViewSizeUnit)
            {
                case SizeUnitTypes.Inch:
                    min = 0.39;
                    max = 7.87;
                    break;
                case SizeUnitTypes.Mm:
                    min = 10.0;
                    max = 200.0;
                    break;
                default:
                    break;
            }
            return new EffectiveRange<double>(min, max);
        }
        //配置の間隔
        private EffectiveRange<double> GetAutoArrangeSpacingRange()
        {
            // The minimum is 0 for every unit; Inch gives a maximum of 3.94 and Mm 100.0, and any
            // other unit leaves 0–0.
            double min = 0.0;
            double max = 0.0;
            switch (ViewSizeUnit)
            {
                case SizeUnitTypes.Inch:
                    max = 3.94;
                    break;
                case SizeUnitTypes.Mm:
                    max = 100.0;
                    break;
                default:
                    break;
            }
            return new EffectiveRange<double>(min, max);
        }

        //ALM機能 ここから
        /// <summary>
        /// アプリ利用設定の動的設定
        /// </summary>
        private void ExecuteAlm()
        {
            // Compares the working copy with the saved options before the save overwrites them,
            // and sends one ALM tag for each changed item: unit, grid spacing, arrange spacing and
            // arrange order. Pixel spacings are compared with SafeEquals and a tolerance of 1e-05
            // instead of ==.
            var currentOptionInfo = mainModel.ConfigManagement.OptionInfo;
            var list = new List<ALMManager.ALMTag>();
            // 単位設定
            if (!currentOptionInfo.ViewSizeUnit.Equals(this.ViewSizeUnit))
                list.Add(ALMManager.ALMTag.OPT_UNIT);

            // グリッド線の間隔設定
            if (!DoubleExtensions.SafeEquals(currentOptionInfo.GridSpacingPixel, viewOptionInfo.GridSpacingPixel, 1e-05))
                list.Add(ALMManager.ALMTag.OPT_GRID);

            // 配置間隔の間隔設定
            if (!DoubleExtensions.SafeEquals(currentOptionInfo.AutoArrangeSpacingPixel, viewOptionInfo.AutoArrangeSpacingPixel, 1e-05))
                list.Add(ALMManager.ALMTag.OPT_ARRAY_SPACE);
            // 配置の整列順
            if (!currentOptionInfo.ArrangeOrderTypes.Equals(this.ArrangeOrderTypes))
                list.Add(ALMManager.ALMTag.OPT_ARRAY_ORDER);

            // 送信
            list.ForEach(tag => { mainModel.OnAlmTargetExecuted(tag); });
        }
        //ALM機能 ここまで

        #endregion
    }
}
