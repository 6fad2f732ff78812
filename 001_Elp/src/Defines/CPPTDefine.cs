/*
 * Gathers the fixed names and limits that printer-setting code uses: paper size bounds in
 * micrometres, feature names such as PageMediaSize or JobDuplexAllDocumentsContiguously, the
 * option and property names found under those features, and the names of change notices. Many of
 * the names match Print Schema keywords as used in System.Printing print tickets, and some are
 * specific to this printer family. Two dictionaries turn a GutterEdge into a binding option name,
 * one for portrait and one for landscape, and SETTINGCPPTLIST groups the features the editor sets.
 * All fields are static and are filled once, in the order written, when the class initializes.
 */
using Elp.Defines;
using System.Collections.Generic;

namespace Elp.Defines
{
    /// <summary>
    /// 独自IPP拡張属性
    /// </summary>
    public class CPPTDefine
    {
        /// <summary>用紙サイズ(横:最大)</summary>
        public const int PAPER_MAX_WIDTH_MICROMETER = 432000;
        /// <summary>
        /// Widths are in micrometres, so the allowed range runs from 89 mm (89000) up to 432 mm
        /// (432000); divide by 1000 to get millimetres.
        /// </summary>
        public const int PAPER_MIN_WIDTH_MICROMETER = 89000;
        /// <summary>
        /// The 210 mm default width lies inside that range. Together with the 297 mm default length
        /// it gives the 210 × 297 mm A4 sheet named by DEFAULT_DEFAULT_MEDIA_SIZE.
        /// </summary>
        public const int PAPER_DEFAULT_WIDTH_MICROMETER = 210000;
        /// <summary>用紙サイズ(縦:最大)</summary>
        public const int PAPER_MAX_LENGTH_MICROMETER = 1200000;
        /// <summary>
        /// Lengths share the 89 mm minimum with widths but reach 1200 mm, far past the 432 mm width
        /// limit, so length and width each need their own check.
        /// </summary>
        public const int PAPER_MIN_LENGTH_MICROMETER = 89000;
        public const int PAPER_DEFAULT_LENGTH_MICROMETER = 297000;
        /// <summary>
        /// 3000 micrometres is 3 mm.
        /// </summary>
        public const int DEFAULT_MARGIN_THREE_MICROMETER = 3000;

        /// <summary>既定のメディアタイプ</summary>
        public static readonly string DEFAULT_DEFAULT_MEDIA_TYPE = "PhotoPaperPlusGlossy2";
        /// <summary>既定のメディアサイズ</summary>
        public static readonly string DEFAULT_DEFAULT_MEDIA_SIZE = "A4";
        /// <summary>Vivid</summary>
        public static readonly string DEFAULT_VIVID_DOCUMENT_MODE = "PrinterDefault";

        /// <summary>未設定</summary>
        public static readonly string UNSET_VALUE_NAME = "Unknown";

        /// <summary>用紙サイズ</summary>
        public static readonly string PAGE_MEDIA_SIZE = "PageMediaSize";
        /// <summary>用紙サイズ(仕上がり)</summary>
        public static readonly string PAGE_OUTPUT_MEDIA_SIZE = "PageOutputMediaSize";
        /// <summary>用紙サイズ-幅</summary>
        public static readonly string PAGE_MEDIA_SIZE_WIDTH = "PageMediaSizeMediaSizeWidth";
        /// <summary>用紙サイズ-高さ</summary>
        public static readonly string PAGE_MEDIA_SIZE_HEIGHT = "PageMediaSizeMediaSizeHeight";

        /// <summary>Vivid ドキュメントモード</summary>
        public static readonly string PAGE_VIVID_DOCUMENT_MODE = "PageVIVIDDocumentMode";

        public static readonly string OPTION_NAME_CUSTOM_MEDIA_SIZE = "CustomMediaSize";

        /// <summary>メディアタイプ</summary>
        public static readonly string PAGE_MEDIA_TYPE = "PageMediaType";
        /// <summary>
        /// These are two fixed options of PAGE_MEDIA_TYPE; neither one equals the default type
        /// DEFAULT_DEFAULT_MEDIA_TYPE.
        /// </summary>
        public static readonly string PAGE_MEDIA_TYPE_AUTO = "AutoUsePrinterSettings";
        public static readonly string PAGE_MEDIA_TYPE_PLAIN = "Plain";

        /// <summary>印刷品位</summary>
        public static readonly string PAGE_OUTPUT_COLOR = "PageOutputColor";
        public static readonly string PAGE_OUTPUT_COLOR_DETAIL = "PageOutputColorDetail";

        /// <summary>ページ方向</summary>
        public static readonly string PAGE_ORIENTATION = "PageOrientation";

