/*
 * Extension methods that read media, borderless, binding, duplex and margin settings from a print
 * ticket through CpptOperations, converting sizes to pixels where layout values are needed.
 * Numeric getters replace a non-positive reading with a caller-supplied default. The borderless
 * area getter and the margin fallback switch the ticket's borderless option for the time of their
 * reads and then put it back, so the ticket is mutated during those calls. Margins are worked out
 * in millimetres and converted back to pixels before a Thickness is built.
 */
using System.Windows;
using System.Windows.Markup;
using Canon.IJ.PrinterExtensionLibrary;
using Elp.Config;
using Elp.Defines;

namespace Elp.Util {

    public static class CanonPrintingPrintTicketExtensions {

        #region 用紙関連（用紙サイズ、Glossy用パレット、サイズ取得）

        /// <summary>
        /// Width and height of the current media size, or of the option named optDispName when one
        /// is given, both in pixels.
        /// </summary>
        [System.CLSCompliant(false)]
        public static Size GetMediaSize(this CanonPrintingPrintTicket self, string optDispName = null) {
            double width = CpptOperations.GetOptionPropertyByPixel(self, CPPTDefine.PAGE_MEDIA_SIZE, CPPTDefine.PROP_SIZE_WIDTH, optDispName);
            double height = CpptOperations.GetOptionPropertyByPixel(self, CPPTDefine.PAGE_MEDIA_SIZE, CPPTDefine.PROP_SIZE_HEIGHT, optDispName);
            return new Size(width, height);
        }

        /// <summary>
        /// 用紙の長さを取得する
        /// </summary>
        /// <returns>用紙の長さ</returns>
        [System.CLSCompliant(false)]
        public static double GetPaperLength(this CanonPrintingPrintTicket self, string optDispName = null) {
            // Reads the same height property that GetMediaSize uses, so it equals
            // GetMediaSize(optDispName).Height.
            return CpptOperations.GetOptionPropertyByPixel(self, CPPTDefine.PAGE_MEDIA_SIZE, CPPTDefine.PROP_SIZE_HEIGHT, optDispName);
        }

        [System.CLSCompliant(false)]
        public static int GetPaperMinWidth(this CanonPrintingPrintTicket self, int defaultWidth = 89000) {
            // The minimum allowed output width. A reading of zero or less falls back to
            // defaultWidth, which is returned as is and so must be in the same unit as the ticket
            // value.
            int minWidth = CpptOperations.GetPropertyValue(self, CPPTDefine.PAGE_OUTPUT_MEDIA_SIZE_WIDTH, CPPTDefine.PROP_MIN_VALUE);
            if (minWidth <= 0) {
                minWidth = defaultWidth;
            }
            return minWidth;
        }

        [System.CLSCompliant(false)]
        public static int GetPaperMaxWidth(this CanonPrintingPrintTicket self, int defaultWidth = 432000) {
            // Same fallback rule as the minimum: a reading of 0 returns 432000 unless the caller
            // passes another default.
            int maxWidth = CpptOperations.GetPropertyValue(self, CPPTDefine.PAGE_OUTPUT_MEDIA_SIZE_WIDTH, CPPTDefine.PROP_MAX_VALUE);
            if (maxWidth <= 0) {
                maxWidth = defaultWidth;
            }
            return maxWidth;
        }

        [System.CLSCompliant(false)]
        public static int GetPaperMinLength(this CanonPrintingPrintTicket self, int defaultLength = 89000) {
            // Minimum output length, read from the height property of the output media size, with
            // the same non-positive fallback.
            int minLength = CpptOperations.GetPropertyValue(self, CPPTDefine.PAGE_OUTPUT_MEDIA_SIZE_HEIGHT, CPPTDefine.PROP_MIN_VALUE);
            if (minLength <= 0) {
                minLength = defaultLength;
            }
            return minLength;
        }

        [System.CLSCompliant(false)]
        public static int GetPaperMaxLength(this CanonPrintingPrintTicket self, int defaultLength = 1200000) {
            // Maximum output length from the same height property; non-positive readings give
            // defaultLength.
            int maxLength = CpptOperations.GetPropertyValue(self, CPPTDefine.PAGE_OUTPUT_MEDIA_SIZE_HEIGHT, CPPTDefine.PROP_MAX_VALUE);
            if ( maxLength <= 0) {
                maxLength = defaultLength;
            }
            return maxLength;
        }

