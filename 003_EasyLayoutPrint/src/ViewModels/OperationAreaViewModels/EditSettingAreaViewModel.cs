/*
 * Backs the print settings panel. It reads and writes layout choices held in ELPInfo and
 * ModeModel, shows stored pixel and micrometre lengths in the display unit chosen in OptionInfo,
 * and limits typed values to ranges that are rebuilt whenever the unit, paper or media change.
 * Button commands compare the clicked item with the current selection and raise an event only on a
 * real change, which other code handles. One OnPropertyChanged override receives notifications
 * from OptionInfo, ELPInfo, ModeModel and the edit pages, and turns them into rebuilt ranges,
 * binding refreshes and events. ModeModelPropertyChanged must be called once a ModeModel exists;
 * RemoveModeModelPropertyChanged and Dispose detach the handlers again.
 */
using Elp.Config;
using Elp.Util;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;
using EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet;
using EasyLayoutPrint.Views.Controls.EditPage.EditPages.CutSheet;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace EasyLayoutPrint.ViewModels.OperationAreaViewModels
{
	/// <summary>操作エリアViewModel</summary>
	public class EditSettingAreaViewModel : ViewModelBase
	{

		#region メンバ変数・定数

		/// <summary>用紙を1/2の大きさに調節する値</summary>
		private const double PaperHalfDivisor = 2d;

		/// <summary>主制御クラスのインスタンス</summary>
		private Elp.MainModel mainModel;

		/// <summary>フチ幅入力範囲</summary>
		private EffectiveRange<double> gutterRange = null;

		/// <summary>用紙の横幅入力範囲</summary>
		private EffectiveRange<double> paperWidthRange;

		/// <summary>用紙の縦幅入力範囲</summary>
		private EffectiveRange<double> paperLengthRange;

		/// <summary>糊代入力範囲</summary>
		private EffectiveRange<double> glueWidthRange;

		/// <summary>間隔・余白量入力範囲</summary>
		private EffectiveRange<double> gapQuantityRange;

		/// <summary>ポスター全体のサイズ</summary>
		private string posterTotalSize;

		/// <summary>用紙余白なしボタン押下のコマンド</summary>
		private DelegateCommand pageBorderlessChangeCommand;

		/// <summary>見切り線ボタン押下のコマンド</summary>
		private DelegateCommand frameBorderChangeCommand;

		/// <summary>袖ボタン押下のコマンド</summary>
		private DelegateCommand gutterEdgeChangeCommand;

		/// <summary>N枚面付け印刷のレイアウト設定変更のコマンド</summary>
		private DelegateCommand nin1ModeChangeCommand;

		/// <summary>N枚面付け印刷のページ順設定変更のコマンド</summary>
		private DelegateCommand nin1PageOrderChangeCommand;

		/// <summary>N枚面付け印刷のページ囲み線設定変更のコマンド</summary>
		private DelegateCommand nin1FrameBorderChangeCommand;

		/// <summary>糊代変更ボタン押下時のコマンド</summary>
		private DelegateCommand glueWidthChangeButtonClickCommand;

		/// <summary>フチ幅変更ボタン押下時のコマンド</summary>
		private DelegateCommand gutterChangeButtonClickCommand;

		/// <summary>ページの向き設定変更のコマンド</summary>
		private DelegateCommand pageOrientationChangeCommand;

		/// <summary>両面印刷の設定変更のコマンド</summary>
		private DelegateCommand documentDuplexChangeCommand;

		/// <summary>用紙サイズの設定変更のコマンド</summary>
		private DelegateCommand mediaSizeChangeCommand;

		/// <summary>メディアタイプの設定変更のコマンド</summary>
		private DelegateCommand mediaTypeChangeCommand;

		#endregion

		#region コンストラクタ

		/// <summary>コンストラクタ</summary>
		/// <param name="mainModel">MainModelクラスオブジェクト</param>
		public EditSettingAreaViewModel(Elp.MainModel mainModel)
		{
			this.mainModel = mainModel;
			// Listening to OptionInfo lets a change of ViewSizeUnit reach ChangeSizeUnitType,
			// which rebuilds every range and refreshes every displayed length in the new unit.
			this.mainModel.ConfigManagement.OptionInfo.PropertyChanged += this.OnPropertyChanged;
			//  設定エリアの操作の変更
			this.PosterSplitCountRange = new EffectiveRange<int>(1, 10);
			// The ranges are built here because the Gutter, GlueWidth and GapQuantity setters drop
			// any value outside them. GlueWidthRange is filled before GapQuantityRange, so during
			// this line a mode that uses gap quantities would still see a null gap range through
			// the GlueWidthRange getter.
			this.GlueWidthRange = GetGlueWidthRange();
			this.GapQuantityRange = GetGapQuantityRange();
			// The gutter range always starts at 0. Its maximum depends only on the display unit:
			// 30 in millimetres, 1.18 in inches, and 0 for any other unit.
			this.GutterRange = new EffectiveRange<double>(0, this.GetGutterMaxValue());
			// Paper width and length limits come from the printer defaults in micrometres,
			// converted to the display unit. ShowCustomSizeWindow later hands these ranges to the
			// custom size dialog.
			this.PaperWidthRange = new EffectiveRange<double>(this.GetPaperWidthMinValue(), this.GetPaperWidthMaxValue());
			this.PaperLengthRange = new EffectiveRange<double>(this.GetPaperLengthMinValue(), this.GetPaperLengthMaxValue());
			// Seeds the custom width and length on ELPInfo from the printer defaults. Each value
			// is stored in micrometres as given by the printer defaults.
			this.ELPInfo.MicrometerCustomWidth = this.mainModel.PrintSettingInfo.PrinterDefaultValues.PaperDefWidthMicrometer;
			this.ELPInfo.MicrometerCustomLength = this.mainModel.PrintSettingInfo.PrinterDefaultValues.PaperDefLengthMicrometer;
			// Called last so that the assignments above reach the handler only if it was already
			// attached earlier.
			this.ElpInfoPropertyChanged();
		}

		#endregion

		#region イベント

		/// <summary>フチの切替で袖の切り替え</summary>
		public event EventHandler<IntEventArgs> GutterEdgeChanged;

		/// <summary>用側余白なしの設定変更</summary>
		public event EventHandler<IntEventArgs> PageBorderlessChanged;

		/// <summary>見切り線の設定変更</summary>
		public event EventHandler<IntEventArgs> FrameBorderChanged;

		/// <summary>N枚面付け印刷のレイアウト選択変更</summary>
		public event EventHandler<IntEventArgs> Nin1ModeChanged;

		/// <summary>N枚面付け印刷のページ順選択変更</summary>
		public event EventHandler<IntEventArgs> Nin1PageOrderChanged;

		/// <summary>N枚面付け印刷のページ囲み線の設定変更</summary>
		public event EventHandler<IntEventArgs> Nin1FrameBorderChanged;

		/// <summary>ポスターの設定(行)変更</summary>
		public event EventHandler<IntEventArgs> PosterSplitRowCountChanged;

		/// <summary>ポスターの設定(列)変更</summary>
		public event EventHandler<IntEventArgs> PosterSplitColumnCountChanged;

		/// <summary>ページの向きの選択変更</summary>
		public event EventHandler<StringEventArgs> PageOrientationChanged;

		/// <summary>両面印刷の変更</summary>
		public event EventHandler<IntEventArgs> DocumentDuplexChanged;

		/// <summary>用紙サイズの選択変更</summary>
		public event EventHandler<StringEventArgs> MediaSizeChanged;

		/// <summary>メディアタイプの選択変更</summary>
		public event EventHandler<StringEventArgs> MediaTypeChanged;

		#endregion

		#region プロパティ

		/// <summary>用紙の余白なしボタンの可視性</summary>
		public Visibility BorderlessVisibility { get; private set; }

		/// <summary>見切り線ボタンの可視性</summary>
		public Visibility FrameBorderVisibility { get; private set; }

		/// <summary>袖ボタン可視性</summary>
		public Visibility GutterEdgeVisibility { get; private set; }

		/// <summary>フチ幅可視性</summary>
		public Visibility GutterVisibility { get; private set; }

		/// <summary>列数と行数の可視性</summary>
		public Visibility PosterSplitCountVisibility { get; private set; }

		/// <summary>糊代可視性</summary>
		public Visibility GlueWidthVisibility { get; private set; }

		/// <summary>トータルの幅の幅幅プロパティ可視性</summary>
		public Visibility TotalSizeVisibility { get; set; }

		/// <summary>トータルの幅の✕の可視性</summary>
		public Visibility TotalSizeSeparatorVisibility { get; set; }

		/// <summary>全面付けレイアウト選択可視性</summary>
		public Visibility Nin1ModeVisibility { get; private set; }

		/// <summary>全面付けページ順可視性</summary>
		public Visibility Nin1PageOrderVisibility { get; set; }

		/// <summary>全面付けページ枠線の可視性</summary>
		public Visibility Nin1FrameBorderVisibility { get; set; }

		/// <summary>メディアの可視性</summary>
		public Visibility MediaVisibility { get; private set; }

		/// <summary>用紙サイズの可視性</summary>
		public Visibility PaperSizeVisibility { get; private set; }

		/// <summary>ページの向きの可視性</summary>
		public Visibility PageOrientationVisibility { get; private set; }

		/// <summary>両面印刷の可視性</summary>
		public Visibility DuplexVisibility { get; private set; }
		#endregion

		/// <summary>
		/// 設定変更コントロール制御値
		/// </summary>
		private bool isControlEnabled = true;

		/// <summary>
		/// 設定変更コントロールフラグ
		/// </summary>
		public bool IsControlEnabled
		{
			get
			{
				return this.isControlEnabled;
			}
			set
			{
				this.isControlEnabled = value;
				// Raised on every assignment, including one that leaves the value unchanged.
				this.NotifyPropertyChanged("IsControlEnabled");
			}
		}
		/// <summary>
		/// N枚面付け印刷のレイアウト有効のフラグ
		/// </summary>
		public bool IsNin1Mode
		{
			get
			{
				// True for every layout except Disable. OnPropertyChanged raises this name again
				// when SelectedNin1Mode changes, because it is computed and not stored.
				return this.SelectedNin1Mode != Elp.Defines.Nin1Mode.Disable;
			}
		}

		/// <summary>
		/// 両面印刷利用可否
		/// </summary>
		public bool IsDuplexEnabled
		{
			get
			{
				return this.mainModel.ModeModel.IsDuplexEnabled;
			}
		}

		/// <summary>
		/// 余白なし利用可否
		/// </summary>
		public bool IsBorderlessEnabled
		{
			get
			{
				return this.mainModel.ModeModel.IsBorderlessEnabled;
			}
		}

		/// <summary>
		/// 両面印刷のフラグ
		/// </summary>
		public bool IsDuplex
		{
			get
			{
				// Every mode other than Layout always counts as duplex. In Layout mode it is
				// duplex only when the selected duplex value is not Simplex.
				return (this.mainModel.EnumModeType != Elp.Defines.EnumModeType.Layout) ||
						(this.SelectedDuplex != Elp.Defines.Duplex.Simplex);
			}
		}

		/// <summary>
		/// 間隔・余白量を使用するかのフラグ
		/// </summary>
		public bool UseGapQuantity
		{
			get
			{
				return this.mainModel.ModeModel.UseGapQuantity;
			}
		}

		/// <summary>
		/// 用紙の余白なしの選択状態
		/// </summary>
		public Elp.Defines.Borderless SelectedPageBorderless
		{
			get
			{
				// Turns the ModeModel flag into the Borderless enum. CreateCurrentSettings and
				// OnPageBorderlessChanged both compare against this value.
				if (this.mainModel.ModeModel.IsBorderless == true)
				{
					return Elp.Defines.Borderless.Borderless;
				}
				else
				{
					return Elp.Defines.Borderless.Margin;
				}
			}
		}

		/// <summary>
		/// ページの向きの選択状態
		/// </summary>
		public string SelectedPageOrientation
		{
			get
			{
				// Reads the display string of the selected orientation from the print capabilities
				// each time. PAGE_ORIENTATION_CHANGE refreshes the binding.
				return this.mainModel.PrintSettingInfo.GetSelectedElementString(Elp.Defines.CPPTDefine.PAGE_ORIENTATION);
			}
		}

		/// <summary>
		/// 両面印刷の選択状態
		/// </summary>
		public Elp.Defines.Duplex SelectedDuplex
		{
			get
			{
				// The Selected properties pass straight through to ELPInfo. The change
				// notifications ELPInfo raises come back through OnPropertyChanged; this one
				// surfaces there as DUPLEX_CHANGE.
				return this.ELPInfo.SelectedDuplex;
			}
			set
			{
				this.ELPInfo.SelectedDuplex = value;
			}
		}

		/// <summary>
		/// 見切り線の選択状態
		/// </summary>
		public Elp.Defines.FrameBorder SelectedFrameBorder
		{
			get
			{
				return this.ELPInfo.SelectedFrameBorder;
			}
			set
			{
				this.ELPInfo.SelectedFrameBorder = value;
			}
		}

		/// <summary>
		/// フチの切替の選択状態
		/// </summary>
		public Elp.Defines.GutterEdge SelectedGutterEdge
		{
			get
			{
				return this.ELPInfo.SelectedGutterEdge;
			}
			set
			{
				this.ELPInfo.SelectedGutterEdge = value;
			}
		}

		/// <summary>
		/// N枚面付け印刷設定の選択状態
		/// </summary>
		public Elp.Defines.Nin1Mode SelectedNin1Mode
		{
			get
			{
				return this.ELPInfo.SelectedNin1Mode;
			}
			set
			{
				this.ELPInfo.SelectedNin1Mode = value;
			}
		}

		/// <summary>
		/// N枚面付け印刷設定レイアウト選択状態
		/// </summary>
		public Elp.Defines.Nin1PageOrder SelectedNin1PageOrder
		{
			get
			{
				return this.ELPInfo.SelectedNin1PageOrder;
			}
			set
			{
				this.ELPInfo.SelectedNin1PageOrder = value;
			}
		}
	
		/// <summary>
		/// N枚面付け印刷のページ囲み線の設定変更
		/// </summary>
		public Elp.Defines.Nin1FrameBorder SelectedNin1FrameBorder
		{
			get
			{
				return this.ELPInfo.SelectedNin1FrameBorder;
			}
			set
			{
				this.ELPInfo.SelectedNin1FrameBorder = value;
			}
		}

		/// <summary>
		/// 用紙の余白なしボタンリソース
		/// </summary>
		public Dictionary<Elp.Defines.Borderless, string> CobPageBorderless
		{
			get
			{
				// The Cob dictionaries are shared static tables. Their keys are the enum values
				// that the change commands receive back as KeyValuePair parameters.
				return ElpItemDictionary.COB_BORDERLESS;
			}
		}

		/// <summary>
		/// 見切り線ボタンリソース
		/// </summary>
		public Dictionary<Elp.Defines.FrameBorder, string> CobFrameBorder
		{
			get
			{
				return ElpItemDictionary.COB_FRAMEBORDER;
			}
		}

		/// <summary>
		/// 袖ボタンリソース
		/// </summary>
		public Dictionary<Elp.Defines.GutterEdge, string> CobGutterEdge
		{
			get
			{
				return ElpItemDictionary.COB_GUTTEREDGE;
			}
		}
		/// <summary>
		/// 両面印刷印刷リソース
		/// </summary>
		public Dictionary<Elp.Defines.Duplex, string> CobDuplex
		{
			get
			{
				return ElpItemDictionary.COB_DUPLEX;
			}
		}

		/// <summary>
		/// N枚面付け印刷レイアウトリソース
		/// </summary>
		public Dictionary<Elp.Defines.Nin1Mode, string> CobNin1Mode
		{
			get
			{
				return ElpItemDictionary.COB_NIN1MODE;
			}
		}

		/// <summary>
		/// N枚面付け印刷ページ順リソース
		/// </summary>
		public Dictionary<Elp.Defines.Nin1PageOrder, DisplayData> CobPageOrder
		{
			get
			{
				// Only the 2-in-1 layout gets orientation-specific page orders: the portrait table
				// when ModeModel's orientation equals the portrait option name, and the landscape
				// table otherwise. Every other layout uses the general table, so orientation and
				// layout changes must raise CobPageOrder again.
				if (this.mainModel.ModeModel.Nin1Mode == Elp.Defines.Nin1Mode.WHEN2IN1)
				{
					if (this.mainModel.ModeModel.PageOrientation == Elp.Defines.CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P)
					{
						return ElpItemDictionary.COB_PAGEORDER2in1P;
					}
					else
					{
						return ElpItemDictionary.COB_PAGEORDER2in1L;
					}
				}
				else
				{
					return ElpItemDictionary.COB_PAGEORDER;
				}
			}
		}

		/// <summary>
		/// N枚面付け印刷設定のページ囲み線の設定変更リソース
		/// </summary>
		public Dictionary<Elp.Defines.Nin1FrameBorder, string> CobNin1FrameBorder
		{
			get
			{
				return ElpItemDictionary.COB_NIN1FRAMEBORDER;
			}
		}

		/// <summary>
		/// メディアタイプリスト
		/// </summary>
		public List<string> PageMediaTypeDic
		{
			get
			{
				// The media type list is fetched from the print capabilities on every read. Media,
				// borderless and duplex changes raise PageMediaTypeDic so bindings fetch it again.
				return this.mainModel.PrintSettingInfo.GetCapabilitiesCollectionString(Elp.Defines.CPPTDefine.PAGE_MEDIA_TYPE);
			}
		}

		/// <summary>
		/// 選択しているメディアタイプ
		/// </summary>
		public string SelectedPageMediaType
		{
			get
			{
				return this.mainModel.PrintSettingInfo.GetSelectedElementString(Elp.Defines.CPPTDefine.PAGE_MEDIA_TYPE);
			}
		}

		/// <summary>
		///  用紙サイズリスト
		/// </summary>
		public List<string> PageMediaSizeDic
		{
			get
			{
				// Each display name is mapped back to its capability option name so the custom
				// size entry can be found whatever its display text is.
				var dispNames = this.mainModel.PrintSettingInfo.GetCapabilitiesCollectionString(Elp.Defines.CPPTDefine.PAGE_OUTPUT_MEDIA_SIZE);
				for (int i = 0; i < dispNames.Count; i++)
				{
					var dispName = dispNames[i];
					var name = Elp.Config.CpptOperations.GetNameFromDispName(this.mainModel.PrintSettingInfo.CPPT, Elp.Defines.CPPTDefine.PAGE_OUTPUT_MEDIA_SIZE, dispName);
					// The custom entry is removed and the localized CMBCustomSize label is
					// appended instead. The custom size therefore appears under the app's own
					// label at the end of the list, matching what SelectedPageMediaSize returns
					// for it.
					if (name.Equals(Elp.Defines.CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
					{
						dispNames.Remove(dispName);
						dispNames.Add(EasyLayoutPrint.Properties.Resources.CMBCustomSize);
					}
				}
				return dispNames;
			}
		}

		/// <summary>
		/// 選択している用紙サイズ
		/// </summary>
		public string SelectedPageMediaSize
		{
			get
			{
				// The selection is read from PAGE_MEDIA_SIZE, while the list above comes from
				// PAGE_OUTPUT_MEDIA_SIZE. The custom option gets the same CMBCustomSize label in
				// both, so the selected item can be matched in the list.
				var dispName = this.mainModel.PrintSettingInfo.GetSelectedElementString(Elp.Defines.CPPTDefine.PAGE_MEDIA_SIZE);
				var name = Elp.Config.CpptOperations.GetNameFromDispName(this.mainModel.PrintSettingInfo.CPPT, Elp.Defines.CPPTDefine.PAGE_MEDIA_SIZE, dispName);
				if (name.Equals(Elp.Defines.CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
				{
					dispName = EasyLayoutPrint.Properties.Resources.CMBCustomSize;
				}
				return dispName;
			}
		}

		/// <summary>
		/// 用紙の向きリスト
		/// </summary>
		public List<string> PageOrientationList
		{
			get
			{
				// ToList hands the binding a new copy of the orientation list on every read.
				return this.mainModel.PrintSettingInfo.GetCapabilitiesCollectionString(Elp.Defines.CPPTDefine.PAGE_ORIENTATION).ToList();
			}
		}

		/// <summary>
		/// ポスター設定の行数
		/// </summary>
		public int PosterSplitRowCount
		{
			get
			{
				// The poster counts are stored on ELPInfo. When ELPInfo reports a change,
				// OnPropertyChanged raises PosterSplitRowCountChanged or
				// PosterSplitColumnCountChanged with the new value.
				return this.ELPInfo.PosterSplitRowCount;
			}
			set
			{
				this.ELPInfo.PosterSplitRowCount = value;
			}
		}

		/// <summary>ポスターの設定（列）の値</summary>
		public int PosterSplitColumnCount
		{
			get
			{
				return this.ELPInfo.PosterSplitColumnCount;
			}
			set
			{
				this.ELPInfo.PosterSplitColumnCount = value;
			}
		}

		/// <summary>ポスター设置可能数</summary>
		public EffectiveRange<int> PosterSplitCountRange { get; private set; }

		/// <summary>糊代の値</summary>
		public double GlueWidth
		{
			get
			{
				// When the mode uses gap quantities, this property stands for the gap instead of
				// the glue width. The same spin box then shows and edits GapQuantity, in the range
				// GlueWidthRange returns.
				if (this.UseGapQuantity)
				{
					return this.GapQuantity;
				}

				// The glue width is stored in pixels and converted to the display unit on each
				// read. For example, it shows a different number after the unit changes, with no
				// stored value rewritten.
				return Elp.Util.SizeUnitConvertUtil.ConvertFromPixel(this.ELPInfo.PixelGlueWidth, this.SizeUnitType);
			}
			set
			{
				// The setter follows the same switch as the getter, so a typed value always lands
				// in the store that is being displayed.
				if (this.UseGapQuantity)
				{
					this.GapQuantity = value;
					return;
				}

				// SetGlueWidth drops values outside GlueWidthRange without any error, leaving the
				// stored width as it was.
				this.SetGlueWidth(value);
			}
		}

		/// <summary>糊代入力範囲</summary>
		public EffectiveRange<double> GlueWidthRange
		{
			get
			{
				// Returns the gap range in gap mode, so range checks and the glue dialog see the
				// limits that belong to the value shown.
				if (this.UseGapQuantity)
				{
					return this.GapQuantityRange;
				}

				return this.glueWidthRange;
			}
			private set
			{
				// Stores only the glue range. A rebuilt gap range goes through GapQuantityRange,
				// which raises its own name only.
				this.glueWidthRange = value;
				this.NotifyPropertyChanged("GlueWidthRange");
			}
		}

		/// <summary>フチ幅の値</summary>
		public double Gutter
		{
			get
			{
				// Stored in pixels and shown in the current unit, like the other lengths here.
				return Elp.Util.SizeUnitConvertUtil.ConvertFromPixel(this.ELPInfo.PixelGutter, this.SizeUnitType);
			}
			set
			{
				// The range is checked here and again in SetGutter. Out-of-range input is dropped
				// and the stored gutter stays unchanged.
				if (this.GutterRange.IsInRange(value))
				{
					this.SetGutter(value);
				}
			}
		}

		/// <summary>フチ幅入力範囲</summary>
		public EffectiveRange<double> GutterRange
		{
			get
			{
				return this.gutterRange;
			}
			set
			{
				this.gutterRange = value;
				// Besides GutterRange, this also raises change notifications named Min and Max.
				NotifyPropertyChanged("GutterRange");
				NotifyPropertyChanged("Min");
				NotifyPropertyChanged("Max");
			}
		}

		/// <summary>用紙の横幅入力範囲</summary>
		public EffectiveRange<double> PaperWidthRange
		{
			get
			{
				return paperWidthRange;
			}
			private set
			{
				paperWidthRange = value;
				var max = Elp.Util.SizeUnitConvertUtil.ConvertToPixel(value.Max, SizeUnitType);
				var min = Elp.Util.SizeUnitConvertUtil.ConvertToPixel(value.Min, SizeUnitType);
				// ShowCustomSizeWindow hands this range to CustomPaperWindowViewModel, so it has
				// to be rebuilt after a unit change before that dialog opens; ChangeSizeUnitType
				// and ModeModelPropertyChanged do this.
				NotifyPropertyChanged("PaperWidthRange");
			}
		}

		/// <summary>用紙の縦幅入力範囲</summary>
		public EffectiveRange<double> PaperLengthRange
		{
			get
			{
				return paperLengthRange;
			}
			private set
			{
				paperLengthRange = value;
				var max = Elp.Util.SizeUnitConvertUtil.ConvertToPixel(value.Max, SizeUnitType);
				var min = Elp.Util.SizeUnitConvertUtil.ConvertToPixel(value.Min, SizeUnitType);
				NotifyPropertyChanged("PaperLengthRange");
			}
		}

		/// <summary>ページの最大範囲</summary>
		public System.Windows.Size PageMaxSize { get; private set; }

		/// <summary>間隔名ボタンに書かれる名前</summary>
		public string GlueWidthSpinBoxName
		{
			get
			{
				// The spin box label and tooltip follow UseGapQuantity, the same switch GlueWidth
				// and GlueWidthRange use.
				if (this.UseGapQuantity)
				{
					return EasyLayoutPrint.Properties.Resources.STFGapWidth;
				}
				return EasyLayoutPrint.Properties.Resources.STFGlue;
			}
		}

		/// <summary>間隔ツールチップのテキスト</summary>
		public string GlueWidthToolTip
		{
			get
			{
				if (this.UseGapQuantity)
				{
					return EasyLayoutPrint.Properties.Resources.TLTGapWidth;
				}
				return EasyLayoutPrint.Properties.Resources.TLTGlueWidth;
			}
		}

		/// <summary>間隔・余白量値</summary>
		public double GapQuantity
		{
			get
			{
				// Pixels converted to the current unit on each read. In gap mode OnPropertyChanged
				// raises GlueWidth, not GapQuantity, when this stored value changes.
				return Elp.Util.SizeUnitConvertUtil.ConvertFromPixel(this.ELPInfo.PixelGapQuantity, this.SizeUnitType);
			}
			set
			{
				// SetGapQuantity ignores values outside GapQuantityRange.
				this.SetGapQuantity(value);
			}
		}

		/// <summary>間隔・余白量入力範囲</summary>
		public EffectiveRange<double> GapQuantityRange
		{
			get
			{
				return this.gapQuantityRange;
			}
			private set
			{
				this.gapQuantityRange = value;
				NotifyPropertyChanged("GapQuantityRange");
			}
		}

		/// <summary>ポスター全体のsサイズ数値プロパティ</summary>
		public string PosterTotalSize
		{
			get
			{
				return this.posterTotalSize;
			}
			set
			{
				this.posterTotalSize = value;
				NotifyPropertyChanged("PosterTotalSize");
			}
		}

		/// <summary>単位</summary>
		public Elp.Util.SizeUnitTypes SizeUnitType
		{
			get
			{
				// Read live from OptionInfo on every access. Every conversion in this class
				// therefore uses the unit in effect at that moment, and no converted value is
				// cached.
				return this.mainModel.ConfigManagement.OptionInfo.ViewSizeUnit;
			}
		}

		/// <summary>単位の文字列</summary>
		public string SizeUnitTypeStr
		{
			get
			{
				return SizeUnitDefines.SIZE_UNIT_DIC[this.SizeUnitType];
			}
		}

		/// <summary>ELP設定オブジェクト</summary>
		public ELPSettingInfo ELPInfo
		{
			get
			{
				// Looked up through PrintSettingInfo on each access. The handlers are attached to
				// the instance present when ElpInfoPropertyChanged ran, so a replaced ELPInfo
				// needs that method called again.
				return this.mainModel.PrintSettingInfo.ELPInfo;
			}
		}

		/// <summary>
		/// 用紙サイズキャンセルフラグ
		/// </summary>
		public bool IsCancelMediaSizeChange { get; set; }

		#region コマンド

		/// <summary>用紙余白なしボタン押下のコマンド</summary>
		public ICommand PageBorderlessChangeCommand
		{
			get
			{
				// Each command is created on first access and the same instance is returned
				// afterwards. All the command properties below follow this pattern.
				if (this.pageBorderlessChangeCommand == null)
				{
					this.pageBorderlessChangeCommand = new DelegateCommand(this.OnPageBorderlessChanged);
				}
				return this.pageBorderlessChangeCommand;
			}
		}

		/// <summary>見切り線ボタン押下のコマンド</summary>
		public ICommand FrameBorderChangeCommand
		{
			get
			{
				if (this.frameBorderChangeCommand == null)
				{
					this.frameBorderChangeCommand = new DelegateCommand(this.OnFrameBorderChanged);
				}
				return this.frameBorderChangeCommand;
			}
		}

		/// <summary>袖ボタン押下のコマンド</summary>
		public ICommand GutterEdgeChangeCommand
		{
			get
			{
				if (this.gutterEdgeChangeCommand == null)
				{
					this.gutterEdgeChangeCommand = new DelegateCommand(this.OnGutterEdgeChanged);
				}
				return this.gutterEdgeChangeCommand;
			}
		}

		/// <summary>N枚面付け印刷のレイアウト設定変更ボタン押下のコマンド</summary>
		public ICommand Nin1ModeChangeCommand
		{
			get
			{
				if (this.nin1ModeChangeCommand == null)
				{
					this.nin1ModeChangeCommand = new DelegateCommand(this.OnNin1ModeChanged);
				}
				return this.nin1ModeChangeCommand;
			}
		}

		/// <summary>N枚面付け印刷のページ順設定変更ボタン押下のコマンド</summary>
		public ICommand Nin1PageOrderChangeCommand
		{
			get
			{
				if (this.nin1PageOrderChangeCommand == null)
				{
					this.nin1PageOrderChangeCommand = new DelegateCommand(this.OnNin1PageOrderChange);
				}
				return this.nin1PageOrderChangeCommand;
			}
		}

		/// <summary>N枚面付け印刷のページ囲み線設定変更ボタン押下のコマンド</summary>
		public ICommand Nin1FrameBorderChangeCommand
		{
			get
			{
				if (this.nin1FrameBorderChangeCommand == null)
				{
					this.nin1FrameBorderChangeCommand = new DelegateCommand(this.OnNin1FrameBorderChange);
				}
				return this.nin1FrameBorderChangeCommand;
			}
		}

		/// <summary>糊代変更ボタン押下時のコマンド</summary>
		public ICommand GlueWidthChangeButtonClickCommand
		{
			get
			{
				if (this.glueWidthChangeButtonClickCommand == null)
				{
					this.glueWidthChangeButtonClickCommand = new DelegateCommand(this.OnGlueWidthChangeButtonClick);
				}
				return this.glueWidthChangeButtonClickCommand;
			}
		}

		/// <summary>フチ幅変更ボタン押下時のコマンド</summary>
		public ICommand GutterChangeButtonClickCommand
		{
			get
			{
				if (this.gutterChangeButtonClickCommand == null)
				{
					this.gutterChangeButtonClickCommand = new DelegateCommand(this.OnGutterChangeButtonClick);
				}
				return this.gutterChangeButtonClickCommand;
			}
		}

		///<summary>ページの向き設定変更</summary>
		public ICommand PageOrientationChangeCommand
		{
			get
			{
				if (this.pageOrientationChangeCommand == null)
				{
					this.pageOrientationChangeCommand = new DelegateCommand(this.OnPageOrientationChange);
				}
				return this.pageOrientationChangeCommand;
			}
		}

		/// <summary>両面印刷の設定変更</summary>
		public ICommand DocumentDuplexChangeCommand
		{
			get
			{
				if (this.documentDuplexChangeCommand == null)
				{
					this.documentDuplexChangeCommand = new DelegateCommand(this.OnDocumentDuplexChange);
				}
				return this.documentDuplexChangeCommand;
			}
		}

		/// <summary>用紙サイズの設定変更</summary>
		public ICommand MediaSizeChangeCommand
		{
			get
			{
				if (this.mediaSizeChangeCommand == null)
				{
					this.mediaSizeChangeCommand = new DelegateCommand(this.OnMediaSizeChange);
				}
				return this.mediaSizeChangeCommand;
			}
		}

		/// <summary>用紙種類のメディアタイプの設定変更</summary>
		public ICommand MediaTypeChangeCommand
		{
			get
			{
				if (this.mediaTypeChangeCommand == null)
				{
					this.mediaTypeChangeCommand = new DelegateCommand(this.OnMediaTypeChange);
				}
				return this.mediaTypeChangeCommand;
			}
		}

		#endregion
		#region Public メソッド

		/// <summary>
		/// 現在の設定状態を作成
		/// </summary>
		/// <returns>現在の設定状態</returns>
		public IEnumerable<string> CreateCurrentSettings()
		{
			// Each entry joins a localized label with the current value. Enum selections appear as
			// their names, and Gutter and GlueWidth appear in the display unit followed by the
			// unit string. In gap mode the GlueWidth entry holds the gap quantity.
			var currentSettings = new List<string>(){
				EasyLayoutPrint.Properties.Resources.STFBorderless          + this.SelectedPageBorderless,
				EasyLayoutPrint.Properties.Resources.STFNin1Mode            + this.SelectedNin1Mode,
				EasyLayoutPrint.Properties.Resources.STFPageOrder           + this.SelectedNin1PageOrder,
				EasyLayoutPrint.Properties.Resources.STFNin1PageBorder      + this.SelectedNin1FrameBorder,
				EasyLayoutPrint.Properties.Resources.STFFrameBorder         + this.SelectedFrameBorder,
				EasyLayoutPrint.Properties.Resources.STFGutterEdge          + this.SelectedGutterEdge,
				EasyLayoutPrint.Properties.Resources.STFDuplex              + this.SelectedDuplex,
				EasyLayoutPrint.Properties.Resources.STFGutter              + this.Gutter + SizeUnitTypeStr,
				EasyLayoutPrint.Properties.Resources.STFSplitRow            + this.PosterSplitRowCount,
				EasyLayoutPrint.Properties.Resources.STFSplitColumn         + this.PosterSplitColumnCount,
				EasyLayoutPrint.Properties.Resources.STFGlueWidth           + this.GlueWidth + SizeUnitTypeStr
			};

			return currentSettings;
		}

		#endregion

		/// <summary>
		/// モードモデルのプロパティ監視
		/// </summary>
		public void ModeModelPropertyChanged()
		{
			// The handler is attached before IsTrimmingMode is cleared, so a notification raised
			// by that assignment already reaches DoTrimmingModeChanged and re-enables the
			// controls.
			this.mainModel.ModeModel.PropertyChanged += this.OnPropertyChanged;
			this.mainModel.ModeModel.IsTrimmingMode = false;
			// The paper ranges are rebuilt with the printer defaults as they stand now that a
			// ModeModel exists.
			this.PaperLengthRange = new EffectiveRange<double>(this.GetPaperLengthMinValue(), this.GetPaperLengthMaxValue());
			this.PaperWidthRange = new EffectiveRange<double>(this.GetPaperWidthMinValue(), this.GetPaperWidthMaxValue());
		}

		/// <summary>
		/// モードモデルのプロパティ監視削除
		/// </summary>
		public void RemoveModeModelPropertyChanged()
		{
			// ModeModel may be null here. In that case there is nothing to detach.
			if(this.mainModel.ModeModel == null)
			{
				return;
			}
			this.mainModel.ModeModel.PropertyChanged -= this.OnPropertyChanged;
		}
		/// <summary>
		/// ELPの設定アプリモデルのプロパティ監視
		/// </summary>
		public void ElpInfoPropertyChanged()
		{
			// Removing the handler before adding it keeps a repeated call from attaching it twice,
			// which would run every handler step twice per change.
			this.ELPInfo.PropertyChanged -= this.OnPropertyChanged;
			this.ELPInfo.PropertyChanged += this.OnPropertyChanged;
		}

		/// <summary>
		/// 編集エリアの項目の可視性を切り替え
		/// </summary>
		/// <param name="currentModeType"></param>
		public void UpdateEditAreaItemsVisibiity(Elp.ContentsVisibilities.Interfaces.IContentsVisibility currentModeType)
		{
			// A null mode leaves every visibility as it was. These auto-properties raise no change
			// notification when they are set.
			if (currentModeType != null)
			{
				// The borderless button appears only if the printer capabilities contain the
				// borderless feature and ModeModel reports borderless as enabled. Only then does
				// the mode's own visibility apply; otherwise it is Collapsed.
				this.BorderlessVisibility = Elp.Config.CpptOperations.IsExistFeature(this.mainModel.PrintSettingInfo.CPPT, Elp.Defines.CPPTDefine.PAGE_BORDERLESS) ? (this.mainModel.ModeModel.GetBorderlessEnabled() ? currentModeType.GetBorderlessVisibility() : Visibility.Collapsed) : Visibility.Collapsed;

				// The other items take the visibility reported by the current mode unchanged.
				this.FrameBorderVisibility = currentModeType.GetFrameBorderVisibility();
				this.GutterEdgeVisibility = currentModeType.GetGutterEdgeVisibility();
				this.GutterVisibility = currentModeType.GetGutterVisibility();
				this.PosterSplitCountVisibility = currentModeType.GetPosterSplitCountVisibility();
				this.GlueWidthVisibility = currentModeType.GetGlueWidthVisibility();
				this.TotalSizeVisibility = currentModeType.GetTotalSizeVisibility();
				this.TotalSizeSeparatorVisibility = currentModeType.GetTotalSizeSeparatorVisibility();
				this.Nin1ModeVisibility = currentModeType.GetNin1ModeVisibility();
				this.Nin1PageOrderVisibility = currentModeType.GetNin1PageOrderVisibility();
				this.Nin1FrameBorderVisibility = currentModeType.GetNin1FrameBorderVisibility();
				this.MediaVisibility = currentModeType.GetMediaVisibility();
				this.PaperSizeVisibility = currentModeType.GetPaperSizeVisibility();
				this.PageOrientationVisibility = currentModeType.GetPageOrientationVisibility();
				this.DuplexVisibility = currentModeType.GetDuplexVisibility();
			}
		}

		/// <summary>
		/// 編集ページViewModelからプロパティ変更の通知を受ける
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">SenderData</param>
		public void NotifyFromEditPagesViewModel(object sender, PropertyChangedEventArgs e)
		{
			// Edit page notifications take the same switch as the model notifications, so for
			// example a PixelGutter change from an edit page refreshes Gutter here.
			this.OnPropertyChanged(sender, e);
		}

		#region función

		/// <summary>
		/// Returns true without showing the dialog while an undo or redo is running, or while
		/// IsCancelMediaSizeChange is set. Otherwise it opens the custom size dialog modally and
		/// returns whether OK was clicked.
		/// </summary>
		public bool ShowCustomSizeWindow()
		{

			if (!this.mainModel.ModeModel.IsUndoRedo && !this.IsCancelMediaSizeChange)
			{

				var win = new CustomWidthWindow()
				{
					Owner = Application.Current.MainWindow
				};

				// The dialog receives the current paper ranges in the display unit, so it checks
				// its input against the same limits as this panel.
				var vm = new CustomPaperWindowViewModel(mainModel, this.PaperWidthRange, this.PaperLengthRange);
				win.DataContext = vm;
				win.ShowDialog();
				return vm.IsOkClicked;
			}
			return true;

		}



		/// <summary>
		///	プロパティ変更イベントハンドラーからの転送処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// One handler serves OptionInfo, ELPInfo, ModeModel and the forwarded edit page
			// notifications, so a property name is handled the same way whichever source raised
			// it. Names not listed fall through to the base handler only.
			switch (e.PropertyName)
			{
				case "IsTrimmingMode":
					this.DoTrimmingModeChanged();
					break;

				case "IsResizeProcessing":
					// Trimming, resize and drag each set IsControlEnabled from their own flag
					// alone, so the latest notification decides. For example, the end of a drag
					// re-enables the controls even while trimming mode is still on.
					this.IsControlEnabled = !this.mainModel.ModeModel.IsResizeProcessing;
					break;

				case "IsDragProcessing":
					this.IsControlEnabled = !this.mainModel.ModeModel.IsDragProcessing;
					break;

				case "ViewSizeUnit":
					this.ChangeSizeUnitType();
					break;

				// The pixel value changed in the store, so the converted Gutter binding is
				// refreshed.
				case "PixelGutter":
					this.NotifyPropertyChanged("Gutter");
					break;
				case "PosterSplitRowCount":
					// ELPInfo changes are turned into events carrying the new count.
					this.PosterSplitRowCountChanged?.Invoke(this, new IntEventArgs(this.PosterSplitRowCount));
					break;

				case "PosterSplitColumnCount":
					this.PosterSplitColumnCountChanged?.Invoke(this, new IntEventArgs(this.PosterSplitColumnCount));
					break;
				case "PixelGlueWidth":
					// The glue range is rebuilt before GlueWidth is raised, so bindings see the
					// new limits before the value.
					this.GlueWidthRange = GetGlueWidthRange();
					this.NotifyPropertyChanged("GlueWidth");
					break;
				case "PixelGapQuantity":
					this.GapQuantityRange = this.GetGapQuantityRange();
					// GlueWidth is raised, not GapQuantity, because in gap mode the panel shows
					// the gap through GlueWidth.
					this.NotifyPropertyChanged("GlueWidth");
					break;
				case "SelectedNin1PageOrder":
					// Raises CobPageOrder when the selected page order changes, so bindings read
					// the page order table again.
					this.NotifyPropertyChanged("CobPageOrder");
					break;
				case "SelectedNin1Mode":
					this.NotifyPropertyChanged("IsNin1Mode");
					this.NotifyPropertyChanged("CobPageOrder");
					break;

				case "MEDIA_TYPE_CHANGE":    //用紙の種類変更

					// The maximum glue width is half the shorter paper side, so a media change can
					// move the limit; the range is rebuilt before the lists are refreshed.
					this.GlueWidthRange = GetGlueWidthRange();
					this.NotifyPropertyChanged("PageMediaTypeDic");
					this.NotifyPropertyChanged("PageMediaSizeDic");
					this.NotifyPropertyChanged("SelectedPageMediaType");
					break;
				case "MEDIA_SIZE_CHANGE":    //用紙サイズ変更

					// A new paper size changes the glue limit. The same refresh as a media type
					// change follows, plus the selected size.
					this.GlueWidthRange = GetGlueWidthRange();
					this.NotifyPropertyChanged("PageMediaTypeDic");
					this.NotifyPropertyChanged("PageMediaSizeDic");
					this.NotifyPropertyChanged("SelectedPageMediaSize");
					break;

				case "PAGE_ORIENTATION_CHANGE": //ページの向き変更

					// In 2-in-1 layout the page order table depends on orientation, so it is
					// raised along with the selection.
					this.NotifyPropertyChanged("CobPageOrder");
					this.NotifyPropertyChanged("SelectedPageOrientation");
					break;

				case "PAGE_BORDERLESS_CHANGE":  //余白あり　余白なし

					// A borderless change can alter which media types and sizes the capabilities
					// offer, so both lists are refreshed.
					this.NotifyPropertyChanged("PageMediaTypeDic");
					this.NotifyPropertyChanged("PageMediaSizeDic");
					this.NotifyPropertyChanged("SelectedPageBorderless");
					this.NotifyPropertyChanged("IsBorderlessEnabled");
					break;

				case "DUPLEX_CHANGE"://	両面出力変更

					// A duplex change likewise refreshes the media lists, then IsDuplex, which is
					// derived from SelectedDuplex.
					this.NotifyPropertyChanged("PageMediaTypeDic");
					this.NotifyPropertyChanged("PageMediaSizeDic");
					this.NotifyPropertyChanged("SelectedDuplex");
					this.NotifyPropertyChanged("IsDuplex");
					this.NotifyPropertyChanged("IsDuplexEnabled");

					break;

				case "GUTTEREDGE_CHANGE":	//	袖切り替え

					this.NotifyPropertyChanged("SelectedGutterEdge");

					break;

			}

			// The base handler runs for every name, including those handled above.
			base.OnPropertyChanged(sender, e);
		}

		/// <summary>別長すべきリソースの解放
		/// </summary>
		/// <param name="disposing">「マネージオブジェクトの開放か、アンマネージコードの開放」</param>
		protected override void Dispose(bool disposing)
		{
			// A second Dispose call returns here without detaching anything.
			if (this.Disposed)
			{
				return;
			}

			if (disposing)
			{
				// Only the ELPInfo and OptionInfo handlers are detached here. The ModeModel
				// handler is removed only by RemoveModeModelPropertyChanged.
				this.ELPInfo.PropertyChanged -= this.OnPropertyChanged;
				this.mainModel.ConfigManagement.OptionInfo.PropertyChanged -= this.OnPropertyChanged;

			}
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>単位の変更</summary>
		private void ChangeSizeUnitType()
		{
			// A unit switch rewrites no stored value. It rebuilds each range in the new unit and
			// raises the converted values. For example, going from millimetres to inches moves the
			// gutter maximum from 30 to 1.18, and the range is set before Gutter is raised.
			this.NotifyPropertyChanged("SizeUnitType");
			this.NotifyPropertyChanged("SizeUnitTypeStr");
			//値の変更
			//フチ
			this.GutterRange = new EffectiveRange<double>(0, GetGutterMaxValue());
			this.NotifyPropertyChanged("Gutter");
			//糊代
			this.GlueWidthRange = GetGlueWidthRange();
			// Both glue and gap ranges are rebuilt, because GlueWidth may show either one.
			this.GapQuantityRange = GetGapQuantityRange();
			this.NotifyPropertyChanged("GlueWidth");
			this.PaperLengthRange = new EffectiveRange<double>(GetPaperLengthMinValue(), GetPaperLengthMaxValue());
			this.PaperWidthRange = new EffectiveRange<double>(GetPaperWidthMinValue(), GetPaperWidthMaxValue());
		}

		/// <summary>
		/// トリミングモード変更で呼び出す
		/// </summary>
		private void DoTrimmingModeChanged()
		{
			// Controls are disabled for as long as trimming mode is on.
			this.IsControlEnabled = !this.mainModel.ModeModel.IsTrimmingMode;
		}

		/// <summary>
		/// 用紙余白なしボタン押下時
		/// </summary>
		/// <param name="param"></param>
		private void OnPageBorderlessChanged(object param)
		{
			// A click on the already-selected item does nothing. Otherwise the event is raised
			// without writing the selection; the subscriber changes ModeModel, and
			// PAGE_BORDERLESS_CHANGE then refreshes the binding.
			if (param is KeyValuePair<Elp.Defines.Borderless, string> && SelectedPageBorderless.Equals(((KeyValuePair<Elp.Defines.Borderless, string>)param).Key))
			{
				return;
			}

			var borderlessPair = (KeyValuePair<Elp.Defines.Borderless, string>)param;
			this.PageBorderlessChanged?.Invoke(this, new IntEventArgs((int)borderlessPair.Key));
		}

		/// <summary>
		/// 見切り線ボタン押下時
		/// </summary>
		/// <param name="param"></param>
		private void OnFrameBorderChanged(object param)
		{
			// Unlike borderless, Nin1 and duplex, the frame border choice is written to ELPInfo
			// here before the event is raised.
			var frameBorderPair = (KeyValuePair<Elp.Defines.FrameBorder, string>)param;
			if (this.SelectedFrameBorder.Equals(frameBorderPair.Key))
			{
				return;
			}
			this.SelectedFrameBorder = frameBorderPair.Key;
			this.FrameBorderChanged?.Invoke(this, new IntEventArgs((int)frameBorderPair.Key));
		}

		/// <summary>
		/// 袖ボタン押下
		/// </summary>
		/// <param name="param"></param>
		private void OnGutterEdgeChanged(object param)
		{
			// The gutter edge, like the frame border, is stored here first, then announced.
			var gutterEdgePair = (KeyValuePair<Elp.Defines.GutterEdge, string>)param;
			if (this.SelectedGutterEdge.Equals(gutterEdgePair.Key))
			{
				return;
			}

			this.SelectedGutterEdge = gutterEdgePair.Key;
			this.GutterEdgeChanged?.Invoke(this, new IntEventArgs((int)gutterEdgePair.Key));
		}

		/// <summary>
		/// N枚面付け印刷のレイアウト設定変更ボタン押下時
		/// </summary>
		/// <param name="param"></param>
		private void OnNin1ModeChanged(object param)
		{
			// Only the event is raised here. The subscriber sets the layout, and the ELPInfo
			// notification then refreshes IsNin1Mode.
			if (param is KeyValuePair<Elp.Defines.Nin1Mode, string> && this.SelectedNin1Mode.Equals(((KeyValuePair<Elp.Defines.Nin1Mode, string>)param).Key))
			{
				return;
			}

			var nin1ModePair = (KeyValuePair<Elp.Defines.Nin1Mode, string>)param;
			this.Nin1ModeChanged?.Invoke(this, new IntEventArgs((int)nin1ModePair.Key));
		}

		/// <summary>
		/// N枚面付け印刷のページ順設定変更ボタン押下時
		/// </summary>
		/// <param name="param"></param>
		private void OnNin1PageOrderChange(object param)
		{
			// Parameters come from CobPageOrder, whose values are DisplayData, not strings, so the
			// pair type differs from the other commands.
			if (param is KeyValuePair<Elp.Defines.Nin1PageOrder, DisplayData> && this.SelectedNin1PageOrder.Equals(((KeyValuePair<Elp.Defines.Nin1PageOrder, DisplayData>)param).Key))
			{
				return;
			}

			var nin1PageOrderPair = (KeyValuePair<Elp.Defines.Nin1PageOrder, DisplayData>)param;
			this.Nin1PageOrderChanged?.Invoke(this, new IntEventArgs((int)nin1PageOrderPair.Key));
		}

		/// <summary>
		/// N枚面付け印刷のページ囲み線設定変更ボタン押下時
		/// </summary>
		/// <param name="param"></param>
		private void OnNin1FrameBorderChange(object param)
		{
			// Clicking the selected border style again is ignored; any other choice is only
			// announced.
			if (param is KeyValuePair<Elp.Defines.Nin1FrameBorder, string> && this.SelectedNin1FrameBorder.Equals(((KeyValuePair<Elp.Defines.Nin1FrameBorder, string>)param).Key))
			{
				return;
			}

			var nin1FrameBorderPair = (KeyValuePair<Elp.Defines.Nin1FrameBorder, string>)param;
			this.Nin1FrameBorderChanged?.Invoke(this, new IntEventArgs((int)nin1FrameBorderPair.Key));
		}

		/// <summary>
		/// 可変長引数の最大値を返す
		/// </summary>
		/// <param name="values">対象となる数値</param>
		/// <returns>対象に数値注の最大値</returns>
		public double GetMaxValue(params double[] values)
		{
			// No arguments give 0. Otherwise it scans for the largest value; for example (3, 5, 2,
			// 4) returns 5.
			if (values.Length == 0) return (0);
			double maxValue = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				maxValue = Math.Max(maxValue, values[i]);
			}
			return (maxValue);
		}

		#region 各項目の入力範囲取得

		/// <summary>
		/// 糊代の入力長さの取得
		/// </summary>
		/// <returns>入力範囲</returns>
		private EffectiveRange<double> GetGlueWidthRange()
		{
			// The glue range depends on the printer margins and the paper size in use, so it is
			// rebuilt whenever media, unit or glue values change.
			System.Windows.Thickness margin = this.mainModel.PrintSettingInfo.PrinterMargin;
			System.Windows.Size paperSize = this.mainModel.PrintSettingInfo.GetCurPaperSize(this.mainModel.PrintSettingInfo.CPPT);

			if (this.mainModel.ModeModel != null)
			{
				// When a ModeModel exists, its paper width and height replace the size read from
				// the capabilities.
				paperSize.Width = this.mainModel.ModeModel.PaperWidth;
				paperSize.Height = this.mainModel.ModeModel.PaperHeigth;
			}

			// The minimum is the largest of the four printer margins in the display unit, plus a
			// fixed extra: 0.39 in inches or 10 in millimetres. For example, a largest margin of 3
			// mm gives a minimum of 13 mm. Any other unit gets no extra.
			double min = Elp.Util.SizeUnitConvertUtil.ConvertFromPixel(GetMaxValue(margin.Top, margin.Bottom, margin.Left, margin.Right), this.SizeUnitType);
			switch (this.SizeUnitType)
			{
				case Elp.Util.SizeUnitTypes.Inch:
					min = min + 0.39;
					break;

				case Elp.Util.SizeUnitTypes.MM:
					min = min + 10;
					break;
			}
			// The maximum is half the shorter paper side. For example, 210 by 297 mm paper gives
			// 105 mm.
			double max = Elp.Util.SizeUnitConvertUtil.ConvertFromPixel(paperSize.Width.SafeLessThan(paperSize.Height) ? paperSize.Width : paperSize.Height, this.SizeUnitType) / PaperHalfDivisor;

			int accuracy = Elp.Util.SizeUnitConvertUtil.GetAccuracy(this.SizeUnitType);

			// The minimum is rounded up to the unit's precision so that the rounded minimum itself
			// passes IsInRange. The maximum is left unrounded.
			return new EffectiveRange<double>(min.ToRoundUp(accuracy), max);
		}

		/// <summary>
		/// 間隔・余白量の入力長さの取得
		/// </summary>
		/// <returns>入力範囲</returns>
		private EffectiveRange<double> GetGapQuantityRange()
		{
			// The gap range is fixed at 0 to 300000 micrometres, which is 0 to 300 mm. It does not
			// depend on paper or margins.
			double minMicrometer = 0;
			// NOTE１枚付け時のマージンは計算していない
			double maxMicrometer = 300000;

			double min = Elp.Util.SizeUnitConvertUtil.ConvertFromMicrometer(minMicrometer, this.SizeUnitType);
			double max = Elp.Util.SizeUnitConvertUtil.ConvertFromMicrometer(maxMicrometer, this.SizeUnitType);

			int accuracy = Elp.Util.SizeUnitConvertUtil.GetAccuracy(this.SizeUnitType);

			// The maximum is rounded down to the unit's precision. For example, 300 mm is about
			// 11.81 inches before rounding, and rounding down keeps the shown limit inside the
			// true one.
			return new EffectiveRange<double>(min, max.ToRoundDown(accuracy));
		}

		/// <summary>
		/// フチ幅の入力長さの所得
		/// </summary>
		/// <returns>入力範囲</returns>
		private double GetGutterMaxValue()
		{
			// The gutter maximum is fixed per unit, not taken from the paper. Any unit other than
			// inches or millimetres gives 0, so only 0 would be accepted.
			double max = 0;
			switch (this.SizeUnitType)
			{
				case Elp.Util.SizeUnitTypes.Inch:
					max = 1.18;
					break;

				case Elp.Util.SizeUnitTypes.MM:
					max = 30;
					break;

				default:
					max = 0;
					break;

			}

			return max;
		}

		/// <summary>
		/// 用紙選択で指定した用紙サイズ 幅
		/// </summary>
		/// <returns>入力範囲 </returns>
		private double GetPaperWidthMinValue()
		{
			// The paper limits come from the printer defaults in micrometres and are converted to
			// the display unit on each call.
			return Elp.Util.SizeUnitConvertUtil.ConvertFromMicrometer(this.mainModel.PrintSettingInfo.PrinterDefaultValues.PaperMinWidthMicrometer, this.SizeUnitType);
		}

		private double GetPaperWidthMaxValue()
		{
			return Elp.Util.SizeUnitConvertUtil.ConvertFromMicrometer(this.mainModel.PrintSettingInfo.PrinterDefaultValues.PaperMaxWidthMicrometer, this.SizeUnitType);
		}

		private double GetPaperWidthDefValue()
		{
			var mic = this.mainModel.PrintSettingInfo.PrinterDefaultValues.PaperDefWidthMicrometer;
			return Elp.Util.SizeUnitConvertUtil.ConvertFromMicrometer(mic, this.SizeUnitType);
		}

		private double GetPaperLengthMinValue()
		{
			return Elp.Util.SizeUnitConvertUtil.ConvertFromMicrometer(this.mainModel.PrintSettingInfo.PrinterDefaultValues.PaperMinLengthMicrometer, this.SizeUnitType);
		}

		private double GetPaperLengthMaxValue()
		{
			return Elp.Util.SizeUnitConvertUtil.ConvertFromMicrometer(this.mainModel.PrintSettingInfo.PrinterDefaultValues.PaperMaxLengthMicrometer, this.SizeUnitType);
		}

		private double GetPaperLengthDefValue()
		{
			double mic = this.mainModel.PrintSettingInfo.PrinterDefaultValues.PaperDefLengthMicrometer;
			return Elp.Util.SizeUnitConvertUtil.ConvertFromMicrometer(mic, this.SizeUnitType);
		}

		#endregion

		#region プロパティ 値設定アクセサ

		/// <summary>
		/// 糊代の値設定
		/// </summary>
		/// <param name="width">糊代の値</param>
		private void SetGlueWidth(double width)
		{
			// Values outside the current glue range are dropped without notice. An accepted value
			// is stored in pixels, and the store's own notification reaches OnPropertyChanged as
			// PixelGlueWidth.
			if (this.GlueWidthRange.IsInRange(width))
			{
				this.ELPInfo.PixelGlueWidth = Elp.Util.SizeUnitConvertUtil.ConvertToPixel(width, this.SizeUnitType);
				this.NotifyPropertyChanged("GlueWidth");
			}
		}

		/// <summary>
		/// 間隔・余白量の値設定
		/// </summary>
		/// <param name="gapQuantity">間隔・余白量値</param>
		private void SetGapQuantity(double gapQuantity)
		{
			if (this.GapQuantityRange.IsInRange(gapQuantity))
			{
				// Stored in pixels. GapQuantity is raised here, and GlueWidth follows through the
				// PixelGapQuantity case.
				this.ELPInfo.PixelGapQuantity = Elp.Util.SizeUnitConvertUtil.ConvertToPixel(gapQuantity, this.SizeUnitType);
				this.NotifyPropertyChanged("GapQuantity");
			}
		}

		/// <summary>
		/// フチ幅の値設定
		/// </summary>
		/// <param name="gutter">フチ幅の値</param>
		private void SetGutter(double gutter)
		{

			if (this.GutterRange.IsInRange(gutter))
			{
				// The same check as the Gutter setter. Only an in-range value is converted to
				// pixels and stored.
				this.ELPInfo.PixelGutter = Elp.Util.SizeUnitConvertUtil.ConvertToPixel(gutter, this.SizeUnitType);
				this.NotifyPropertyChanged("Gutter");
			}
		}

		#endregion

		#region コマンド押下時処理

		/// <summary>
		/// 糊代変更ボタン押下
		/// </summary>
		/// <param name="param"></param>
		private void OnGlueWidthChangeButtonClick(object param)
		{
			var win = new GlueWidthWindow()
			{
				Owner = Application.Current.MainWindow
			};

			// Both ranges are rebuilt before the dialog opens so it sees the current paper,
			// margins and unit. In gap mode GlueWidthRange passes the gap range to the dialog.
			this.GlueWidthRange = GetGlueWidthRange();
			this.GapQuantityRange = GetGapQuantityRange();

			var vm = new GlueWidthWindowViewModel(this.mainModel, this.GlueWidthRange);

			win.DataContext = vm;
			// The dialog is modal and works on mainModel directly. Its result reaches this panel
			// through the model's change notifications, not through a return value.
			win.ShowDialog();
		}

		/// <summary>
		/// フチ幅変更ボタン押下
		/// </summary>
		/// <param name="param"></param>

		private void OnGutterChangeButtonClick(object param)
		{
			var win = new GutterWindow()
			{
				Owner = Application.Current.MainWindow
			};
			// The gutter dialog gets the current range, which depends only on the unit.
			var vm = new GutterWindowViewModel(this.mainModel, this.GutterRange);
			win.DataContext = vm;
			win.ShowDialog();
		}

		/// <summary>
		/// ページの向き設定
		/// </summary>
		/// <param name="param">パラメータ</param>
		private void OnPageOrientationChange(object param)
		{
			// Anything other than a string is ignored. The orientation display string is passed on
			// unchanged.
			if (!(param is string))
			{
				return;
			}
			this.PageOrientationChanged?.Invoke(this, new StringEventArgs((string)param));
		}
		/// <summary>
		/// 両面印刷設定の設定変更
		/// </summary>
		/// <param name="param">パラメータ</param>
		private void OnDocumentDuplexChange(object param)
		{
			// A click on the current duplex value is ignored. Other values are announced without
			// writing SelectedDuplex; DUPLEX_CHANGE later refreshes the bindings.
			if (param is KeyValuePair<Elp.Defines.Duplex, string> && this.SelectedDuplex.Equals(((KeyValuePair<Elp.Defines.Duplex, string>)param).Key))
			{
				return;
			}

			var duplexPair = (KeyValuePair<Elp.Defines.Duplex, string>)param;
			this.DocumentDuplexChanged?.Invoke(this, new IntEventArgs((int)duplexPair.Key));
		}

		/// <summary>
		/// 用紙サイズ設定変更
		/// </summary>
		/// <param name="param">用紙サイズ</param>
		private void OnMediaSizeChange(object param)
		{
			// The media size display string is passed on as is, including the CMBCustomSize label
			// for the custom size.
			if (!(param is string))
			{
				return;
			}
			var mediaStr = (string)param;
			this.MediaSizeChanged?.Invoke(this, new StringEventArgs(mediaStr));
		}
		/// <summary>
		/// メディアタイプ設定事変更
		/// </summary>
		/// <param name="param">メディアタイプ</param>
		private void OnMediaTypeChange(object param)
		{
			// Non-string parameters are ignored. Otherwise the media type display string is
			// announced.
			if (!(param is string))
			{
				return;
			}
			var mediaStr = (string)param;
			this.MediaTypeChanged?.Invoke(this, new StringEventArgs(mediaStr));
		}
		#endregion
	}
}