        /// <summary>ページ部数</summary>
        public static readonly string JOB_COPIES_ALL_DOCUMENTS = "JobCopiesAllDocuments";

        /// <summary>ロールペーパー</summary>
        /// <remarks>印刷方法</remarks>
        public static readonly string JOB_ROLLPAPER_WIDTH = "JobRollWidth";
        /// <summary>
        /// These property names stand alone. The combined names such as PAGE_MEDIA_SIZE_WIDTH
        /// contain PROP_SIZE_WIDTH, not PROP_WIDTH.
        /// </summary>
        public static readonly string PROP_MAX_VALUE = "MaxValue";
        public static readonly string PROP_MIN_VALUE = "MinValue";
        public static readonly string PROP_VALUE = "Value";
        public static readonly string PROP_DEF_VALUE = "DefaultValue";
        public static readonly string PROP_WIDTH = "Width";
        public static readonly string PROP_HEIGHT = "Height";
        /// <summary>
        /// Each combined name above is a feature name followed by one of these: PAGE_MEDIA_SIZE
        /// plus PROP_SIZE_WIDTH spells PAGE_MEDIA_SIZE_WIDTH, "PageMediaSizeMediaSizeWidth". The
        /// combined literals are written out in full, so renaming one part means changing the
        /// matching combined literal by hand.
        /// </summary>
        public static readonly string PROP_SIZE_WIDTH = "MediaSizeWidth";
        public static readonly string PROP_SIZE_HEIGHT = "MediaSizeHeight";

        /// <summary>印刷品位</summary>
        /// <remarks>印刷方法(詳細)</remarks>
        public static readonly string PAGE_OUTPUT_QUALITY = "PageOutputQuality"; //PropertyCollection
        public static readonly string JOB_INPUT_BIN = "JobInputBin"; //SelectOption
        public static readonly string PAGE_BORDERLESS = "PageBorderless"; //SelectOption
        public static readonly string BORDERLESS_PRINT_AREA = "BorderlessPrintArea"; //Int

        /// <summary>OPTION_NAME COLOR</summary>
        public static readonly string PAGE_COLORMODE_OPTION_NAME_COLOR = "Color";
        /// <summary>OPTION_NAME MONO</summary>
        public static readonly string PAGE_COLORMODE_OPTION_NAME_MONO = "Monochrome";
        /// <summary>OPTION_NAME P</summary>
        public static readonly string PAGE_ORIENTATION_OPTION_NAME_P = "Portrait";
        /// <summary>OPTION_NAME L</summary>
        public static readonly string PAGE_ORIENTATION_OPTION_NAME_L = "Landscape";
        /// <summary>プロパティ名称　印刷可能サイズ１</summary>
        public static readonly string PAGEIMAGEABLE_SIZE = "PageImageableSize";
        /// <summary>プロパティ名称 IMAGEABLE_AREA</summary>
        public static readonly string IMAGEABLE_AREA = "ImageableArea";
        /// <summary>プロパティ名称　印刷可能サイズ-幅</summary>
        public static readonly string IMAGEABLE_SIZE_WIDTH = "ImageableSizeWidth";
        /// <summary>プロパティ名称　印刷可能サイズ-高さ</summary>
        public static readonly string IMAGEABLE_SIZE_HEIGHT = "ImageableSizeHeight";
        /// <summary>プロパティ名称　原点オフセットＸ</summary>
        public static readonly string ORIGIN_WIDTH = "OriginWidth";
        /// <summary>プロパティ名称　原点オフセットＹ</summary>
        public static readonly string ORIGIN_HEIGHT = "OriginHeight";
        /// <summary>プロパティ名称　印刷可能サイズ幅１</summary>
        public static readonly string EXTENT_WIDTH = "ExtentWidth";
        /// <summary>プロパティ名称　印刷可能サイズ高１</summary>
        public static readonly string EXTENT_HEIGHT = "ExtentHeight";
        /// <summary>印刷品位 ユーザー設定</summary>
        public static readonly string QUALITY_USER_SETTING = "Custom";
        // ELP固有
        public static readonly string INPUTBIN_CUTPAPER = "Manual";
        /// <summary>印刷品質 カンマ区切り優先順位 要素追加すると位置が固定になる</summary>
        public static readonly string QUALITY_NORMAL = "Normal";
        public static readonly string QUALITY_DRAFT = "Draft";
        public static readonly string QUALITY_HIGH = "High";
        /// <summary>
        /// Static readonly fields are set in the order they are written, so this list must stay
        /// below the three quality names; moved above them, it would hold three nulls. Index 0 is
        /// Normal, 1 is Draft and 2 is High. readonly fixes only the reference, so Add or Remove
        /// changes the list for every caller.
        /// </summary>
        public static readonly List<string> QUALITY_MODE_ORDER = new List<string> { QUALITY_NORMAL, QUALITY_DRAFT, QUALITY_HIGH };