        [System.CLSCompliant(false)]
        public static string GetDefMediaType(this CanonPrintingPrintTicket self) {
            // Only an empty name triggers the fallback; a null name is returned as is.
            string defMediaType = CpptOperations.GetCurrentName(self, CPPTDefine.PAGE_MEDIA_TYPE);
            if (defMediaType == "") {
                defMediaType = CPPTDefine.DEFAULT_DEFAULT_MEDIA_TYPE;
            }
            return defMediaType;
        }

        [System.CLSCompliant(false)]
        public static string GetDefMediaSize(this CanonPrintingPrintTicket self) {
            // Current media size option name, falling back to the constant default when empty.
            string defMediaSize = CpptOperations.GetCurrentName(self, CPPTDefine.PAGE_MEDIA_SIZE);
            if (defMediaSize == "") {
                defMediaSize = CPPTDefine.DEFAULT_DEFAULT_MEDIA_SIZE;
            }
            return defMediaSize;
        }

        [System.CLSCompliant(false)]
        public static int GetPaperDefWidth(this CanonPrintingPrintTicket self, int defaultWidth = 210000) {
            // Default value of the media size width property, not the currently selected size;
            // non-positive readings give defaultWidth.
            int width = CpptOperations.GetPropertyValue(self, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH, CPPTDefine.PROP_DEF_VALUE);
            if (width <= 0) {
                width = defaultWidth;
            }
            return width;
        }

        [System.CLSCompliant(false)]
        public static int GetPaperDefLength(this CanonPrintingPrintTicket self, int defaultLength = 297000) {
            // Default height of the media size, with the same fallback.
            int length = CpptOperations.GetPropertyValue(self, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT, CPPTDefine.PROP_DEF_VALUE);
            if (length <= 0) {
                length = defaultLength;
            }
            return length;
        }

        #endregion

        #region 縁なし印刷関連（取得）

        /// <summary>
        /// 縁なし印刷ONを設定しているかを取得する
        /// </summary>
        /// <returns>縁なし印刷をONにしているか</returns>
        [System.CLSCompliant(false)]
        public static bool IsBorderlessON(this CanonPrintingPrintTicket self) {
            // True only when the current borderless option name equals the ON name exactly.
            return CpptOperations.GetCurrentName(self, CPPTDefine.PAGE_BORDERLESS).Equals(CPPTDefine.OPTION_NAME_BORDERLESS_ON);
        }

        /// <summary>
        /// 縁なし印刷時の印刷領域を取得する
        /// ONの場合は取得した値の絶対値を返す
        /// </summary>
        /// <returns>印刷領域</returns>
        [System.CLSCompliant(false)]
        public static Size GetBorderlessPrintArea(this CanonPrintingPrintTicket self) {
            // The previous option name is kept so it can be restored after the reads.
            string OptionName = CpptOperations.GetCurrentName(self, CPPTDefine.PAGE_BORDERLESS);
            
            //一時的
            bool ON_FLG = OptionName.Equals(CPPTDefine.OPTION_NAME_BORDERLESS_ON);
            if (!ON_FLG) {
                // The print area offsets are read with borderless selected, so ON is set for the
                // time of the reads when it is off.
                CpptOperations.SetElementSelectOption(self, CPPTDefine.PAGE_BORDERLESS, null, CPPTDefine.OPTION_NAME_BORDERLESS_ON);
            }
            //一時的処理ここまで

            double x = CpptOperations.GetPropertyValueByPixel(self, CPPTDefine.BORDERLESS_PRINT_AREA, CPPTDefine.PROP_OFFSET_X, null);
            double y = CpptOperations.GetPropertyValueByPixel(self, CPPTDefine.BORDERLESS_PRINT_AREA, CPPTDefine.PROP_OFFSET_Y, null);

            // Offsets are made positive, e.g. offsets of -42 and -37 pixels give a Size of 42 by
            // 37.
            Size size = new Size(System.Math.Abs(x), System.Math.Abs(y));

            //一時的
            if (!ON_FLG) {
                // Restores the saved option. Without this step, calling the getter would leave
                // borderless switched on in the caller's ticket.
                CpptOperations.SetElementSelectOption(self, CPPTDefine.PAGE_BORDERLESS, null, OptionName);
            }
            //一時的処理ここまで

            return size;
        }

