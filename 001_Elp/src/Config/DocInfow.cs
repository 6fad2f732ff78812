/*
 * Carries the document-start information passed to the Windows spooler, laid out for marshalling
 * as the Win32 DOCINFOW structure: a size integer, then wide-string pointers for the document
 * name, output file and data type, then a flags integer. Each private field is exposed through a
 * plain get/set property with no checks.
 */
namespace Elp.Config
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// DocInfoWクラス：プリンタドライバスプール開始情報
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class DocInfow
    {
        /// <summary>
        /// Under sequential layout the field order and types define what native code reads, so
        /// reordering or retyping fields changes the structure; this first field is the one exposed
        /// as CBSize.
        /// </summary>
        private int fileSize;
        [MarshalAs(UnmanagedType.LPWStr)]
        private string docName;
        [MarshalAs(UnmanagedType.LPWStr)]
        private string outputFile;
        [MarshalAs(UnmanagedType.LPWStr)]
        private string dataType;
        private int fwType;

        /// <summary>
        /// CBSizeプロパティ
        /// </summary>
        public int CBSize
        {
            get { return this.fileSize; }
            set { this.fileSize = value; }
        }

        /// <summary>
        /// pDocNameプロパティ
        /// </summary>
        public string PDocName
        {
            get { return this.docName; }
            set { this.docName = value; }
        }

        /// <summary>
        /// pOutputFileプロパティ
        /// </summary>
        public string POutputFile
        {
            get { return this.outputFile; }
            set { this.outputFile = value; }
        }

        /// <summary>
        /// pDataTypeプロパティ
        /// </summary>
        public string PDataType
        {
            get { return this.dataType; }
            set { this.dataType = value; }
        }

        /// <summary>
        /// fwTypeプロパティ
        /// </summary>
        public int FWType
        {
            get { return this.fwType; }
            set { this.fwType = value; }
        }
    }
}
