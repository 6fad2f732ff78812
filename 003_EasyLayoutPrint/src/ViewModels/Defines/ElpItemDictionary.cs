/*
 * Maps each print-setting enum value to the text, and for page orders also the icons, that the
 * editor's combo boxes show. Every table is a static readonly field filled once, when the class is
 * first used. The labels therefore come from the resource strings of the culture that is current
 * at that moment. Callers look up an enum value by key, and a value with no entry makes the
 * Dictionary indexer throw KeyNotFoundException. The page orders are split into one eight-entry
 * table and two two-entry tables, so a caller can bind the set that fits the layout.
 */
using Elp.Defines;
using System.Collections.Generic;

namespace EasyLayoutPrint.ViewModels.Defines {
    /// <summary>
    /// Holds what one combo-box entry shows: a normal icon, a greyed icon and a label. Because it
    /// is a value type, reading it from a dictionary gives a copy, so setting a property on that
    /// copy leaves the stored entry unchanged.
    /// </summary>
    public struct DisplayData {
        public string ImagePath { get; set; }
        public string DisableImagePath { get; set; }
        public string Label { get; set; }
    }

    /// <summary>
    /// Only the field references are readonly. Any code can still change the dictionaries
    /// themselves with Add or Remove, and every user of the class sees that change.
    /// </summary>
    public static class ElpItemDictionary {
        //COB : ComboBox
        public static readonly Dictionary<Borderless, string> COB_BORDERLESS
            = new Dictionary<Borderless, string>() {
                {Borderless.OFF, EasyLayoutPrint.Properties.Resources.COBOff} ,
                {Borderless.ON, EasyLayoutPrint.Properties.Resources.COBOn}
            };

        /// <summary>
        /// Maps each of the four FrameBorder values to its own label. The OFF entry uses the COBNo
        /// text rather than the COBOff text that the on/off tables use.
        /// </summary>
        public static readonly Dictionary<FrameBorder, string> COB_FRAMEBORDER
            = new Dictionary<FrameBorder, string>() {
                {FrameBorder.OFF, EasyLayoutPrint.Properties.Resources.COBNo} ,
                {FrameBorder.Normal, EasyLayoutPrint.Properties.Resources.COBSolidLine},
                {FrameBorder.Dotted, EasyLayoutPrint.Properties.Resources.COBDottedLine},
                {FrameBorder.CutMark, EasyLayoutPrint.Properties.Resources.COBCutMark}
            };

        /// <summary>
        /// Holds one label per gutter edge, for all four edges.
        /// </summary>
        public static readonly Dictionary<GutterEdge, string> COB_GUTTEREDGE
            = new Dictionary<GutterEdge, string>() {
                {GutterEdge.TOP, EasyLayoutPrint.Properties.Resources.COBTop} ,
                {GutterEdge.BOTTOM, EasyLayoutPrint.Properties.Resources.COBBottom},
                {GutterEdge.LEFT, EasyLayoutPrint.Properties.Resources.COBLeft},
                {GutterEdge.RIGHT, EasyLayoutPrint.Properties.Resources.COBRight}
            };

        /// <summary>
        /// Duplex, print guide, paper saving, glue and the n-in-1 frame table all reuse the same
        /// two resource strings, so editing COBOff or COBOn changes the wording of all of them at
        /// once.
        /// </summary>
        public static readonly Dictionary<Duplex, string> COB_DUPLEX
            = new Dictionary<Duplex, string>() {
                {Duplex.OFF, EasyLayoutPrint.Properties.Resources.COBOff} ,
                {Duplex.ON, EasyLayoutPrint.Properties.Resources.COBOn}
            };

        public static readonly Dictionary<PrintGuide, string> COB_PRINTGUIDE
            = new Dictionary<PrintGuide, string>() {
                {PrintGuide.OFF, EasyLayoutPrint.Properties.Resources.COBOff} ,
                {PrintGuide.ON, EasyLayoutPrint.Properties.Resources.COBOn}
            };

        public static readonly Dictionary<PaperSaving, string> COB_PAPERSAVING
            = new Dictionary<PaperSaving, string>() {
                {PaperSaving.OFF, EasyLayoutPrint.Properties.Resources.COBOff} ,
                {PaperSaving.ON, EasyLayoutPrint.Properties.Resources.COBOn}
            };

        /// <summary>
        /// Has six entries, from OFF up to sixteen pages per sheet. Any added Nin1Mode value needs
        /// its own entry here, or a lookup of it fails.
        /// </summary>
        public static readonly Dictionary<Nin1Mode, string> COB_NIN1MODE
            = new Dictionary<Nin1Mode, string>() {
                {Nin1Mode.OFF, EasyLayoutPrint.Properties.Resources.COBOff} ,
                {Nin1Mode.TWO_IN_ONE, EasyLayoutPrint.Properties.Resources.COB2in1},
                {Nin1Mode.FOUR_IN_ONE, EasyLayoutPrint.Properties.Resources.COB4in1},
                {Nin1Mode.SIX_IN_ONE, EasyLayoutPrint.Properties.Resources.COB6in1},
                {Nin1Mode.NINE_IN_ONE, EasyLayoutPrint.Properties.Resources.COB9in1},
                {Nin1Mode.SIXTEEN_IN_ONE, EasyLayoutPrint.Properties.Resources.COB16in1}
            };