        #endregion

        #region Binding関連（取得）

        [System.CLSCompliant(false)]
        public static string GetGutterEdgeOptName(this CanonPrintingPrintTicket self, string orientation, Elp.Defines.GutterEdge gutterEdge) {
            string optName = null;
            // Any orientation other than the portrait option name uses the landscape table.
            if (orientation == CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P) {
                optName = CPPTDefine.BIND_ALL_DOCUMENTS_PORTRAIT[gutterEdge];
            } else {
                optName = CPPTDefine.BIND_ALL_DOCUMENTS_LANDSCAPE[gutterEdge];
            }
            return optName;
        }     

        #endregion 綴じ位置　

        #region Duplex 関連(取得)

        [System.CLSCompliant(false)]
        public static string GetDuplexOptName(this CanonPrintingPrintTicket self, Duplex duplex) {
            string optName = null;
            //BindALLDocumentsのOptionNameで機能面をチェックする

            string optionName = CpptOperations.GetCurrentName(self, CPPTDefine.BIND_ALL_DOCUMENTS);

            // For two-sided printing, a binding option name containing the long-edge marker
            // selects long-edge duplex. Every other binding name, including an empty one, selects
            // short-edge. Any other Duplex value gives one-sided.
            if (duplex == Duplex.Twosided) {
                //両面
                if (optionName.Contains(CPPTDefine.OPTION_NAME_LONGEDGE)) {
                    //長辺とじの場合
                    optName = CPPTDefine.DUPLEX_ALL_DOCUMENTS_TWOSIDED_LONG;
                } else {
                    //短辺とじの場合
                    optName = CPPTDefine.DUPLEX_ALL_DOCUMENTS_TWOSIDED_SHORT;
                }

            } else {
                //片面
                optName = CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED;
            }
            return optName;
        }
        #endregion

