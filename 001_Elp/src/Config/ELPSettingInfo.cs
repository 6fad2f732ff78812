/*
 * Holds the tool's own layout choices as a bindable object that raises change notifications for UI
 * binding: poster split, glue and gap widths, gutter, duplex, N-in-1, frame borders, print guide,
 * preview order and custom paper size. The parameterless constructor sets the defaults and
 * converts the glue and gap widths from millimetres to pixels. The copy constructor duplicates a
 * source setting member by member. Instances are binary-serialized inside a favourite, and the
 * constructors do not run on load. OnDeserializing seeds the N-in-1 and glue choices, and fields
 * marked NonSerialized come back at their type defaults.
 */
using System;
using System.Runtime.Serialization;
using Elp.Util;
using Elp.Common;
using Elp.Defines;

namespace Elp.Config
{
    [Serializable()]
    public class ELPSettingInfo : BindableBase
    {
        /// <summary>
        /// The initializer runs only when a constructor runs; on deserialization the value comes
        /// from the stream.
        /// </summary>
        public bool IsPrintEmptyPage { get; set; } = true;

        /// <summary>
        /// ELP独自設定情報クラスのコンストラクタ
        /// </summary>
        public ELPSettingInfo()
        {
			// Property setters here raise notifications and the direct field writes below do not;
			// both reach the same state, because no binding can exist while the object is being
			// constructed.
			SelectedFrameBorder = FrameBorder.CobNo;
			SelectedGutterEdge = GutterEdge.CobLeft;
			SelectedDuplex = Defines.Duplex.CobOff;
            SelectedPreviewOrder = PreviewOrderType.ZOrder;
            selectedNin1Mode = Nin1Mode.CobOff;
            selectedNin1PageOrder = Nin1PageOrder.CobTL2R;
            selectedNin1FrameBorder = Nin1FrameBorder.CobOff;
            selectedGlue = Glue.CobOn;
            
            // 10 mm is converted to pixels through SizeUnitConvertUtil; glue and gap widths are
            // kept in pixels, not millimetres.
            this.pixelGlueWidth = SizeUnitConvertUtil.ConvertToPixel(10.0, SizeUnitTypes.Millimeter);
            this.pixelPaperWidth = 0;
            this.pixelPaperLength = 0;
			SelectedPrintGuide = PrintGuide.CobOff;
			// A new setting splits a poster into 2 rows by 2 columns, which is four sheets.
			this.PosterSplitRowCount = 2;
			this.PosterSplitColumnCount = 2;
			this.PosterTotalSizeWidth = 0.0;
			this.PosterTotalSizeHeight = 0.0;
            this.UseGapQuantity = false;
            // The gap width defaults to 15 mm in pixels, while UseGapQuantity starts as false.
            this.PixelGapQuantity = SizeUnitConvertUtil.ConvertToPixel(15.0, SizeUnitTypes.Millimeter);
            this.pixelgutter = 0.0;
            this.micrometerCustomWidth = 0.0;
            this.micrometerCustomLength = 0.0;
        }

        /// <summary>
        /// Copies from source through a mix of property setters and direct field writes, so only
        /// the property-assigned members raise notifications. Every copied value is an enum, number
        /// or bool, so the copy shares no mutable state with source. Source must be non-null.
        /// </summary>
        public ELPSettingInfo(ELPSettingInfo source)
        {
            this.PixelGlueWidth = source.PixelGlueWidth;
            this.PixelGutter = source.PixelGutter;
            this.PosterSplitRowCount = source.PosterSplitRowCount;
            this.PosterSplitColumnCount = source.PosterSplitColumnCount;
            this.PosterTotalSizeWidth = source.PosterTotalSizeWidth;
            this.PosterTotalSizeHeight = source.PosterTotalSizeHeight;
            this.SelectedFrameBorder = source.SelectedFrameBorder;
            this.SelectedGutterEdge = source.SelectedGutterEdge;
            this.SelectedDuplex = source.SelectedDuplex;
            this.SelectedPreviewOrder = source.SelectedPreviewOrder;
            this.SelectedPrintGuide = source.SelectedPrintGuide;
            this.selectedNin1Mode = source.selectedNin1Mode;
            this.selectedNin1PageOrder = source.selectedNin1PageOrder;
            this.selectedNin1FrameBorder = source.selectedNin1FrameBorder;
            this.selectedGlue = source.selectedGlue;
            this.pixelPaperWidth = source.pixelPaperWidth;
            this.pixelPaperLength = source.pixelPaperLength;
            this.pixelGapQuantity = source.pixelGapQuantity;
            this.micrometerCustomWidth = source.micrometerCustomWidth;
            this.micrometerCustomLength = source.micrometerCustomLength;
            this.IsPrintEmptyPage = source.IsPrintEmptyPage;
            this.UseGapQuantity = source.UseGapQuantity;

        }

