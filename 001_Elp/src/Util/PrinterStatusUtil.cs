/*
 * Reads printer state for the printing flow. IsPause and IsWorkOffline refresh a PrintQueue and
 * report its paused flag or its offline attribute bit, and log when the condition holds.
 * IsSetStartTime refreshes the queue, turns its start and until times into local clock times
 * through Int2LocalTime, and decides whether the current time falls outside that printing window.
 * GetFormCount opens the printer by name through native calls, gets the form count from two
 * EnumForms passes, and always releases the handle and the buffer.
 */
using Elp.Config;
using Elp.Log;
using System;
using System.Printing;
using System.Runtime.InteropServices;

namespace Elp.Util
{
    /// <summary>
    /// プリンタの状態を調査する静的クラスです。
    /// </summary>
    public static class PrinterStatusUtil
    {
        /// <summary>
        /// プリンタが停止中かどうかを返します。
        /// </summary>
        /// <param name="queue">プリントキュー</param>
        /// <returns>true=停止中、false=稼働中</returns>
        public static bool IsPause(PrintQueue queue)
        {
            // Refresh re-reads the queue from the print server; without it IsPaused would reflect
            // the state cached when the PrintQueue was created or last refreshed.
            queue.Refresh();

            //PAUSED状態
            if (queue.IsPaused)
            {
                Logger.WriteLine(queue.FullName + " is Paused!!!");
            }

            return queue.IsPaused;
        }

        /// <summary>
        /// プリンタがオフラインかどうかを返します。
        /// </summary>
        /// <param name="queue">プリントキュー</param>
        /// <returns>true=オフライン、false=オンライン</returns>
        public static bool IsWorkOffline(PrintQueue queue)
        {
            queue.Refresh();

            // QueueAttributes is masked with the 0x400 bit from PRINTER_ATTRIBUTE, so the result
            // is true only when that bit is set, whatever other attribute bits are present.
            bool ret = ((int)queue.QueueAttributes & (int)PRINTER_ATTRIBUTE.WORK_OFFLINE) == (int)PRINTER_ATTRIBUTE.WORK_OFFLINE;

            if (ret)
            {
                Logger.WriteLine(queue.FullName + " is WorkOffline!!!");
            }

            return ret;
        }

        /// <summary>
        /// [開始時刻]時間指定印刷中かどうかを返します。
        /// </summary>
        /// <param name="queue">プリントキュー</param>
        /// <param name="strStartTime">印刷開始時間を文字列で格納する</param>
        /// <returns>true=[開始時刻]時間指定印刷中、false=印刷処理開始中</returns>
        public static bool IsSetStartTime(PrintQueue queue, out String strStartTime)
        {
            queue.Refresh();

            Logger.WriteLine("StartTimeCheck[" + queue.FullName + "]");
            Logger.WriteLine("StartTimeOfDay[" + queue.StartTimeOfDay + "],UntilTimeOfDay[" + queue.UntilTimeOfDay + "]");

            // The out parameter is assigned before any return, so callers always get an empty
            // string when false is returned.
            strStartTime = string.Empty;

            //プロパティが取得できない場合何もしない
            if (queue.StartTimeOfDay == queue.UntilTimeOfDay)
            {
                // StartTimeOfDay and UntilTimeOfDay are minutes after UTC midnight; equal values
                // are treated as having no window, so no scheduled wait is reported.
                return false;
            }

            bool ret = true;

            //確認からの印刷開始時刻を取得する
            DateTime startTime = Int2LocalTime(queue.StartTimeOfDay);
            //確認からの印刷終了時刻を取得する
            DateTime endTime = Int2LocalTime(queue.UntilTimeOfDay);
            //ローカル時刻を取得する
            DateTime localTime = DateTime.Now;

            Logger.WriteLine("startTime[" + startTime + "]");
            Logger.WriteLine("endTime[" + endTime + "]");
            Logger.WriteLine("localTime[" + localTime + "]");

            //翌日の時間変更判定
            if (startTime.Hour > endTime.Hour)
            {
                // A start hour later than the end hour means the window crosses local midnight,
                // for example 22:00 to 06:00, so the end moves to the next day and the overnight
                // branch below is taken.
                endTime = endTime.AddDays(1);
            }
            else if (startTime.Hour == endTime.Hour)
            {
                // When both bounds share an hour, a start minute later than the end minute means
                // the window crosses midnight.
                if (startTime.Minute > endTime.Minute)
                {
                    endTime = endTime.AddDays(1);
                }
            }

            //印刷開始時刻にLocalTimeがあるかどうか
            //日付指定がある場合
            if (endTime.Date > startTime.Date)
            {
                // Overnight branch: ret becomes false (inside the window) when the local hour is
                // after the start hour or before the end hour. The start hour counts from its
                // minute inclusive, and the end hour counts up to its minute exclusive. Example:
                // with a 22:00–06:00 window, 23:15 gives 22 < 23 and so false, while 12:30 matches
                // no test and stays true.
                if (startTime.Hour < localTime.Hour || localTime.Hour < endTime.Hour)
                {
                    ret = false;
                }
                else if (startTime.Hour == localTime.Hour)
                {
                    if (startTime.Minute <= localTime.Minute)
                    {
                        ret = false;
                    }
                }
                else if (endTime.Hour == localTime.Hour)
                {
                    if (localTime.Minute < endTime.Minute)
                    {
                        ret = false;
                    }
                }
            }
            //日付指定がない場合（Day)
            else
            {
                // Same-day branch: the hour must lie strictly between the start and end hours, and
                // the boundary hours are decided by minutes. Example: with a 09:00–17:00 window,
                // 08:30 stays true, while 09:00 becomes false because 0 <= 0.
                if (startTime.Hour < localTime.Hour && localTime.Hour < endTime.Hour)
                {
                    ret = false;
                }
                else if (startTime.Hour == localTime.Hour)
                {
                    if (startTime.Minute <= localTime.Minute)
                    {
                        ret = false;
                    }
                }
                else if (localTime.Hour == endTime.Hour)
                {
                    if (localTime.Minute < endTime.Minute)
                    {
                        ret = false;
                    }
                }
            }

            if (ret)
            {
                // Only a waiting result fills the out string, using the current culture's short
                // time pattern, for example "22:00".
                strStartTime = startTime.ToShortTimeString();
            }

            return ret;
        }

