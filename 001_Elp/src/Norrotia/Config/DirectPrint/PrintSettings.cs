/*
 * Queries the Win32 DeviceCapabilities function for a printer's paper IDs, names and dimensions,
 * and caches them as one list so callers can look up a paper ID by name or pick the tallest paper.
 * StartPrintSetting must run first with a printer name. Until then the list is empty, so
 * GetPaperSizeID returns false and FindMaxPaperSizeID finds nothing. Each successful refresh
 * clears and rebuilds the list, so lookups reflect the last printer that was refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using Elp.Config;

namespace Norrotia.Config.DirectPrint
{
    /// <summary>
    /// プリンタ設定クラス
    /// </summary>
    internal class PrintSettings
    {
#region 内部クラス

        /// <summary>
        /// 用紙サイズ情報クラス
        /// </summary>
        [ComVisible(false)]
        internal class PaperSizeItem
        {
            /// <summary>
            /// Paper ID as reported by the PAPERS query; entries whose ID is zero are skipped by
            /// both public lookups.
            /// </summary>
            public uint uiPaperSize;    //用紙サイズID
            public string strPaperSize; //用紙サイズ名
            /// <summary>
            /// Width and height from the PAPERSIZE query, which Win32 reports in tenths of a
            /// millimetre; FindMaxPaperSizeID compares only the height.
            /// </summary>
            public Size sizPaperSize;   //用紙サイズ寸法
            public override string ToString()
            {
                return this.strPaperSize ;
            }
        }

        /// <summary>
        /// 数の用紙サイズ情報クラスコレクション
        /// </summary>
        [ComVisible(false)]
        internal class PaperSizeItemList : List<PaperSizeItem>
        {
        }

        #endregion

#region プライベートフィールド

        /// <summary>
        /// Filled only by RefreshPaperSizeItemList, one entry per paper, built by zipping the ID,
        /// name and size arrays at the same index.
        /// </summary>
        PaperSizeItemList m_PaperSizeItemList;

        #endregion

#region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PrintSettings()
        {
            m_PaperSizeItemList = new PaperSizeItemList();          
        }
#endregion

        #region プライベートメソッド

        /// <summary>
        /// 用紙サイズ情報リストの更新
        /// </summary>
        /// <param name="printerName">プリンタ名</param>
        /// <returns>true: 正常　false: 異常</returns>
        private bool RefreshPaperSizeItemList(string printerName)
        {


            int i = 0;
                       
            //プリンタの利用可能な用紙サイズIDの個数を取得
            int paperNum = NativeMethods.DeviceCapabilities(printerName, "", NativeMethods.DeviceCapabilitiesFlags.PAPERS, IntPtr.Zero, IntPtr.Zero);
            // With a null output buffer the call returns how many papers the printer reports; zero
            // leaves the existing list untouched and reports failure.
            if (paperNum <= 0)
            {
                return false;   //利用可能な用紙なし    
            }

            // Only the first paperNum - 1 entries of each buffer are copied, so this is the final
            // item count; a printer reporting 10 papers yields 9 list items.
            int tmpPaperNum = paperNum - 1;  //プリンタで無効な用紙サイズIDがあるのでその個数分を減じる



            #region 利用可能用紙サイズIDの列挙

            // Each PAPERS entry is a 16-bit WORD, so the buffer is count × 2 bytes; on a -1 result
            // the buffer is freed before returning false.
            IntPtr pPaperListBuf = Marshal.AllocHGlobal(paperNum * sizeof(UInt16));
            paperNum = NativeMethods.DeviceCapabilities(printerName, "", NativeMethods.DeviceCapabilitiesFlags.PAPERS, pPaperListBuf, IntPtr.Zero);
            if (paperNum == -1)
            {
                Marshal.FreeHGlobal(pPaperListBuf);
                return false;   //DeviceCapabilitiesのエラー
            }
            UInt16[] arrPaperList = new UInt16[tmpPaperNum];
            for (i = 0; i < tmpPaperNum; i++)
            {
                arrPaperList[i] = (UInt16)Marshal.ReadInt16(pPaperListBuf, i * sizeof(UInt16));
            }
            Marshal.FreeHGlobal(pPaperListBuf);

            #endregion

            #region 各用紙サイズ名の列挙

            // PAPERNAMES fills fixed slots of 64 UTF-16 characters, hence 64 × 2 bytes per paper;
            // name i is read from offset i × 128, so the third name starts at byte 256.
            IntPtr pPaperNamesBuf = Marshal.AllocHGlobal(paperNum * 64 * 2);
            paperNum = NativeMethods.DeviceCapabilities(printerName, "", NativeMethods.DeviceCapabilitiesFlags.PAPERNAMES, pPaperNamesBuf, IntPtr.Zero);
            if (paperNum == -1)
            {
                Marshal.FreeHGlobal(pPaperNamesBuf);
                return false;
            }
            string[] arrPaperNames = new string[tmpPaperNum];
            long ptrNataPOS = pPaperNamesBuf.ToInt64();
            for (i = 0; i < tmpPaperNum; i++)
            {
                arrPaperNames[i] = Marshal.PtrToStringUni(new IntPtr(ptrNataPOS + i * 64 * 2));
            }
            Marshal.FreeHGlobal(pPaperNamesBuf);

            #endregion

            #region 各用紙サイズの取得

            // PAPERSIZE returns one POINT per paper, two 32-bit values with width first, so item
            // i's width is at byte i × 8 and its height at i × 8 + 4.
            IntPtr pPaperDimBuf = Marshal.AllocHGlobal(paperNum * 2 * sizeof(UInt32));
            paperNum = NativeMethods.DeviceCapabilities(printerName, "", NativeMethods.DeviceCapabilitiesFlags.PAPERSIZE, pPaperDimBuf, IntPtr.Zero);
            if (paperNum == -1)
            {
                Marshal.FreeHGlobal(pPaperDimBuf);
                return false;
            }
            Size[] arrPaperSize = new Size[tmpPaperNum];
            for (i = 0; i < tmpPaperNum; i++)
            {
                arrPaperSize[i].Width = Marshal.ReadInt32(pPaperDimBuf, i * 2 * sizeof(UInt32));
                arrPaperSize[i].Height = Marshal.ReadInt32(pPaperDimBuf, i * 2 * sizeof(UInt32) + sizeof(UInt32));
            }
            Marshal.FreeHGlobal(pPaperDimBuf);

            #endregion

            #region 取得情報を用紙サイズ情報リストに登録

            // Cleared only after all three queries succeeded, so a failed refresh keeps the
            // previous printer's entries.
            m_PaperSizeItemList.Clear();
           
            for (i = 0; i < tmpPaperNum; i++)
            {
                PaperSizeItem tmpPaperSizeItem = new PaperSizeItem();
                tmpPaperSizeItem.uiPaperSize = arrPaperList[i];
                tmpPaperSizeItem.strPaperSize = arrPaperNames[i];
                tmpPaperSizeItem.sizPaperSize = arrPaperSize[i];
                m_PaperSizeItemList.Add(tmpPaperSizeItem);
            }

            #endregion
           
            return true;

        }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// 用紙サイズIDの取得
        /// </summary>
        /// <param name="varPaperSize">用紙サイズ名</param>
        /// <param name="pID">用紙サイズID</param>
        /// <returns>true: 正常　false:見つからない</returns>
        public bool GetPaperSizeID(string varPaperSize, ref UInt32 pID)
        {
            // Returns the first item whose name matches exactly and whose ID is non-zero; when
            // nothing matches, pID keeps whatever the caller passed in.
            foreach (PaperSizeItem psItem in m_PaperSizeItemList)
            {
                if (psItem.strPaperSize == varPaperSize && psItem.uiPaperSize != 0)
                {
                    pID = psItem.uiPaperSize;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 最大の用紙サイズIDの取得
        /// </summary>
        /// <param name="pID">用紙サイズID</param>
        /// <returns>true: 正常　false:見つからない</returns>
        public bool FindMaxPaperSizeID(ref UInt32 pID)
        {
            // Starts from the first item and replaces it with any non-zero-ID item that is
            // strictly taller, so on equal heights the earlier item is kept; pID is written with
            // the item kept, the first one included.
            PaperSizeItem tmpPaperSizeItem = m_PaperSizeItemList.FirstOrDefault();
            foreach (PaperSizeItem paperSizeItem in m_PaperSizeItemList)
            {
                if (paperSizeItem.uiPaperSize != 0 && paperSizeItem.sizPaperSize.Height > tmpPaperSizeItem.sizPaperSize.Height)
                {
                    tmpPaperSizeItem = paperSizeItem;
                }
            }
            if (tmpPaperSizeItem != null)
            {
                pID = tmpPaperSizeItem.uiPaperSize;
            }
            // True whenever the list holds at least one item; false only for an empty list.
            return tmpPaperSizeItem != null ? true : false;
        }

        /// <summary>
        /// プリンタ設定開始
        /// </summary>
        /// <param name="targetPrinter">ターゲットプリンタ名</param>
        /// <returns>true: 正常　false: 異常</returns>
        public bool StartPrintSetting(string targetPrinter)
        {
            // The only path that fills the list; a false result from the refresh is passed
            // straight back to the caller.
            if (RefreshPaperSizeItemList(targetPrinter) != true)
            {
                return false;    //用紙サイズリストの更新
            }
            return true;       
        }
        #endregion

    }
}
