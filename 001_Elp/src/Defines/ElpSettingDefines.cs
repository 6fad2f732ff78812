/*
 * Choices of the edit settings (ELPSettingInfo): duplex, gutter, frame border, glue, guide,
 * borderless, n-in-1, preview order, print range and border line. Each is saved by name.
 * Second spellings used by the views are aliases of the same value.
 */
namespace Elp.Defines
{
    /// <summary>
    /// 両面
    /// </summary>
    public enum Duplex
    {
        /// <summary>
        /// Aliases share one value, so Enum.Parse accepts any of these names, but turning a value
        /// back into text may give any name that shares it; comparing names instead of values can
        /// therefore miss a match.
        /// </summary>
        CobOff = 0,
        CobOneSided = CobOff,
        OFF = CobOff,
        Simplex = CobOff,
        SingleSide = CobOff,
        CobOn = 1,
        CobTwoSided = CobOn,
        Twosided = CobOn,
        ON = CobOn,
    }

    /// <summary>
    /// とじしろ位置
    /// </summary>
    public enum GutterEdge
    {
        /// <summary>
        /// Members without an explicit value count up from 0, CobLeft 0 to CobBottom 3; the aliases
        /// reuse those values and add no new numbers.
        /// </summary>
        CobLeft,
        CobRight,
        CobTop,
        CobBottom,
        LEFT = CobLeft,
        RIGHT = CobRight,
        TOP = CobTop,
        BOTTOM = CobBottom,
    }

    /// <summary>
    /// 枠線
    /// </summary>
    public enum FrameBorder
    {
        /// <summary>
        /// CobNo is 0, CobSobSolidLine 1, CobDottedBorderLine 2 and CobCutMark 3; Normal, Dotted
        /// and CutMark stand for 1, 2 and 3.
        /// </summary>
        CobNo,
        CobSobSolidLine,
        CobDottedBorderLine,
        CobCutMark,
        OFF = CobNo,
        Normal = CobSobSolidLine,
        Dotted = CobDottedBorderLine,
        CutMark = CobCutMark,
    }

    /// <summary>
    /// のりしろ
    /// </summary>
    public enum Glue
    {
        CobOff = 0,
        OFF = CobOff,
        CobOn = 1,
        ON = CobOn,
        Normal = CobOn,
    }

    /// <summary>
    /// ガイド印刷
    /// </summary>
    public enum PrintGuide
    {
        CobOff = 0,
        OFF = CobOff,
        CobOn = 1,
        ON = CobOn,
        Print = CobOn,
    }

    /// <summary>
    /// フチなし
    /// </summary>
    public enum Borderless
    {
        /// <summary>
        /// Margin is 0, and Borderless, the member sharing the enum's name, is 1.
        /// </summary>
        CobOff = 0,
        OFF = CobOff,
        Margin = CobOff,
        CobOn = 1,
        ON = CobOn,
        Borderless = CobOn,
    }

    /// <summary>
    /// 紙節約
    /// </summary>
    public enum PaperSaving
    {
        /// <summary>
        /// The only enum here without aliases, valued 0 and 1.
        /// </summary>
        OFF = 0,
        ON = 1,
    }

    /// <summary>
    /// Nin1 枠線
    /// </summary>
    public enum Nin1FrameBorder
    {
        CobOff = 0,
        OFF = CobOff,
        CobOn = 1,
        NORMAL = CobOn,
    }

    /// <summary>
    /// Nin1 モード
    /// </summary>
    public enum Nin1Mode
    {
        /// <summary>
        /// Values run 0 to 5 in declaration order, so a value is not a page count: Cob4in1 and
        /// FOUR_IN_ONE are 2, and Cob16in1 is 5.
        /// </summary>
        CobOff,
        Cob2in1,
        Cob4in1,
        Cob6in1,
        Cob9in1,
        Cob16in1,
        OFF = CobOff,
        Disable = CobOff,
        TWO_IN_ONE = Cob2in1,
        WHEN2IN1 = Cob2in1,
        Simple = Cob2in1,
        FOUR_IN_ONE = Cob4in1,
        SIX_IN_ONE = Cob6in1,
        NINE_IN_ONE = Cob9in1,
        SIXTEEN_IN_ONE = Cob16in1,
    }

    /// <summary>
    /// Nin1 ページ順（Cob の後は開始位置と進む向き）
    /// </summary>
    public enum Nin1PageOrder
    {
        /// <summary>
        /// Twelve orders valued 0 to 11 in declaration order, and every alias below names one of
        /// them; for example, TOP_LEFT and RighttoLeftAndBottomToTop are both CobBR2T, which is 11.
        /// </summary>
        CobL2R,
        CobR2L,
        CobU2D,
        CobD2U,
        CobTL2R,
        CobTR2L,
        CobBL2R,
        CobBR2L,
        CobTL2B,
        CobTR2B,
        CobBL2T,
        CobBR2T,
        LEFT_2_RIGHT = CobL2R,
        LefttoRight = CobL2R,
        RIGHT_2_LEFT = CobR2L,
        RighttoLeft = CobR2L,
        DOWN_2_UP = CobU2D,
        TopToBottom = CobU2D,
        UP_2_DOWN = CobD2U,
        BottomToTop = CobD2U,
        RIGHT_BOTTOM = CobTL2R,
        TopToBottomAndLefttoRight = CobTL2R,
        LEFT_BOTTOM = CobTR2L,
        TopToBottomAndRighttoLeft = CobTR2L,
        RIGHT_TOP = CobBL2R,
        BottomToTopAndLefttoRight = CobBL2R,
        LEFT_TOP = CobBR2L,
        BottomToTopAndRighttoLeft = CobBR2L,
        BOTTOM_RIGHT = CobTL2B,
        LefttoRightAndTopToBottom = CobTL2B,
        BOTTOM_LEFT = CobTR2B,
        RighttoLeftAndTopToBottom = CobTR2B,
        TOP_RIGHT = CobBL2T,
        LefttoRightAndBottomToTop = CobBL2T,
        TOP_LEFT = CobBR2T,
        RighttoLeftAndBottomToTop = CobBR2T,
    }

    /// <summary>
    /// プレビュー順
    /// </summary>
    public enum PreviewOrderType
    {
        /// <summary>
        /// ZOrder is 0, OneLine 1 and TwoLine 2; every other name here has one of these three
        /// values.
        /// </summary>
        ZOrder,
        OneLine,
        TwoLine,
        Z = ZOrder,
        Normal = ZOrder,
        LayOut = ZOrder,
        RightDown = ZOrder,
        LeftUpToDown = ZOrder,
        FrontToRear = ZOrder,
        OneColumn = OneLine,
        ColumnAligned = OneLine,
        Pages1x = OneLine,
        TwoColumn = TwoLine,
        TwoColumnAligned = TwoLine,
        Pages2x = TwoLine,
    }

    /// <summary>
    /// 印刷範囲
    /// </summary>
    public enum PrintRangeTypes
    {
        PrintAll,
        All = PrintAll,
        /// <summary>
        /// Some has no explicit value, so it follows the member before it, All (0), and gets 1.
        /// </summary>
        Some,
    }

    /// <summary>
    /// 境界線の種類
    /// </summary>
    public enum BorderLineType
    {
        /// <summary>
        /// CobNo is 0, CobCenterAndBothEnds 1 and CobDottedBorderLine 2; Solid, Center and Dash are
        /// 0, 1 and 2.
        /// </summary>
        CobNo,
        CobCenterAndBothEnds,
        CobDottedBorderLine,
        Solid = CobNo,
        Center = CobCenterAndBothEnds,
        Dash = CobDottedBorderLine,
    }
}