		private PreviewOrderType selectedPreviewOrder;
        public PreviewOrderType SelectedPreviewOrder
        {
			get { return this.selectedPreviewOrder; }
			set
			{
				// Unlike several setters here, this one notifies only when the value actually
				// changes.
				if (this.selectedPreviewOrder != value)
				{
                    this.selectedPreviewOrder = value;
                    this.NotifyPropertyChanged("SelectedPreviewOrder");
				}
			}
		}

		private FrameBorder selectedFrameBorder;
        public FrameBorder SelectedFrameBorder
        {
			get { return this.selectedFrameBorder; }
			set 
            {
				// Notifies on every assignment, even when the value is unchanged.
				this.selectedFrameBorder = value;
				this.NotifyPropertyChanged("SelectedFrameBorder");
			}

		}

		private GutterEdge selectedGutterEdge;
        public GutterEdge SelectedGutterEdge
        {
			get { return this.selectedGutterEdge; }
			set 
            {
				this.selectedGutterEdge = value;
				this.NotifyPropertyChanged("SelectedGutterEdge");
			}
		}

		private Duplex selectedDuplex;
        public Duplex SelectedDuplex
        {
			get { return this.selectedDuplex; }
			set 
            {
				this.selectedDuplex = value;
				this.NotifyPropertyChanged("SelectedDuplex");
			}
		}

		private PrintGuide selectedPrintGuide;
        public PrintGuide SelectedPrintGuide
        {
			get { return this.selectedPrintGuide; }
			set 
            {
				this.selectedPrintGuide = value;
				this.NotifyPropertyChanged("SelectedPrintGuide");
			}
		}

		private double pixelGlueWidth;
        public double PixelGlueWidth
        {
			get { return pixelGlueWidth; }
			set
			{
				// This is an exact double comparison, so any difference, however small, counts as
				// a change.
				if (pixelGlueWidth != value)
				{
					pixelGlueWidth = value;
					this.NotifyPropertyChanged("PixelGlueWidth");
				}
			}
		}

		private double pixelgutter;
        public double PixelGutter
        {
            get { return this.pixelgutter; }
            // The gutter starts at 0 and notifies on each set, whether or not the value changed.
            set { this.pixelgutter = value; NotifyPropertyChanged("PixelGutter"); }
		}

		private int posterSplitRowCount;
        public int PosterSplitRowCount
        {
			get { return this.posterSplitRowCount; }
			set
			{
				// The value is stored as given, with no range check on the row count.
				this.posterSplitRowCount = value;
				this.NotifyPropertyChanged("PosterSplitRowCount");
			}
		}

		private int posterSplitColumnCount;
        public int PosterSplitColumnCount
        {
			get { return this.posterSplitColumnCount; }
			set
			{
				this.posterSplitColumnCount = value;
				this.NotifyPropertyChanged("PosterSplitColumnCount");
			}
		}

		private double posterTotalSizeWidth;
        public double PosterTotalSizeWidth
        {
			// This property raises no change notification, so bound views do not refresh when it
			// is set; the constructor starts both totals at 0.
			get { return this.posterTotalSizeWidth; }
			set { this.posterTotalSizeWidth = value; }
		}


		private double posterTotalSizeHeight;
        public double PosterTotalSizeHeight
        {
			get { return this.posterTotalSizeHeight; }
			set { this.posterTotalSizeHeight = value; }
		}

        /// <summary>
        /// Nin1モード
        /// </summary>
        private Nin1Mode selectedNin1Mode;
        public Nin1Mode SelectedNin1Mode
        {
            get { return this.selectedNin1Mode; }
            set
            {
                this.selectedNin1Mode = value;
                this.NotifyPropertyChanged("SelectedNin1Mode");
            }
        }