        /// <summary>
        /// プリンタで設定されているフォーム数を返します。
        /// </summary>
        /// <param name="targetPrinter">設定先プリンタ名</param>
        /// <returns>フォーム数</returns>
        public static int GetFormCount(String targetPrinter)
        {
            uint numFormsReceived = 0;
            IntPtr hPrinter = IntPtr.Zero;

            // The printer is opened before the try block, so a failed open throws with the Win32
            // error code as its message and leaves nothing to close.
            if (!NativeMethods.OpenPrinter(targetPrinter, out hPrinter, IntPtr.Zero))
            {
                throw new Exception(Marshal.GetLastWin32Error().ToString());
            }

            IntPtr pFormArray = IntPtr.Zero;

            try
            {
                uint cbNeeded = 0;

                // The first EnumForms call passes a null buffer of size 0 only to learn how many
                // bytes the level-1 form array needs; its return value is ignored.
                NativeMethods.EnumForms(hPrinter, 1, IntPtr.Zero, 0, ref cbNeeded, ref numFormsReceived);

                // cbNeeded is unsigned, so this catches only zero, which throws an Exception with
                // no message.
                if (cbNeeded <= 0)
                {
                    throw new Exception();
                }

                // The uint size is converted to int through its string form; int.Parse throws
                // OverflowException for sizes above int.MaxValue.
                pFormArray = Marshal.AllocHGlobal(int.Parse(cbNeeded.ToString()));

                // The second call fills the buffer and sets numFormsReceived; the form data itself
                // is never read, and only the count is returned.
                if (!NativeMethods.EnumForms(hPrinter, 1, pFormArray, cbNeeded, ref cbNeeded, ref numFormsReceived))
                {
                    throw new Exception(Marshal.GetLastWin32Error().ToString());
                }
            }
            finally
            {
                // The handle is closed on every path after a successful open; Marshal.FreeHGlobal
                // does nothing for IntPtr.Zero, so a throw before allocation also passes through
                // here without error.
                NativeMethods.ClosePrinter(hPrinter);
                Marshal.FreeHGlobal(pFormArray);
            }

            return (int)numFormsReceived;
        }

        /// <summary>
        /// プリンタ属性のビット演算用列挙体です。
        /// </summary>
        [Flags]
        private enum PRINTER_ATTRIBUTE
        {
            WORK_OFFLINE = 0x00000400,
        }

        /// <summary>
        /// プリンタの状態のビット演算用列挙体です。
        /// </summary>
        [Flags]
        private enum PRINTER_STATUS
        {
            PAUSED = 0x00000001,
        }

        /// <summary>
        /// GMT基準の時刻から時分を変換し　時分からローカル時間に変換する
        /// </summary>
        /// <param name="minutesAfterUTCMidnight"></param>
        /// <returns></returns>
        private static DateTime Int2LocalTime(int minutesAfterUTCMidnight)
        {
            //UTCの常時を取得する
            DateTime currentTimeOfDayUTC = DateTime.UtcNow;

            // Midnight of the current UTC date plus the given minutes, converted to local time.
            // Example: 540 minutes is 09:00 UTC, which becomes 18:00 local in a UTC+9 zone. The
            // local date can differ from the UTC date near midnight.
            DateTime DT1 = new DateTime(currentTimeOfDayUTC.Year, currentTimeOfDayUTC.Month, currentTimeOfDayUTC.Day, 0, 0, 0, DateTimeKind.Utc);
            DateTime DT2 = DT1.AddMinutes(minutesAfterUTCMidnight);

            //UTC時刻だったものをローカル変換する
            return DT2.ToLocalTime();
        }
    }
}
