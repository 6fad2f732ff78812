/*
 * Holds the user's preferences for the layout view as bindable properties. Every setter stores its
 * value and raises a change notification named after the property, so bound controls refresh. The
 * constructor clears the guide-window flag and then applies locale-based defaults through
 * InitializeDefaultOptionInfo, which can also be called later to restore those defaults.
 * CopyInstance copies another instance's values through the same setters, so one instance can be
 * edited and its values written back into another. Grid and arrange spacing are kept in pixels,
 * converted from the locale's display unit when defaults are applied.
 */
using System.Windows;
using Elp.Common;
using Elp.Defines;
using Elp.Log;
using Elp.Util;

namespace Elp.Config {

    /// <summary>
    /// 사용자 설정 값을 저장한다.
    /// </summary>
    public class OptionInfo : BindableBase {

        /// <summary>
        /// Field initializers set values before the constructor runs. InitializeDefaultOptionInfo
        /// overwrites most of them at once, but isSavePrintHistory stays false and the constructor
        /// sets isSkipGuideWindow to false.
        /// </summary>
        private SizeUnitTypes viewSizeUnit = SizeUnitTypes.Millimeter;
        private double gridSpacingPixel;
        private double autoArrangeSpacingPixel;
        private ArrangeOrderTypes arrangeOrderTypes;
        private bool isShowPrintDialog = true;
        private bool isShowUpdateNotify = true;
        private bool isSavePrintHistory;
        private bool isSkipGuideWindow;
        private bool isInternalSpoolModeUse = true;
        /// <summary>
        /// The four Visibility fields start as Visible, the enum's zero value, and
        /// InitializeDefaultOptionInfo then sets them to Visible explicitly.
        /// </summary>
        private Visibility toolBarVisibility;
        private Visibility statusBarVisibility;
        private Visibility rulerVisibility;
        private Visibility gridVisibility;

        /// <summary>
        /// OptionInfo의 새로운 인스턴스를 생성한다
        /// </summary>
        public OptionInfo () {
            Logger.WriteLineFunctionStart ("G:\\FLP\\ELEV131_FC_01\\src\\App\\ZENRERIO\\Config\\OptionInfo.cs", "Constructor");
            // This flag is set here because InitializeDefaultOptionInfo never touches it.
            this.IsSkipGuideWindow = false;
            InitializeDefaultOptionInfo ();
            Logger.WriteLineFunctionEnd ("G:\\FLP\\ELEV131_FC_01\\src\\App\\ZENRERIO\\Config\\OptionInfo.cs", "Constructor");
        }

        /// <summary>
        /// 뷰에 표시되는 단위를 가져오거나 설정합니다
        /// </summary>
        public SizeUnitTypes ViewSizeUnit {
            get { return this.viewSizeUnit; }
            // The setter notifies on every assignment, even when the value is unchanged, and every
            // setter in this class works the same way.
            set { this.viewSizeUnit = value; NotifyPropertyChanged ("ViewSizeUnit"); }
        }

        /// <summary>
        /// 그리드 간격을 픽셀 단위로 가져오거나 설정합니다
        /// </summary>
        public double GridSpacingPixel {
            get { return this.gridSpacingPixel; }
            set { this.gridSpacingPixel = value; NotifyPropertyChanged ("GridSpacingPixel"); }
        }

        /// <summary>
        /// 자동좌우배치시 이미지간 간격을 픽셀 단위로 가져오거나 설정합니다
        /// </summary>
        public double AutoArrangeSpacingPixel {
            get { return this.autoArrangeSpacingPixel; }
            set { this.autoArrangeSpacingPixel = value; NotifyPropertyChanged ("AutoArrangeSpacingPixel"); }
        }

        /// <summary>
        /// 자동좌우배치시 이미지 배치 순서를 가져오거나 설정합니다
        /// </summary>
        public ArrangeOrderTypes ArrangeOrderTypes {
            get { return this.arrangeOrderTypes; }
            set { this.arrangeOrderTypes = value; NotifyPropertyChanged ("ArrangeOrderTypes"); }
        }

        /// <summary>
        /// 설치 후 프린트 실행 유무를 가져오거나 설정합니다
        /// </summary>
        public bool IsPrintedAfterInstalled { get; set; }

        /// <summary>
        /// 프린트 대화 상자 표시 유무를 가져오거나 설정합니다
        /// </summary>
        public bool IsShowPrintDialog {
            get { return this.isShowPrintDialog; }
            set { this.isShowPrintDialog = value; NotifyPropertyChanged ("IsShowPrintDialog"); }
        }

        /// <summary>
        /// 인터넷 업데이트 알림 유무를 가져오거나 설정합니다
        /// </summary>
        public bool IsShowUpdateNotify {
            get { return this.isShowUpdateNotify; }
            set { this.isShowUpdateNotify = value; NotifyPropertyChanged ("IsShowUpdateNotify"); }
        }

