/*
 * Holds a printer's fixed defaults: margins, printable size range, paper width and length limits,
 * default paper size and default media. Everything is supplied once through the constructor and
 * exposed through properties with private setters, so an instance does not change after it is
 * built. The paper limits are kept both in micrometres, as given, and in pixels. The pixel values
 * are converted once at construction, so layout code can compare them against screen coordinates
 * without converting again.
 */
using Elp.Defines;
using Elp.Util;
using System.Windows;
using Elp.Log;

namespace Elp.Config {

    /// <summary>
    /// 사용중인 프린터의 기본 Settings 정보를 보관하는 클래스
    /// </summary>
    public class PrinterDefaultSettings {

        /// <summary>
        /// PrinterDefaultSettings의 새로운 인스턴스를 생성한다
        /// </summary>
        public PrinterDefaultSettings (Thickness printerMargin, Size printableMinSize, Size printableMaxSize,
                                       int PaperMinWidthMicrometer, int PaperMaxWidthMicrometer,
                                       int PaperMinLengthMicrometer, int PaperMaxLengthMicrometer,
                                       int PaperDefWidthMicrometer, int PaperDefLengthMicrometer,
                                       string DefMediaType, string DefMediaSize) {

            // The margin and printable sizes are stored as given, without any unit conversion.
            this.PrinterMargin = printerMargin;
            this.PrintableMinSize = printableMinSize;
            this.PrintableMaxSize = printableMaxSize;

            // The parameter names match the property names, so the this. prefix is what selects
            // the property. Without it, each line would assign the parameter to itself.
            this.PaperMinWidthMicrometer = PaperMinWidthMicrometer;
            this.PaperMaxWidthMicrometer = PaperMaxWidthMicrometer;
            // Each pixel value is converted from the property just assigned, so the micrometre
            // assignments must come before the pixel lines.
            this.PaperMinWidthPixel = SizeUnitConvertUtil.ConvertToPixel (this.PaperMinWidthMicrometer, SizeUnitTypes.Micrometer);
            this.PaperMaxWidthPixel = SizeUnitConvertUtil.ConvertToPixel (this.PaperMaxWidthMicrometer, SizeUnitTypes.Micrometer);

            // The length limits follow the same order as the width limits: micrometres first, then
            // their pixel conversion.
            this.PaperMinLengthMicrometer = PaperMinLengthMicrometer;
            this.PaperMaxLengthMicrometer = PaperMaxLengthMicrometer;
            this.PaperMinLengthPixel = SizeUnitConvertUtil.ConvertToPixel (this.PaperMinLengthMicrometer, SizeUnitTypes.Micrometer);
            this.PaperMaxLengthPixel = SizeUnitConvertUtil.ConvertToPixel (this.PaperMaxLengthMicrometer, SizeUnitTypes.Micrometer);

            // The default paper size is kept only in micrometres, widened from int to double, and
            // has no pixel counterpart.
            this.PaperDefWidthMicrometer = PaperDefWidthMicrometer;
            this.PaperDefLengthMicrometer = PaperDefLengthMicrometer;

            // The media type and size are stored exactly as the strings given, with no check for
            // null or empty.
            this.DefMediaType = DefMediaType;
            this.DefMediaSize = DefMediaSize;
        }

        /// <summary>
        /// 프린터 여백을 가져오거나 설정합니다
        /// </summary>
        public Thickness PrinterMargin { get; private set; }

        /// <summary>
        /// 프린터 출력물 최소 크기를 가져오거나 설정합니다
        /// </summary>
        public Size PrintableMinSize { get; private set; }

        /// <summary>
        /// 프린터 출력물 최대 크기를 가져오거나 설정합니다
        /// </summary>
        public Size PrintableMaxSize { get; private set; }

        /// <summary>
        /// 프린터 출력물 최소 가로 크기를 가져오거나 설정합니다 (Micrometer 단위)
        /// </summary>
        public int PaperMinWidthMicrometer { get; private set; }

        /// <summary>
        /// 프린터 출력물 최대 가로 크기를 가져오거나 설정합니다 (Micrometer 단위)
        /// </summary>
        public int PaperMaxWidthMicrometer { get; private set; }

        /// <summary>
        /// 프린터 출력물 최소 가로 크기를 가져오거나 설정합니다 (Pixel 단위)
        /// </summary>
        public double PaperMinWidthPixel { get; private set; }

        /// <summary>
        /// 프린터 출력물 최대 가로 크기를 가져오거나 설정합니다 (Pixel 단위)
        /// </summary>
        public double PaperMaxWidthPixel { get; private set; }

        /// <summary>
        /// 프린터 출력물 최소 세로 크기를 가져오거나 설정합니다 (Micrometer 단위)
        /// </summary>
        public int PaperMinLengthMicrometer { get; private set; }

        /// <summary>
        /// 프린터 출력물 최대 세로 크기를 가져오거나 설정합니다 (Micrometer 단위)
        /// </summary>
        public int PaperMaxLengthMicrometer { get; private set; }

        /// <summary>
        /// 프린터 출력물 최소 세로 크기를 가져오거나 설정합니다 (Pixel 단위)
        /// </summary>
        public double PaperMinLengthPixel { get; private set; }

        /// <summary>
        /// 프린터 출력물 최대 세로 크기를 가져오거나 설정합니다 (Pixel 단위)
        /// </summary>
        public double PaperMaxLengthPixel { get; private set; }

        /// <summary>
        /// 프린터 출력물 기본 가로 크기를 가져오는 프로퍼티 (Micrometer 단위)
        /// </summary>
        public double PaperDefWidthMicrometer { get; private set; }

        /// <summary>
        /// 프린터 출력물 기본 세로 크기를 가져오는 프로퍼티 (Micrometer 단위)
        /// </summary>
        public double PaperDefLengthMicrometer { get; private set; }

        /// <summary>
        /// 프린터의 기본 MediaType.
        /// </summary>
        public string DefMediaType { get; private set; }

        /// <summary>
        /// 프린터의 기본 샤이즈. 용지 샤이즈와 같음.
        /// </summary>
        public string DefMediaSize { get; private set; }
    }
}
