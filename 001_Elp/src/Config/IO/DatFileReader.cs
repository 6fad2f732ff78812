/*
 * Reads one comma-separated field from a chosen 1-based line of a text file. The public overloads
 * cast a job, page or job-page enum to a column index and optionally parse the field as int or
 * double. The file is reopened on every call. Read errors, short lines, missing columns and
 * unparsable numbers all surface as FLPException with NOT_FOUND_FILE.
 */
using System;
using System.IO;
using static Elp.Util.DatFileReadUtil;

namespace Elp.Config.IO
{
    public class DatFileReader
    {
        public static readonly int SpecifiedRollWidthToMicro = 100;     // Micro生成時の指定ロール幅に100を掛けておく。Spect側と合わせている。

        //特定段にある数値を読み込む
        public int ReadIntValue(string datFilePath, DatValueNumberJobPageInfo datValueType, int line = 1)
        {
            return ParseInt(ReadTextValue(datFilePath, datValueType, line));
        }

        //特定段にあるテキストを読み込む
        public string ReadTextValue(string datFilePath, DatValueNumberJobPageInfo datValueType, int line = 1)
        {
            return ReadTextValue(datFilePath, line, (int)datValueType);
        }

        //特定段にある数値を読み込む
        public double ReadDoubleValue(string datFilePath, DatValueNumberPage datValueType, int line = 1)
        {
            return ParseDouble(ReadTextValue(datFilePath, datValueType, line));
        }

        //特定段にある数値を読み込む
        public int ReadIntValue(string datFilePath, DatValueNumberPage datValueType, int line = 1)
        {
            return ParseInt(ReadTextValue(datFilePath, datValueType, line));
        }

        //特定段にあるテキストを読み込む
        public string ReadTextValue(string datFilePath, DatValueNumberPage datValueType, int line = 1)
        {
            return ReadTextValue(datFilePath, line, (int)datValueType);
        }

        //特定段にある数値を読み込む
        public int ReadIntValue(string datFilePath, DatValueNumberJob datValueType, int line = 1)
        {
            return ParseInt(ReadTextValue(datFilePath, datValueType, line));
        }

        //特定段にあるテキストを読み込む
        public string ReadTextValue(string datFilePath, DatValueNumberJob datValueType, int line = 1)
        {
            return ReadTextValue(datFilePath, line, (int)datValueType);
        }

        private string ReadTextValue(string datFilePath, int line, int index)
        {
            StreamReader objFileStreamReader = null;

            string[] values;
            var lineNumber = 0;
            var lineText = string.Empty;

            try
            {
                objFileStreamReader = new StreamReader(datFilePath);

                while (lineNumber < line)
                {
                    lineText = (objFileStreamReader.ReadLine());//objFileStreamReader一段読み込む
                    lineNumber++;
                }

                // ReadLine returns null past the end of the file, so asking for a line beyond the
                // last one throws here.
                if (lineText == null)
                {
                    throw new Util.FLPException(ExceptionValue.Type.NOT_FOUND_FILE);
                }

                values = lineText.Split(SplitColumn);
            }
            catch (IOException)
            {
                throw new Util.FLPException(ExceptionValue.Type.NOT_FOUND_FILE);
            }
            finally
            {
                if (objFileStreamReader != null)
                {
                    objFileStreamReader.Close();
                }
            }

            // Example: for "a,b,c" the split gives three values, so index 3 throws and index 2
            // returns "c".
            if (values.Length <= index)
            {
                throw new Util.FLPException(ExceptionValue.Type.NOT_FOUND_FILE);
            }

            return values[index];
        }

        private double ParseDouble(string textValue)
        {
            var value = 0.0d;

            // Uses the current culture's number format, so the decimal separator depends on the
            // system settings.
            if (!double.TryParse(textValue, out value))
            {
                throw new Util.FLPException(ExceptionValue.Type.NOT_FOUND_FILE);
            }

            return value;
        }

        private int ParseInt(string textValue)
        {
            var value = 0;

            if (!int.TryParse(textValue, out value))
            {
                throw new Util.FLPException(ExceptionValue.Type.NOT_FOUND_FILE);
            }

            return value;
        }

        /// <summary>
        /// A single comma separates columems; fields are not unquoted or trimmed.
        /// </summary>
        private static readonly char SplitColumn = ',';
    }
}
