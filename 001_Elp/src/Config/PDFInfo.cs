/*
 * Declares a small value pair that holds a page width and height in inches, set together through
 * its constructor.
 */
namespace Elp.Config {

    internal class PDFInfo {
        public struct PDFSizeInfo {
            public double widthInch;
            public double heightInch;

            public PDFSizeInfo (double pWidthinch, double pHeightinch) {
                this.widthInch = pWidthinch;
                this.heightInch = pHeightinch;
            }
        }
    }
}