        /// <summary>
        /// Holds eight page orders, each with a pair of icons and a label. The image paths are pack
        /// URIs into another assembly's Resources folder, so the icon files must be built into that
        /// assembly as resources for the images to resolve.
        /// </summary>
        public static readonly Dictionary<Nin1PageOrder, DisplayData> COB_PAGEORDER
            = new Dictionary<Nin1PageOrder, DisplayData>() {
                {Nin1PageOrder.RIGHT_BOTTOM,
                    new DisplayData(){ImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_RightBottom.png",
                                      DisableImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_RightBottom_off.png",
                                      Label = EasyLayoutPrint.Properties.Resources.COBTL2R}
                },
                {Nin1PageOrder.BOTTOM_RIGHT,
                    new DisplayData(){ImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_BottomRight.png",
                                      DisableImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_BottomRight_off.png",
                                      Label = EasyLayoutPrint.Properties.Resources.COBTL2B}
                },
                {Nin1PageOrder.LEFT_BOTTOM,
                    new DisplayData(){ImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_LeftBottom.png",
                                      DisableImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_LeftBottom_off.png",
                                      Label = EasyLayoutPrint.Properties.Resources.COBTR2L}
                },
                {Nin1PageOrder.BOTTOM_LEFT,
                    new DisplayData(){ImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_BottomLeft.png",
                                      DisableImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_BottomLeft_off.png",
                                      Label = EasyLayoutPrint.Properties.Resources.COBTR2B}
                },
                {Nin1PageOrder.RIGHT_TOP,
                    new DisplayData(){ImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_RightTop.png",
                                      DisableImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_RightTop_off.png",
                                      Label = EasyLayoutPrint.Properties.Resources.COBBL2R}
                },
                {Nin1PageOrder.TOP_RIGHT,
                    new DisplayData(){ImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_TopRight.png",
                                      DisableImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_TopRight_off.png",
                                      Label = EasyLayoutPrint.Properties.Resources.COBBL2T}
                },
                {Nin1PageOrder.LEFT_TOP,
                    new DisplayData(){ImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_LeftTop.png",
                                      DisableImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_LeftTop_off.png",
                                      Label = EasyLayoutPrint.Properties.Resources.COBBR2L}
                },
                {Nin1PageOrder.TOP_LEFT,
                    new DisplayData(){ImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_TopLeft.png",
                                      DisableImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_TopLeft_off.png",
                                      Label = EasyLayoutPrint.Properties.Resources.COBBR2T}
                }
            };
        /// <summary>
        /// Holds only DOWN_2_UP and UP_2_DOWN, so a list bound to it offers just these two choices.
        /// Each icon follows the same pattern of a normal file and an _off file.
        /// </summary>
        public static readonly Dictionary<Nin1PageOrder, DisplayData> COB_PAGEORDER2in1P
            = new Dictionary<Nin1PageOrder, DisplayData>() {
                {Nin1PageOrder.DOWN_2_UP,
                    new DisplayData(){ImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_Bottom.png",
                                      DisableImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_Bottom_off.png\t",
                                      Label = EasyLayoutPrint.Properties.Resources.COBU2D}
                },
                {Nin1PageOrder.UP_2_DOWN,
                    new DisplayData(){ImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_Top.png",
                                      DisableImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_Top_off.png",
                                      Label = EasyLayoutPrint.Properties.Resources.COBD2U}
                }
            };
        /// <summary>
        /// Holds only LEFT_2_RIGHT and RIGHT_2_LEFT. All three page-order tables use the same
        /// Nin1PageOrder key type, so one selected-value type serves every list.
        /// </summary>
        public static readonly Dictionary<Nin1PageOrder, DisplayData> COB_PAGEORDER2in1L
            = new Dictionary<Nin1PageOrder, DisplayData>() {
                {Nin1PageOrder.LEFT_2_RIGHT,
                    new DisplayData(){ImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_Right.png",
                                      DisableImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_Right_off.png",
                                      Label = EasyLayoutPrint.Properties.Resources.COBL2R}
                },
                {Nin1PageOrder.RIGHT_2_LEFT,
                    new DisplayData(){ImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_Left.png",
                                      DisableImagePath = "pack://application:,,,/ElroLin;component/Resources/ic_po_Left_off.png",
                                      Label = EasyLayoutPrint.Properties.Resources.COBR2L}
                }
            };

        /// <summary>
        /// Has two states like the other on/off tables, but the enum member is NORMAL rather than
        /// ON.
        /// </summary>
        public static readonly Dictionary<Nin1FrameBorder, string> COB_NIN1FRAMEBORDER
            = new Dictionary<Nin1FrameBorder, string>() {
                {Nin1FrameBorder.OFF, EasyLayoutPrint.Properties.Resources.COBOff} ,
                {Nin1FrameBorder.NORMAL, EasyLayoutPrint.Properties.Resources.COBOn}
            };

        public static readonly Dictionary<Glue, string> COB_GLUE
            = new Dictionary<Glue, string>() {
                {Glue.OFF, EasyLayoutPrint.Properties.Resources.COBOff} ,
                {Glue.ON, EasyLayoutPrint.Properties.Resources.COBOn}
            };

        /// <summary>
        /// The labels for the three preview layouts come from the MTL resource group, not the COB
        /// group that the other tables use.
        /// </summary>
        public static readonly Dictionary<PreviewOrderType, string> COB_PREVIEW_ORDER
            = new Dictionary<PreviewOrderType, string>() {
                {PreviewOrderType.Normal, EasyLayoutPrint.Properties.Resources.MTLViewNormal} ,
                {PreviewOrderType.ColumnAligned, EasyLayoutPrint.Properties.Resources.MTLView1Column},
                {PreviewOrderType.TwoColumnAligned, EasyLayoutPrint.Properties.Resources.MTLView2Column}
            };

        /// <summary>
        /// Copied from ResourceImages.SPLIT when the class initializes. It is a separate string
        /// field, not an entry in any of the tables above.
        /// </summary>
        public static readonly string COB_ITEM_SEPARATOR = ResourceImages.SPLIT;
    }
}