        /// <summary>
        /// 프린트 이력 저장 유무를 가져오거나 설정합니다
        /// </summary>
        public bool IsSavePrintHistory {
            get { return this.isSavePrintHistory; }
            set { this.isSavePrintHistory = value; NotifyPropertyChanged ("IsSavePrintHistory"); }
        }

        /// <summary>
        /// 프로그램 실행시 시작 안내 창을 보이지 않게 할것인지를 결정합니다
        /// </summary>
        public bool IsSkipGuideWindow {
            get { return this.isSkipGuideWindow; }
            set { this.isSkipGuideWindow = value; NotifyPropertyChanged ("IsSkipGuideWindow"); }
        }

        /// <summary>
        /// This option defaults to true both in its field and in InitializeDefaultOptionInfo.
        /// </summary>
        public bool IsInternalSpoolModeUse {
            get { return this.isInternalSpoolModeUse; }
            set { this.isInternalSpoolModeUse = value; NotifyPropertyChanged ("IsInternalSpoolModeUse"); }
        }

        public Visibility ToolBarVisibility {
            get { return this.toolBarVisibility; }
            set { this.toolBarVisibility = value; NotifyPropertyChanged ("ToolBarVisibility"); }
        }

        public Visibility StatusBarVisibility {
            get { return this.statusBarVisibility; }
            set { this.statusBarVisibility = value; NotifyPropertyChanged ("StatusBarVisibility"); }
        }

        public Visibility RulerVisibility {
            get { return this.rulerVisibility; }
            set { this.rulerVisibility = value; NotifyPropertyChanged ("RulerVisibility"); }
        }

        public Visibility GridVisibility {
            get { return this.gridVisibility; }
            set { this.gridVisibility = value; NotifyPropertyChanged ("GridVisibility"); }
        }

        /// <summary>
        /// 대상 OptionInfo의 Property 값을 복사한다.
        /// </summary>
        /// <param name="copyTarget"></param>
        public void CopyInstance (OptionInfo copyTarget) {
            // A null source leaves this instance unchanged. Each assignment goes through a
            // property setter, so each bindable property raises its own notification.
            // IsPrintedAfterInstalled is an auto-property and raises none.
            if (copyTarget != null) {
                this.ViewSizeUnit = copyTarget.ViewSizeUnit;
                this.GridSpacingPixel = copyTarget.GridSpacingPixel;
                this.AutoArrangeSpacingPixel = copyTarget.AutoArrangeSpacingPixel;
                this.ArrangeOrderTypes = copyTarget.ArrangeOrderTypes;
                this.IsShowPrintDialog = copyTarget.IsShowPrintDialog;
                this.IsShowUpdateNotify = copyTarget.IsShowUpdateNotify;
                this.IsPrintedAfterInstalled = copyTarget.IsPrintedAfterInstalled;
                this.IsSavePrintHistory = copyTarget.IsSavePrintHistory;
                this.IsSkipGuideWindow = copyTarget.IsSkipGuideWindow;
                this.IsInternalSpoolModeUse = copyTarget.IsInternalSpoolModeUse;
                this.ToolBarVisibility = copyTarget.ToolBarVisibility;
                this.StatusBarVisibility = copyTarget.StatusBarVisibility;
                this.RulerVisibility = copyTarget.RulerVisibility;
                this.GridVisibility = copyTarget.GridVisibility;
            }
        }

        /// <summary>
        /// 사용자 환경 설정의 항목 값들을 초기화 한다.
        /// </summary>
        public void InitializeDefaultOptionInfo () {
            // Grid spacing starts at 30 in the locale's unit, or 1.18 when that unit is inches.
            // 1.18 in is about 30 mm, so millimetre and inch locales end up with nearly the same
            // pixel spacing.
            double defaultGridSpacingValue = 30;

            this.ViewSizeUnit = OptionDefine.GetLocaleUserSizeUnit ();
            if (this.ViewSizeUnit == SizeUnitTypes.Inch) {
                defaultGridSpacingValue = 1.18;
            }
            // The spacing is stored in pixels, converted from the value and unit here. Changing
            // ViewSizeUnit later does not recompute it.
            this.GridSpacingPixel = SizeUnitConvertUtil.ConvertToPixel (defaultGridSpacingValue, this.ViewSizeUnit);
            // Only the display, arrangement, dialog, notification and spool options are reset.
            // IsSavePrintHistory, IsSkipGuideWindow and IsPrintedAfterInstalled keep their current
            // values.
            this.AutoArrangeSpacingPixel = 0;
            this.ArrangeOrderTypes = ArrangeOrderTypes.OrderZ;
            this.IsShowPrintDialog = true;
            this.IsShowUpdateNotify = true;
            this.IsInternalSpoolModeUse = true;
            this.ToolBarVisibility = Visibility.Visible;
            this.StatusBarVisibility = Visibility.Visible;
            this.RulerVisibility = Visibility.Visible;
            this.GridVisibility = Visibility.Visible;
        }
    }
}