        /// <summary>機能あり判定の値</summary>
        public static readonly int OPTION_BORDERLESSSUPPORTED = 1;
        /// <summary>OPTION_NAME</summary>
        public static readonly string OPTION_NAME_BORDERLESS_ON = "Borderless";
        /// <summary>
        /// This has the same text as OPTION_NAME_PAGE_SCALING_OFF, and a plain string compare
        /// cannot tell the two apart. Which one applies depends on the feature the value was read
        /// from.
        /// </summary>
        public static readonly string OPTION_NAME_BORDERLESS_OFF = "None";
        public static readonly string OPTION_NAME_BORDERLESS = "BorderlessPrinting";
        public static readonly string BORDERLESS_SUPPORTED = "Supported";
        /// <summary>ボーダレスプロパティ　X</summary>
        public static readonly string PROP_OFFSET_X = "OffsetX";
        /// <summary>ボーダレスプロパティ　Y</summary>
        public static readonly string PROP_OFFSET_Y = "OffsetY";
        /// <summary>拡大縮小印刷</summary>
        public static readonly string PAGE_SCALING = "PageScaling";
        /// <summary>拡大縮小印刷　OFF</summary>
        public static readonly string OPTION_NAME_PAGE_SCALING_OFF = "None";
        /// <summary>同一サイズボーダレス印刷</summary>
        public static readonly string ACTUAL_SIZE_BORDERLESS = "ActualSizeBorderless";
        /// <summary>印刷解像度取得属性名</summary>
        public static readonly string PAGE_OUTPUT_IMAGEABLE_PIXEL_SIZE = "PageOutputImageablePixelSize";
        /// <summary>印刷可能幅</summary>
        public static readonly string IMAGEABLE_PIXEL_SIZE_WIDTH = "ImageablePixelSizeWidth";
        /// <summary>印刷可能高さ</summary>
        public static readonly string IMAGEABLE_PIXEL_SIZE_HEIGHT = "ImageablePixelSizeHeight";
        public static readonly string PAGE_RESOLUTION = "PageResolution";
        public static readonly string RESOLUTION_X = "ResolutionX";
        public static readonly string RESOLUTION_Y = "ResolutionY";
        /// <summary>
        /// This is spelled as PAGE_OUTPUT_MEDIA_SIZE followed by PROP_SIZE_HEIGHT, the same pattern
        /// as PAGE_MEDIA_SIZE_HEIGHT, and must stay in step with both parts.
        /// </summary>
        public static readonly string PAGE_OUTPUT_MEDIA_SIZE_HEIGHT = "PageOutputMediaSizeMediaSizeHeight";
        public static readonly string PAGE_OUTPUT_MEDIA_SIZE_WIDTH = "PageOutputMediaSizeMediaSizeWidth";

        /// <summary>両面部数</summary>
        /// <remarks>ページ設定</remarks>
        public static readonly string DUPLEX_ALL_DOCUMENTS = "JobDuplexAllDocumentsContiguously";
        /// <summary>
        /// DUPLEX_MODE_PROPERTY_STATE is a property name and DUPLEX_MODE_PROPERTY_STATE_DISABLE is
        /// one of its values; both are separate from the DUPLEX_MODE_AUTOMATIC option.
        /// </summary>
        public static readonly string DUPLEX_MODE = "JobDuplexMode";
        public static readonly string DUPLEX_MODE_AUTOMATIC = "Automatic";
        public static readonly string DUPLEX_MODE_PROPERTY_STATE = "State";
        public static readonly string DUPLEX_MODE_PROPERTY_STATE_DISABLE = "Disable";
        /// <summary>片面印刷</summary>
        public static readonly string DUPLEX_ALL_DOCUMENTS_ONESIDED = "OneSided";
        /// <summary>両面印刷 長辺とじ</summary>
        public static readonly string DUPLEX_ALL_DOCUMENTS_TWOSIDED_LONG = "TwoSidedLongEdge";
        /// <summary>両面印刷 短辺とじ</summary>
        public static readonly string DUPLEX_ALL_DOCUMENTS_TWOSIDED_SHORT = "TwoSidedShortEdge";