        /// <summary>
        /// Nin1ページ順番
        /// </summary>
        private Nin1PageOrder selectedNin1PageOrder;
        public Nin1PageOrder SelectedNin1PageOrder
        {
            get { return this.selectedNin1PageOrder; }
            set
            {
                this.selectedNin1PageOrder = value;
                this.NotifyPropertyChanged("SelectedNin1PageOrder");
            }
        }

        /// <summary>
        /// Nin1ページ枠線印刷
        /// </summary>
        private Nin1FrameBorder selectedNin1FrameBorder;
        public Nin1FrameBorder SelectedNin1FrameBorder
        {
            get { return this.selectedNin1FrameBorder; }
            set
            {
                this.selectedNin1FrameBorder = value;
                this.NotifyPropertyChanged("SelectedNin1FrameBorder");
            }
        }

        /// <summary>
        /// 重ね継ぎ
        /// </summary>
        private Glue selectedGlue;
        public Glue SelectedGlue
        {
            get { return this.selectedGlue; }
            set
            {
                this.selectedGlue = value;
                this.NotifyPropertyChanged("SelectedGlue");
            }
        }

        /// <summary>
        /// 印刷範囲
        /// </summary>
        [NonSerialized]
        private PrintRangeTypes printRange;
        /// <summary>
        /// The backing field is excluded from serialization, so a loaded setting holds the enum's
        /// default here until something sets it.
        /// </summary>
        public PrintRangeTypes PrintRange
        {
            get { return this.printRange; }
            set
            {
                this.printRange = value;
                this.NotifyPropertyChanged("PrintRange");
            }
        }

        /// <summary>
        /// 印刷範囲文字列
        /// </summary>
        [NonSerialized]
        private string printRangeText;
        /// <summary>
        /// The range text is stored without notification and, like PrintRange, is not serialized,
        /// so it is null after a load.
        /// </summary>
        public string PrintRangeText
        {
            get { return this.printRangeText; }
            set
            {
                this.printRangeText = value;
            }
        }

        /// <summary>
        /// 重ね代を使用するフラグ
        /// </summary>
        [NonSerialized]
        private bool useGapQuantity;
        /// <summary>
        /// Not serialized: after a load, gap use is always off even if it was on when saved, while
        /// PixelGapQuantity itself is restored.
        /// </summary>
        public bool UseGapQuantity
        {
            get { return useGapQuantity; }
            set
            {
                if (this.useGapQuantity != value)
                {
                    useGapQuantity = value;
                    this.NotifyPropertyChanged("UseGapQuantity");
                }
            }
        }

        /// <summary>
        /// 重ね代
        /// </summary>
        private double pixelGapQuantity;
        public double PixelGapQuantity
        {
            get { return pixelGapQuantity; }
            set
            {
                if (pixelGapQuantity != value)
                {
                    pixelGapQuantity = value;
                    this.NotifyPropertyChanged("PixelGapQuantity");
                }
            }
        }

        /// <summary>
        /// カスタム用紙サイズ 幅
        /// </summary>
        private double micrometerCustomWidth;
        public double MicrometerCustomWidth
        {
            get { return micrometerCustomWidth; }
            set
            {
                if (micrometerCustomWidth != value)
                {
                    micrometerCustomWidth = value;
                    this.NotifyPropertyChanged("MicrometerCustomWidth");
                }
            }
        }

        /// <summary>
        /// カスタム用紙サイズ 長さ
        /// </summary>
        private double micrometerCustomLength;
        public double MicrometerCustomLength
        {
            get { return micrometerCustomLength; }
            set
            {
                if (micrometerCustomLength != value)
                {
                    micrometerCustomLength = value;
                    this.NotifyPropertyChanged("MicrometerCustomLength");
                }
            }
        }

        /// <summary>
        /// These two fields are set only by the constructors and are not exposed through any
        /// property in this class.
        /// </summary>
        private double pixelPaperWidth;
        private double pixelPaperLength;

        /// <summary>
        /// The constructor is skipped during deserialization, and this runs before the stream's
        /// values are applied. It gives these four fields the same defaults the constructor uses,
        /// and any values present in the stream then overwrite them.
        /// </summary>
        [OnDeserializing()]
        private void OnDeserializing(StreamingContext sc)
        {
            this.selectedNin1Mode = Nin1Mode.CobOff;
            this.selectedNin1PageOrder = Nin1PageOrder.CobTL2R;
            this.selectedNin1FrameBorder = Nin1FrameBorder.CobOff;
            this.selectedGlue = Glue.CobOn;
        }
    }
}