        #region 印刷可能領域
        [System.CLSCompliant(false)]
        public static System.Windows.Thickness GetPrinterMargin(this CanonPrintingPrintTicket self) {
            //PAGE_OUTPUT_IMAGEABLE_PIXEL_SIZE からデータを取得する。
            if (self.GetElement(CPPTDefine.PAGE_OUTPUT_IMAGEABLE_PIXEL_SIZE) != null) {
                // This branch reads raw values from the imageable pixel size element and treats
                // them as pixels: the paper size, the imageable extent and its origin.
                double width = CpptOperations.GetPropertyValue(self, CPPTDefine.PAGE_OUTPUT_IMAGEABLE_PIXEL_SIZE, CPPTDefine.IMAGEABLE_PIXEL_SIZE_WIDTH);
                double height = CpptOperations.GetPropertyValue(self, CPPTDefine.PAGE_OUTPUT_IMAGEABLE_PIXEL_SIZE, CPPTDefine.IMAGEABLE_PIXEL_SIZE_HEIGHT);
                double wx = CpptOperations.GetPropertyValue(self, CPPTDefine.PAGE_OUTPUT_IMAGEABLE_PIXEL_SIZE, CPPTDefine.IMAGEABLE_AREA, CPPTDefine.EXTENT_WIDTH);
                double hy = CpptOperations.GetPropertyValue(self, CPPTDefine.PAGE_OUTPUT_IMAGEABLE_PIXEL_SIZE, CPPTDefine.IMAGEABLE_AREA, CPPTDefine.EXTENT_HEIGHT);
                double ox = CpptOperations.GetPropertyValue(self, CPPTDefine.PAGE_OUTPUT_IMAGEABLE_PIXEL_SIZE, CPPTDefine.IMAGEABLE_AREA, CPPTDefine.ORIGIN_WIDTH);
                double oy = CpptOperations.GetPropertyValue(self, CPPTDefine.PAGE_OUTPUT_IMAGEABLE_PIXEL_SIZE, CPPTDefine.IMAGEABLE_AREA, CPPTDefine.ORIGIN_HEIGHT);

                //mmにして少数第二位で四捨五入
                width = SizeUnitConvertUtil.ConvertFromPixel(width, SizeUnitTypes.Millimeter).ToHalfAdjust(1);
                height = SizeUnitConvertUtil.ConvertFromPixel(height, SizeUnitTypes.Millimeter).ToHalfAdjust(1);
                wx = SizeUnitConvertUtil.ConvertFromPixel(wx, SizeUnitTypes.Millimeter).ToHalfAdjust(1);
                hy = SizeUnitConvertUtil.ConvertFromPixel(hy, SizeUnitTypes.Millimeter).ToHalfAdjust(1);
                ox = SizeUnitConvertUtil.ConvertFromPixel(ox, SizeUnitTypes.Millimeter).ToHalfAdjust(1);
                oy = SizeUnitConvertUtil.ConvertFromPixel(oy, SizeUnitTypes.Millimeter).ToHalfAdjust(1);

                //余白を紙のサイズから印刷可能領域のサイズを差し引いた値と                             
                //余白の計算
                double leftRightMargin = width - ox - wx;
                // The right margin is paper width minus origin minus extent, e.g. 210.0 - 3.4 -
                // 203.2 = 3.4 mm. The bottom margin works the same way on the height.
                double topBottomMargin = height - oy - hy;

                ox = SizeUnitConvertUtil.ConvertToPixel(ox, SizeUnitTypes.Millimeter);
                oy = SizeUnitConvertUtil.ConvertToPixel(oy, SizeUnitTypes.Millimeter);
                // From here wx and hy hold the right and bottom margins in pixels, no longer the
                // extents. The Thickness uses left=ox, top=oy, right=wx, bottom=hy.
                wx = SizeUnitConvertUtil.ConvertToPixel(leftRightMargin, SizeUnitTypes.Millimeter);
                hy = SizeUnitConvertUtil.ConvertToPixel(topBottomMargin, SizeUnitTypes.Millimeter);

                // Resolution of the currently selected option. Below, X scales the left and right
                // margins and Y scales the top and bottom margins.
                int resX = CpptOperations.GetOptionCurrentPropertyInt(self, CPPTDefine.PAGE_RESOLUTION, CPPTDefine.RESOLUTION_X);
                // A uniform 3000 µm margin replaces the computed margins when the resolution is
                // square at 1200, 600 or 300 and all four margins equal 140, 70 or 35 pixels
                // respectively. The test uses exact equality, so a margin of 139.99 takes the
                // general path.
                int resY = CpptOperations.GetOptionCurrentPropertyInt(self, CPPTDefine.PAGE_RESOLUTION, CPPTDefine.RESOLUTION_Y);

                //300,600,1200 ppiの場合
                if ((resX == 1200 && resY == 1200 && ox == 140 && oy == 140 && wx == 140 && hy == 140) ||
                    (resX == 600 && resY == 600 && ox == 70 && oy == 70 && wx == 70 && hy == 70) ||
                    (resX == 300 && resY == 300 && ox == 35 && oy == 35 && wx == 35 && hy == 35)) {
                    //余白を3000で計算する
                    return new Thickness(SizeUnitConvertUtil.ConvertToPixel(3000, SizeUnitTypes.Micrometer),
                        SizeUnitConvertUtil.ConvertToPixel(3000, SizeUnitTypes.Micrometer),
                        SizeUnitConvertUtil.ConvertToPixel(3000, SizeUnitTypes.Micrometer),
                        SizeUnitConvertUtil.ConvertToPixel(3000, SizeUnitTypes.Micrometer));
                }
                //それ以外で計算する
                else {
                    // General case: each margin is passed with its axis resolution to
                    // CalcBasedResolutionValue.
                    return new Thickness(SizeUnitConvertUtil.CalcBasedResolutionValue(resX, ox),
                        SizeUnitConvertUtil.CalcBasedResolutionValue(resY, oy),
                        SizeUnitConvertUtil.CalcBasedResolutionValue(resX, wx),
                        SizeUnitConvertUtil.CalcBasedResolutionValue(resY, hy));
                }
            } else {
                //都合で一時的に
                bool ON_FLG = CpptOperations.GetCurrentName(self, CPPTDefine.PAGE_BORDERLESS).Equals(CPPTDefine.OPTION_NAME_BORDERLESS_ON);
                // flg records that borderless was ON, so only that case is switched back
                // afterwards.
                bool flg = false;
                if (ON_FLG) {
                    //余白を出すためにBorderless時OFF
                    CpptOperations.SetElementSelectOption(self, CPPTDefine.PAGE_BORDERLESS, null, CPPTDefine.OPTION_NAME_BORDERLESS_OFF);

                    flg = true;
                }
                //都合で一時的に処理ここまで

                double width = CpptOperations.GetPropertyValueByPixel(self, CPPTDefine.PAGEIMAGEABLE_SIZE, CPPTDefine.IMAGEABLE_SIZE_WIDTH);
                // This branch reads the page imageable size element already in pixels, after
                // borderless has been turned off, so the margins are those of bordered printing.
                double height = CpptOperations.GetPropertyValueByPixel(self, CPPTDefine.PAGEIMAGEABLE_SIZE, CPPTDefine.IMAGEABLE_SIZE_HEIGHT);
                double wx = CpptOperations.GetPropertyValueByPixel(self, CPPTDefine.PAGEIMAGEABLE_SIZE, CPPTDefine.EXTENT_WIDTH, CPPTDefine.IMAGEABLE_AREA);
                double hy = CpptOperations.GetPropertyValueByPixel(self, CPPTDefine.PAGEIMAGEABLE_SIZE, CPPTDefine.EXTENT_HEIGHT, CPPTDefine.IMAGEABLE_AREA);
                double ox = CpptOperations.GetPropertyValueByPixel(self, CPPTDefine.PAGEIMAGEABLE_SIZE, CPPTDefine.ORIGIN_WIDTH, CPPTDefine.IMAGEABLE_AREA);
                double oy = CpptOperations.GetPropertyValueByPixel(self, CPPTDefine.PAGEIMAGEABLE_SIZE, CPPTDefine.ORIGIN_HEIGHT, CPPTDefine.IMAGEABLE_AREA);

                //都合で一時的に
                if (flg) {
                    // Restores ON before the conversions, so from here on the ticket is in its
                    // original state.
                    CpptOperations.SetElementSelectOption(self, CPPTDefine.PAGE_BORDERLESS, null, CPPTDefine.OPTION_NAME_BORDERLESS_ON);
                }
                //都合で一時的に処理ここまで


                //mmにして少数第二位で四捨五入
                width = SizeUnitConvertUtil.ConvertFromPixel(width, SizeUnitTypes.Millimeter).ToHalfAdjust(1);
                height = SizeUnitConvertUtil.ConvertFromPixel(height, SizeUnitTypes.Millimeter).ToHalfAdjust(1);
                wx = SizeUnitConvertUtil.ConvertFromPixel(wx, SizeUnitTypes.Millimeter).ToHalfAdjust(1);
                hy = SizeUnitConvertUtil.ConvertFromPixel(hy, SizeUnitTypes.Millimeter).ToHalfAdjust(1);
                ox = SizeUnitConvertUtil.ConvertFromPixel(ox, SizeUnitTypes.Millimeter).ToHalfAdjust(1);
                oy = SizeUnitConvertUtil.ConvertFromPixel(oy, SizeUnitTypes.Millimeter).ToHalfAdjust(1);

                //余白を紙のサイズから印刷可能領域のサイズを差し引いた値と                             
                //余白の計算
                double leftRightMargin = width - ox - wx;
                // Same derivation as the first branch, e.g. height 297.0, origin 3.0 and extent
                // 289.0 give a bottom margin of 5.0 mm.
                double topBottomMargin = height - oy - hy;

                ox = SizeUnitConvertUtil.ConvertToPixel(ox, SizeUnitTypes.Millimeter);
                oy = SizeUnitConvertUtil.ConvertToPixel(oy, SizeUnitTypes.Millimeter);
                wx = SizeUnitConvertUtil.ConvertToPixel(leftRightMargin, SizeUnitTypes.Millimeter);
                hy = SizeUnitConvertUtil.ConvertToPixel(topBottomMargin, SizeUnitTypes.Millimeter);

                // Unlike the first branch, no resolution scaling or 3000 µm special case is
                // applied; the pixel values are returned directly.
                return new Thickness(ox, oy, wx, hy);
            }
        }
        #endregion

    }

}