        /// <summary>19.4 とじ方向</summary>
        public static readonly string BIND_ALL_DOCUMENTS = "JobBindAllDocuments";
        /// <remarks>OPTION_NAME PORTRAIT TOP</remarks>
        public static readonly string OPTION_NAME_LONGEDGE_LEFT_TOP = "Longside_Left_or_Top";
        /// <remarks>OPTION_NAME PORTRAIT BOTTOM</remarks>
        public static readonly string OPTION_NAME_LONGEDGE_RIGHT_BOTTOM = "Longside_Right_or_Bottom";
        /// <remarks>OPTION_NAME LANDSCAPE LEFT</remarks>
        public static readonly string OPTION_NAME_SHORTEDGE_LEFT_TOP = "Shortside_Left_or_Top";
        /// <remarks>OPTION_NAME LANDSCAPE RIGHT</remarks>
        public static readonly string OPTION_NAME_SHORTEDGE_RIGHT_BOTTOMT = "Shortside_Right_or_Bottom";
        /// <remarks>とじ方向</remarks>
        public static readonly string OPTION_NAME_LONGEDGE = "Long";
        /// <summary>
        /// In the portrait map, a gutter on the left or right lies along the long side and gets a
        /// Longside option, while top or bottom gets a Shortside option; for example, CobTop gives
        /// "Shortside_Left_or_Top". Only these four edges are keys, so the indexer throws
        /// KeyNotFoundException for any other GutterEdge value. The option names must be declared
        /// above this map, or static initialization order would store nulls.
        /// </summary>
        public static readonly Dictionary<GutterEdge, string> BIND_ALL_DOCUMENTS_PORTRAIT = new Dictionary<GutterEdge, string> { 
            { GutterEdge.CobLeft, OPTION_NAME_LONGEDGE_LEFT_TOP }, 
            { GutterEdge.CobRight, OPTION_NAME_LONGEDGE_RIGHT_BOTTOM }, 
            { GutterEdge.CobTop, OPTION_NAME_SHORTEDGE_LEFT_TOP },
            { GutterEdge.CobBottom, OPTION_NAME_SHORTEDGE_RIGHT_BOTTOMT },
        };
        /// <summary>
        /// Landscape swaps the two groups, because a quarter turn makes the left and right sides
        /// short. CobLeft gives "Shortside_Left_or_Top" here but "Longside_Left_or_Top" in the
        /// portrait map, and CobTop goes the other way.
        /// </summary>
        public static readonly Dictionary<GutterEdge, string> BIND_ALL_DOCUMENTS_LANDSCAPE = new Dictionary<GutterEdge, string> { 
            { GutterEdge.CobLeft, OPTION_NAME_SHORTEDGE_LEFT_TOP }, 
            { GutterEdge.CobRight, OPTION_NAME_SHORTEDGE_RIGHT_BOTTOMT }, 
            { GutterEdge.CobTop, OPTION_NAME_LONGEDGE_LEFT_TOP },
            { GutterEdge.CobBottom, OPTION_NAME_LONGEDGE_RIGHT_BOTTOM },
        };
        /// <summary>
        /// This gutter feature name is kept apart from BIND_ALL_DOCUMENTS, whose option value comes
        /// from the two maps above.
        /// </summary>
        public static readonly string BIND_ALL_DOCUMENTS_GUTTER = "JobBindAllDocumentsGutter";

        public static readonly string DOCUMENT_COLLATE = "DocumentCollate";

        /// <summary>印刷方法が変わったとき</summary>
        public static readonly string MEDIA_TYPE_CHANGE = "MediaTypeChange";
        /// <summary>用紙サイズが変わったとき</summary>
        public static readonly string MEDIA_SIZE_CHANGE = "MediaSizeChange";
        /// <summary>ページ方向が変わったとき</summary>
        public static readonly string PAGE_ORIENTATION_CHANGE = "PageOrientationChange";
        /// <summary>フチなし設定が変わったとき</summary>
        public static readonly string PAGE_BORDERLESS_CHANGE = "PageBorderlessChange";
        /// <summary>両面設定が変わったとき</summary>
        public static readonly string DUPLEX_CHANGE = "DuplexChange";
        /// <summary>とじ方向が変わったとき</summary>
        public static readonly string GUTTEREDGE_CHANGE = "GutteredgeChange";
        /// <summary>とじしろが変わったとき</summary>
        public static readonly string GUTTER_CHANGE = "GutterChange";

        /// <summary>設定可能なプロパティ設定</summary>
        public static readonly List<string> SETTINGCPPTLIST = new List<string>() { 
            PAGE_ORIENTATION, 
            DUPLEX_ALL_DOCUMENTS,
            BIND_ALL_DOCUMENTS,
            PAGE_MEDIA_SIZE,
            PAGE_BORDERLESS,
            PAGE_MEDIA_TYPE,
        };

        /// <summary>設定を行わないプロパティ設定</summary>
        public static readonly bool PC_COMMIT_NOT_EXEC = false;
    }
}
