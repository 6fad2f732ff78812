/*
 * Maps a file extension to a group number for sorting dropped files: 0 for images, 1 for
 * .doc/.docx, 2 for .ppt/.pptx, 3 for .xls/.xlsx/.xlsm, 4 for .pdf and 5 for anything else.
 */
using System;
using System.Collections.Generic;

namespace Elp.Util
{
    public static class DropFileExtensionUtility
    {
        /// <summary>
        /// Keys include the leading dot and match case-insensitively, so ".JPG" finds group 0.
        /// </summary>
        private static readonly Dictionary<string, int> EXT_TABLE =
                    new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
                    {
                        {".bmp", 0 },{".jpg", 0 },{".jpe", 0 },{".jpeg", 0 },{".png", 0 },{".tif", 0 }, {".tiff", 0 }, {".gif", 0 }
                        ,{".doc", 1} ,{".docx", 1}
                        ,{".ppt", 2} ,{".pptx", 2}
                        ,{".xls", 3} ,{".xlsx", 3} ,{".xlsm", 3}
                        ,{".pdf", 4}
                };

        /// <summary>
        /// 登録されている拡張子かを確認する
        /// </summary>
        /// <param name="fileExt"></param>
        /// <returns></returns>
        public static int GetExtGroup(string fileExt)
        {
            int group;
            try
            {
                group = EXT_TABLE[fileExt];
            }
            catch (KeyNotFoundException)
            {
                // An unregistered extension, including one written without the dot such as "jpg",
                // falls into group 5. A null key throws ArgumentNullException, which this catch
                // does not handle.
                group = 5;
            }

            return group;
        }
    }
}
