/*
 * Coordinates background page-image creation with a consumer that needs the pages in turn. It
 * keeps one TiffStatus per 1-based page, a reader-writer lock over them, and one manual-reset
 * event for the single page currently awaited. A producer records a path with UpdateFilePath and
 * marks the page done with NotifyTiffCreate. The consumer calls WaitTiffCreated with a timeout
 * such as WAIT_CHECK_INTERVAL, checks IsAnotherTaskFailure between calls, and reads GetFilePath
 * once a wait returns false. Cancel only raises that flag and wakes no waiter.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Elp.Config
{
    /// <summary>
    /// TIFF作成イベントクラス
    /// </summary>
    internal class TiffCreateEvent : IDisposable
    {
        /// <summary>
        /// タスクを実行して、処理が完了したかを確認する頻度
        /// </summary>
        public const int WAIT_CHECK_INTERVAL = 500;

        /// <summary>
        /// 解放済みフラグ
        /// </summary>
        /// <value>解放済みの場合はTRUE</value>
        protected bool Disposed { get; set; }

        /// <summary>
        /// TIFF作成対象のページ番号
        /// </summary>
        private int WaitTargetPage { get; set; }

        /// <summary>
        /// 別のTIFF作成タスクより通知を受けて、処理を中断するかどうか
        /// </summary>
        public bool IsAnotherTaskFailure { get; set; }

        /// <summary>
        /// TIFF作成完了状況一覧
        /// </summary>
        private readonly List<TiffStatus> TiffStatusList = new List<TiffStatus>();

        /// <summary>
        /// TIFF完了の同期用
        /// </summary>
        private ManualResetEventSlim waitHandle = new ManualResetEventSlim();

        /// <summary>
        /// TIFFの作成完了しているかの参照用
        /// </summary>
        private ReaderWriterLockSlim locker = new ReaderWriterLockSlim();

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="pageNum">TIFFの作成するページ数</param>
        public TiffCreateEvent(int pageNum)
        {
            // Example: pageNum 3 creates statuses for pages 1 to 3 at indexes 0 to 2; page 0 or 4
            // throws ArgumentOutOfRangeException in the accessors.
            for (int i = 0; i < pageNum; i++)
            {
                var tiffStatus = new TiffStatus();
                TiffStatusList.Add(tiffStatus);
            }

            IsAnotherTaskFailure = false;
            Disposed = false;
        }

        /// <summary>
        /// TIFF作成完了状況取得
        /// </summary>
        /// <param name="targetPage">参照先のページ</param>
        /// <returns>targetPageのTIFF作成完了状況</returns>
        private bool GetTiffListSatus(int targetPage)
        {
            // Callers already hold the lock; this helper takes none.
            int targetIndex = targetPage - 1;
            return TiffStatusList[targetIndex].IsCreated;
        }

        /// <summary>
        /// TIFF作成完了状況の更新
        /// </summary>
        /// <param name="targetPage">更新先のページ</param>
        private void UpdateTiffListStatus(int targetPage)
        {
            int targetIndex = targetPage - 1;
            TiffStatusList[targetIndex].IsCreated = true;
        }

        /// <summary>
        /// TIFFファイルパスの更新
        /// </summary>
        /// <param name="targetPage">更新先のページ</param>
        /// <param name="filePath">TIFFファイルのパス</param>
        public void UpdateFilePath(int targetPage, string filePath)
        {
            locker.EnterWriteLock();
            try
            {
                int targetIndex = targetPage - 1;
                TiffStatusList[targetIndex].FilePath = filePath;
            }
            finally
            {
                locker.ExitWriteLock();
            }
        }

        /// <summary>
        /// TIFFファイルパスの取得
        /// </summary>
        /// <param name="targetPage">取得先のページ</param>
        /// <returns>TIFFファイルパス</returns>
        public string GetFilePath(int targetPage)
        {
            locker.EnterReadLock();
            try
            {
                int targetIndex = targetPage - 1;
                return TiffStatusList[targetIndex].FilePath;
            }
            finally
            {
                locker.ExitReadLock();
            }
        }

        /// <summary>
        /// TIFF作成完了を通知
        /// </summary>
        /// <param name="targetPage">作成完了したページ</param>
        public void NotifyTiffCreate(int targetPage)
        {
            locker.EnterWriteLock();
            try
            {
                UpdateTiffListStatus(targetPage);
                // Only the page a waiter registered sets the event. WaitTargetPage starts at 0,
                // which matches no page, so notifications before any wait only update the status.
                if (WaitTargetPage == targetPage)
                {
                    waitHandle.Set();
                }
            }
            finally
            {
                locker.ExitWriteLock();
            }
        }

        /// <summary>
        /// 指定ページのTIFFが作成完了するまで待つ
        /// </summary>
        /// <param name="targetPage">作成対象のページ</param>
        /// <param name="waitCheckInterval">TIFFが作成したかを確認する時間（ミリ秒単位）</param>
        /// <returns>タイムアウトしたかどうか</returns>
        public bool WaitTiffCreated(int targetPage, int waitCheckInterval)
        {
            // Returns true when the wait timed out, and false when the page was already created or
            // was signalled in time.
            locker.EnterReadLock();
            try
            {
                if (!GetTiffListSatus(targetPage))
                {
                    // The page is registered before the read lock is released, so a
                    // NotifyTiffCreate arriving between the release and Wait still sets the event
                    // and Wait returns at once.
                    WaitTargetPage = targetPage;
                    // The read lock must be released before waiting, or NotifyTiffCreate could
                    // never enter its write lock and every wait would time out.
                    locker.ExitReadLock();
                    return !waitHandle.Wait(waitCheckInterval);
                }

                return false;
            }
            finally
            {
                // Reset after every call so the next wait starts unsignalled; the IsReadLockHeld
                // check avoids exiting a lock already released above.
                waitHandle.Reset();
                if (locker.IsReadLockHeld)
                {
                    locker.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// 処理を中断します。
        /// </summary>
        public void Cancel()
        {
            // Only sets the flag; code calling WaitTiffCreated has to check it.
            IsAnotherTaskFailure = true;
        }

        /// <summary>
        /// オブジェクト解放
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// オブジェクト解放処理
        /// </summary>
        /// <param name="disposing">リソース解放の可否</param>
        protected virtual void Dispose(bool disposing)
        {
            if (Disposed)
            {
                return;
            }

            if (disposing)
            {
                // After this the fields are null, so any later wait, notify or path call on this
                // object throws NullReferenceException.
                waitHandle.Dispose();
                waitHandle = null;
                locker.Dispose();
                locker = null;
            }

            Disposed = true;
        }
    }
}
