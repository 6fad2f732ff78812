/*
 * Computes where images go on print pages and numbers placed elements in reading order. Both
 * CreateArrangeData overloads walk the images in order and ask an AutoArrangeBase strategy for
 * candidate points. CalcInterval then pads each candidate with the margin, and TryArrange accepts
 * or rejects it. When a candidate is rejected, the code wraps to a new row, then to a new page,
 * and on the final permitted page it forces a placement. Each call first stores two delegates
 * chosen from the strategy in static fields that TryArrange reads, so they must be set before any
 * TryArrange call. GetIndexedCollection likewise stores the collection in a static field and
 * numbers unnumbered elements band by band until none has ObjectNum 0.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;

namespace Elp.Command
{
    /// <summary>
    /// 自動配置関数のユーティリティ
    /// </summary>
    public static class AutoArrangeUtil
    {
        /// <summary>
        /// 自動配置情報のデータ型
        /// </summary>
        public struct AutoArrangeData
        {
            /// <summary>
            /// ページ数
            /// </summary>
            public int Page;

            /// <summary>
            /// 画像領域情報
            /// </summary>
            public Rect ImageArea;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="page">ページ数</param>
            /// <param name="imageArea">画像領域</param>
            public AutoArrangeData(int page, Rect imageArea)
            {
                // Page is the zero-based page index taken from the caller's outer loop. ImageArea
                // holds the exact position and size in page coordinates, without the rounding
                // TryArrange applies for its fit test.
                Page = page;
                ImageArea = imageArea;
            }
        }

        /// <summary>
        /// 自動配置実行結果データ
        /// </summary>
        public struct TryArrangeResult
        {
            /// <summary>
            /// 自動配置関連情報
            /// </summary>
            public AutoArrangeData ArrangaData;

            /// <summary>
            /// 現在の配置列の最大値
            /// </summary>
            public double PreColumnMax;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="arrangaData">自動配置用データ</param>
            /// <param name="preColumnMax">現在の配置列の最大値</param>
            public TryArrangeResult(AutoArrangeData arrangaData, double preColumnMax)
            {
                // Pairs an accepted placement with the row-end value the updatePreValue delegate
                // computed for it, so the caller can carry that value forward as its new
                // preColumnMax.
                ArrangaData = arrangaData;
                PreColumnMax = preColumnMax;
            }
        }

        /// <summary>
        /// 配置に必要な情報
        /// </summary>
        public struct TryArrangeArgs
        {
            /// <summary>
            /// 配置チャレンジ位置
            /// </summary>
            public Point TryPutPos;

            /// <summary>
            /// 配置対象情報
            /// </summary>
            public ImageInfo PutTarget;

            /// <summary>
            /// 配置可能領域
            /// </summary>
            public Rect PutableArea;

            /// <summary>
            /// ページ番号
            /// </summary>
            public int PageCount;

            /// <summary>
            /// データ衝突判定用データ
            /// </summary>
            public double PostColumnValue;

            /// <summary>
            /// データ衝突判定用データ
            /// </summary>
            public double CurrentColumnValue;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="tryPutPos">配置チャレンジ位置</param>
            /// <param name="putTarget">配置対象情報</param>
            /// <param name="putableArea">配置可能領域</param>
            /// <param name="pageCount">ページ番号</param>
            /// <param name="postColumnValue">データ衝突判定用データ</param>
            /// <param name="currentColumnValue">データ衝突判定用データ</param>
            public TryArrangeArgs(Point tryPutPos, ImageInfo putTarget, Rect putableArea, int pageCount,
                double postColumnValue, double currentColumnValue)
            {
                // PostColumnValue carries the caller's preColumnMax, the furthest row end reached
                // so far. CurrentColumnValue carries its tempCurrentColumn, the line on which the
                // current row starts. TryArrange feeds both to updatePreValue when it accepts a
                // candidate.
                TryPutPos = tryPutPos;
                PutTarget = putTarget;
                PutableArea = putableArea;
                PageCount = pageCount;
                PostColumnValue = postColumnValue;
                CurrentColumnValue = currentColumnValue;
            }
        }

        /// <summary>
        /// 指定された欠けなし自動配置条件に沿って
        /// 自動配置データコレクションを作成する
        /// </summary>
        /// <param name="arrangeType">自動配置条件</param>
        /// <param name="arrangeMargin">自動配置間隔</param>
        /// <param name="paperWidth">用紙横幅</param>
        /// <param name="paperHeight">用紙高さ</param>
        /// <param name="orgImage">原寸画像か否か</param>
        /// <param name="imageinfoCollection">配置対象の画像情報コレクション</param>
        /// <returns></returns>
        public static List<AutoArrangeData> CreateArrangeData(AutoArrangeBase arrangeType, double arrangeMargin,
            double paperWidth, double paperHeight, bool orgImage, IList<ImageInfo> imageinfoCollection = null)
        {
            // The result holds one entry per placed image in input order, each tagged with the
            // page on which it was accepted. An image that ends a page is retried first on the
            // next page rather than dropped.
            var retList = new List<AutoArrangeData>();

            TryArrangeResult? tryArrangeRet;
            var pageCount = 0;
            var currentImageCount = 0;
            var preColumnMax = 0.0;
            // tryCurrentColumn starts true and is only ever set to true again, so the
            // first-of-page branch below depends only on preColumnMax.
            var tryCurrentColumn = true;

            // データ操作用キャスト
            var targets = imageinfoCollection.Cast<PageElement>();

            // 自動配置条件用代入
            updatePreValue = GetUpdatePreValueDelegate(arrangeType);
            // Both delegates live in static fields that TryArrange reads, so they are set here
            // before any TryArrange call, and a later call with another strategy replaces them.
            // imageinfoCollection defaults to null but is enumerated just above, so callers must
            // supply it.
            logicalPageIntersect = GetValidateIntersectDelegate(arrangeType);
            // imageCount bounds the page loop: if every image needed its own page, imageCount
            // pages would suffice. The page with index imageCount - 1 is treated as the last one,
            // where placement is forced.
            var imageCount = targets.Count();

            // 面付け先のサイズ取得
            var logicalPage = new Rect(0, 0, paperWidth, paperHeight);

            // 配置開始
            for (pageCount = 0; pageCount < imageCount; pageCount++)
            {
                // ページごとに配置列の位置を初期化する
                var tempCurrentColumn = 0.0;

                // 前列の終端の最大値の更新
                if (SizeUnitConvertUtil.ToOneTenthMmFloor(preColumnMax)
                    <= SizeUnitConvertUtil.ToOneTenthMmCeiling(tempCurrentColumn))
                {
                    // This runs at every page start with tempCurrentColumn just reset to 0.
                    // preColumnMax becomes 0 whenever its ToOneTenthMmFloor value is not above 0,
                    // so the page's first image can take the top-of-paper branch.
                    preColumnMax = tempCurrentColumn;
                }

                // 列の原点について初期化してオブジェクトごとの配置をする
                var arrangeCount = 0;
                // currentImageCount is not reset per page, so each page resumes at the first image
                // not yet placed.
                for (; currentImageCount < targets.Count(); currentImageCount++)
                {
                    var item = targets.ElementAt(currentImageCount);

                    // nullableでcontinueを回避させる
                    tryArrangeRet = null;

                    // A null element fails this type test and is skipped, leaving no entry for it
                    // in the result.
                    if (item is ImageInfo)
                    {
                        var imageinfo = (ImageInfo) item;
                        // imageInfoSize is the local size used for candidate calculation. In
                        // original-size mode, both it and the ImageInfo's own Width and Height are
                        // overwritten, so the caller's objects are resized as a side effect.
                        var imageInfoSize = new Size(imageinfo.Width, imageinfo.Height);

                        // 原寸の場合は寸法を変更する
                        if (orgImage)
                        {
                            // 原寸高、原寸横
                            var oH = imageinfo.OrgHeight;
                            var oW = imageinfo.OrgWidth;
                            // When the trim rectangle differs from its default, the trimmed width
                            // and height replace the original dimensions.
                            if (imageinfo.DefaultTrimRect != imageinfo.TrimRect)
                            {
                                // 外トンボ編集領域プロパティ値を設定し直す
                                oW = imageinfo.TrimRect.Width;
                                oH = imageinfo.TrimRect.Height;
                            }
                            imageInfoSize.Width = oW;
                            imageInfoSize.Height = oH;
                            imageinfo.Width = oW;
                            imageinfo.Height = oH;

                            // For quarter turns, the stored width and height are swapped so the
                            // layout uses the rotated footprint. For example, a 100 x 150 image at
                            // 90 degrees is placed as 150 x 100. Any other angle, including 180,
                            // keeps the unrotated size.
                            if (imageinfo.RotateAngle == -90
                                || imageinfo.RotateAngle == 90
                                || imageinfo.RotateAngle == -270
                                || imageinfo.RotateAngle == 270)
                            {
                                // 引っくり返して考える
                                var itemHeight = imageinfo.Height;
                                imageinfo.Height = imageinfo.Width;
                                imageinfo.Width = itemHeight;

                                imageInfoSize.Width = imageinfo.Width;
                                imageInfoSize.Height = imageinfo.Height;

                            }

                            // 用紙高さ・幅を超えている場合は
                            // 超えない比率で画像サイズを調整する
                            if (paperWidth.SafeLessThan(imageinfo.Width)
                                || paperHeight.SafeLessThan(imageinfo.Height))
                            {
                                // One factor for both axes keeps the aspect ratio. For example, on
                                // 200 x 300 paper a 400 x 300 image gives min(0.5, 1.0) = 0.5 and
                                // becomes 200 x 150, exactly as wide as the paper.
                                var magni = Math.Min(paperWidth / imageinfo.Width, paperHeight / imageinfo.Height);
                                oW = imageinfo.Width * magni;
                                oH = imageinfo.Height * magni;
                                imageInfoSize.Width = oW;
                                imageInfoSize.Height = oH;
                                imageinfo.Width = oW;
                                imageinfo.Height = oH;
                            }
                        }

                        // This branch handles a page's first image when no earlier row ends below
                        // the current line. The image is put at the strategy's top position on
                        // that line without any fit test.
                        if (arrangeCount == 0
                            && tempCurrentColumn >= preColumnMax)
                        {
                            // 1個目は、配置可能領域で、前のデータ列から押し出された場合は
                            // 左上頂点座標をスタートに配置する
                            var firstPutPos = arrangeType.GetPaperTopPos(logicalPage, imageInfoSize);
                            var imageArea = new Rect(
                                firstPutPos.X, tempCurrentColumn,
                                imageInfoSize.Width, imageInfoSize.Height);
                            tryArrangeRet = new TryArrangeResult(
                                new AutoArrangeData(pageCount, imageArea),
                                updatePreValue(preColumnMax, tempCurrentColumn, imageinfo));
                        }
                        else
                        {
                            var nextPos = new Point();

                            if (arrangeCount != 0)
                            {
                                // 1個目以上の場合は、前の領域を見て
                                // 次の配置場所を考える
                                var preObjArea = retList.Last().ImageArea;
                                // arrangeCount is nonzero only after an image was added on this
                                // page, so retList.Last() is the previous image on the same page,
                                // and the strategy places the new one next to it on the current
                                // line.
                                nextPos = arrangeType.GetFirstCandidatePoint(preObjArea,
                                    imageInfoSize, tempCurrentColumn);
                            }
                            else if (tryCurrentColumn
                                     && preColumnMax > logicalPage.Top)
                            {
                                // 2ページ目以降の先頭は
                                // 配置可能領域を超える場合再評価して配置する

                                // 後に座標再評価を行うのでここでは厳しめの配置を行う
                                nextPos = arrangeType.GetPaperTopPos(logicalPage, imageInfoSize);
                                // A page's first image with an earlier row end still below the top
                                // starts on that row end. tempCurrentColumn follows it so that
                                // later row bookkeeping matches the candidate's line.
                                nextPos.Y = preColumnMax;
                                tempCurrentColumn = preColumnMax;
                            }
                            // CalcInterval lets the strategy apply arrangeMargin to the raw
                            // candidate. TryArrange then tests the adjusted point against the
                            // whole page.
                            nextPos = arrangeType.CalcInterval(
                                arrangeMargin, nextPos, logicalPage, imageInfoSize);

                            // 候補点の評価を行う
                            if (!TryArrange(new TryArrangeArgs(
                                nextPos,
                                imageinfo,
                                logicalPage,
                                pageCount,
                                preColumnMax,
                                tempCurrentColumn),
                                out tryArrangeRet))
                            {
                                // 第二候補で配置評価

                                // 改行処理を行う
                                tempCurrentColumn = preColumnMax + arrangeMargin;

                                // Wrapping starts the new row one margin past the furthest row end
                                // so far. For example, preColumnMax 80 and margin 2 give a line of
                                // 82, and the strategy supplies the row's starting corner on that
                                // line.
                                var secondPos = arrangeType.GetSecondCandidatePoint(logicalPage,
                                    new Size(imageInfoSize.Width, imageInfoSize.Height), tempCurrentColumn);
                                secondPos = arrangeType.CalcInterval(
                                    arrangeMargin, secondPos, logicalPage, imageInfoSize);

                                if (!TryArrange(new TryArrangeArgs(
                                    secondPos,
                                    imageinfo,
                                    logicalPage,
                                    pageCount,
                                    preColumnMax,
                                    tempCurrentColumn),
                                    out tryArrangeRet))
                                {
                                    // 第一、第二候補が失敗
                                    if (pageCount != imageCount - 1)
                                    {
                                        // 1ページに面付けできない事実が発覚したので、
                                        // プロパティを初期化し次のページで配置し直す
                                        preColumnMax = 0;
                                        // Before the last page, an image that fits neither
                                        // candidate ends the page. preColumnMax is cleared, and
                                        // the break skips the inner loop's increment, so the same
                                        // image is tried first on the next page.
                                        break;
                                    }
                                    // 最後のページのため面付け可能性は捨てて、
                                    // 最後の配置候補点で代入処理を行う
                                    var lastPos = arrangeType.GetPaperLastPos(logicalPage, imageInfoSize.Width);

                                    // On the final page the fit test is switched off by doValid
                                    // false. The image is therefore always recorded at the
                                    // strategy's last position, even if it overflows the page.
                                    TryArrange(
                                        new TryArrangeArgs(
                                            lastPos,
                                            imageinfo,
                                            logicalPage,
                                            pageCount,
                                            preColumnMax,
                                            tempCurrentColumn),
                                        out tryArrangeRet,
                                        false);
                                }
                            }
                        }

                        // Every path inside the ImageInfo branch that reaches this point has
                        // produced a placement. It is recorded, and its row end becomes
                        // preColumnMax for the next image.
                        if (tryArrangeRet != null)
                        {
                            var arrangeTry = tryArrangeRet.Value;
                            retList.Add(arrangeTry.ArrangaData);
                            preColumnMax = arrangeTry.PreColumnMax;
                            arrangeCount++;
                            tryCurrentColumn = true;
                        }
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// 論理ページに配置済みのオブジェクトに続けて
        /// 原寸で自動配置データコレクションを作成する
        /// </summary>
        /// <param name="lp">論理ページ情報</param>
        /// <param name="arrangeType">自動配置条件</param>
        /// <param name="arrangeMargin">自動配置間隔</param>
        /// <param name="imageinfoCollection">配置対象の画像情報コレクション</param>
        /// <returns></returns>
        public static List<AutoArrangeData> CreateArrangeData(LogicalPage lp, AutoArrangeBase arrangeType,
            double arrangeMargin, IList<ImageInfo> imageinfoCollection = null)
        {
            // This overload continues a logical page that may already hold objects. The first page
            // starts after those objects, and later pages start empty. The layout rectangle below
            // starts at the origin with the size between the page's corner points, so candidates
            // are relative to the page rather than to its absolute Points.
            var retList = new List<AutoArrangeData>();

            TryArrangeResult? tryArrangeRet;
            var pageCount = 0;
            var currentImageCount = 0;
            var preColumnMax = 0.0;
            var tempCurrentColumn = 0.0;

            // 自動配置条件用代入
            updatePreValue = GetUpdatePreValueDelegate(arrangeType);
            logicalPageIntersect = GetValidateIntersectDelegate(arrangeType);
            // Here the page loop runs imageCount + 1 times, and placement is forced only when
            // pageCount equals imageCount, one page later than in the paper overload.
            var imageCount = imageinfoCollection.Count();

            // 面付け先のサイズ取得
            var logicalPage = new Rect(new Size(
                lp.Points[PointDefine.RIGHT_BOTTOM_INDEX].X - lp.Points[PointDefine.LEFT_TOP_INDEX].X,
                lp.Points[PointDefine.RIGHT_BOTTOM_INDEX].Y - lp.Points[PointDefine.LEFT_TOP_INDEX].Y));

            // 配置済みのオブジェクト数
            var arrangeCount = lp.ObjectCollection.Count;

            // 配置開始
            for (pageCount = 0; pageCount <= imageCount; pageCount++)
            {
                tempCurrentColumn = 0.0;

                // 2ページ目以降は配置済みのオブジェクトがない
                if (pageCount > 0)
                {
                    // Existing objects only affect the first page. From the second page on, each
                    // page's first image takes the top-of-page branch.
                    arrangeCount = 0;
                }

                // 前列の終端の最大値の更新
                if (SizeUnitConvertUtil.ToOneTenthMmFloor(preColumnMax)
                    <= SizeUnitConvertUtil.ToOneTenthMmCeiling(tempCurrentColumn))
                {
                    preColumnMax = tempCurrentColumn;
                }

                // As in the paper overload, the image index carries over between pages, so a page
                // resumes at the first unplaced image.
                for (; currentImageCount < imageinfoCollection.Count(); currentImageCount++)
                {
                    var imageinfo = imageinfoCollection.ElementAt(currentImageCount);

                    // nullableでcontinueを回避させる
                    tryArrangeRet = null;

                    // Every image is reset to its original dimensions without regard to trim or
                    // rotation, and the ImageInfo itself is resized in place.
                    var imageInfoSize = new Size(imageinfo.Width, imageinfo.Height);

                    // 原寸高、原寸横
                    var oH = imageinfo.OrgHeight;
                    var oW = imageinfo.OrgWidth;
                    imageInfoSize.Width = oW;
                    imageInfoSize.Height = oH;
                    imageinfo.Width = oW;
                    imageinfo.Height = oH;

                    // 論理ページの高さ・幅を超えている場合は
                    // 超えない比率で画像サイズを調整する
                    if (lp.OrgWidth.SafeLessThan(imageinfo.Width)
                        || lp.OrgHeight.SafeLessThan(imageinfo.Height))
                    {
                        // The factor is also stored in ScaleRate, while images that already fit
                        // keep their existing ScaleRate. For example, a 100 x 100 logical page and
                        // a 200 x 50 image give min(0.5, 2) = 0.5, so the image becomes 100 x 25.
                        var magni = Math.Min(lp.OrgWidth / imageinfo.Width, lp.OrgHeight / imageinfo.Height);
                        oW = imageinfo.Width * magni;
                        oH = imageinfo.Height * magni;
                        imageInfoSize.Width = oW;
                        imageInfoSize.Height = oH;
                        imageinfo.Width = oW;
                        imageinfo.Height = oH;
                        imageinfo.ScaleRate = magni;
                    }

                    // This branch is reached on the first page only when the logical page holds no
                    // objects, and on every later page for its first image. Again no fit test is
                    // made.
                    if (arrangeCount == 0)
                    {
                        // 配置済みのオブジェクトがない場合は
                        // 用紙の先頭位置から配置する
                        var firstPutPos = arrangeType.GetPaperTopPos(logicalPage, imageInfoSize);
                        var imageArea = new Rect(
                            firstPutPos.X, tempCurrentColumn,
                            imageInfoSize.Width, imageInfoSize.Height);
                        tryArrangeRet = new TryArrangeResult(
                            new AutoArrangeData(pageCount, imageArea),
                            updatePreValue(preColumnMax, tempCurrentColumn, imageinfo));
                    }
                    else
                    {
                        var nextPos = new Point();

                        // currentImageCount 0 with arrangeCount nonzero means the first new image
                        // on a page that already holds objects. The strategy derives the
                        // candidate, the row end and the current line from those objects, because
                        // retList is still empty.
                        if (currentImageCount == 0)
                        {
                            // 配置済みのオブジェクトから
                            // 最初の配置候補点と配置列を求める
                            nextPos = arrangeType.GetPartialReArrangeTopPos(lp, imageInfoSize);
                            preColumnMax = arrangeType.GetPartialReArrangeNextLine(lp);
                            tempCurrentColumn = arrangeType.GetPartialReArrangeLine(nextPos);
                        }
                        else
                        {
                            // 前の領域を見て次の配置場所を考える
                            nextPos = arrangeType.GetFirstCandidatePoint(
                                retList[currentImageCount - 1].ImageArea, imageInfoSize, tempCurrentColumn);
                        }
                        nextPos = arrangeType.CalcInterval(
                            arrangeMargin, nextPos, logicalPage, imageInfoSize);

                        // 候補点の評価を行う
                        if (!TryArrange(new TryArrangeArgs(
                            nextPos,
                            imageinfo,
                            logicalPage,
                            pageCount,
                            preColumnMax,
                            tempCurrentColumn),
                            out tryArrangeRet))
                        {
                            // 改行処理を行い第二候補で配置評価
                            tempCurrentColumn = preColumnMax + arrangeMargin;

                            // Wrapping: the new row starts one margin past the furthest row end,
                            // and the strategy supplies the starting corner on that line.
                            var secondPos = arrangeType.GetSecondCandidatePoint(logicalPage,
                                new Size(imageInfoSize.Width, imageInfoSize.Height), tempCurrentColumn);
                            secondPos = arrangeType.CalcInterval(
                                arrangeMargin, secondPos, logicalPage, imageInfoSize);

                            if (!TryArrange(new TryArrangeArgs(
                                secondPos,
                                imageinfo,
                                logicalPage,
                                pageCount,
                                preColumnMax,
                                tempCurrentColumn),
                                out tryArrangeRet))
                            {
                                // 第一、第二候補が失敗
                                if (pageCount != imageCount)
                                {
                                    // 次のページで配置し直す
                                    preColumnMax = 0;
                                    // Before the final permitted page, the row end is cleared and
                                    // this image is retried on the next page, because the break
                                    // skips the index increment.
                                    break;
                                }
                                // 最後のページのため面付け可能性は捨てて、
                                // 最後の配置候補点で代入処理を行う
                                var lastPos = arrangeType.GetPaperLastPos(logicalPage, imageInfoSize.Width);

                                // On the final page the fit test is disabled, so the image is
                                // recorded at the strategy's last position even if it overflows.
                                TryArrange(
                                    new TryArrangeArgs(
                                        lastPos,
                                        imageinfo,
                                        logicalPage,
                                        pageCount,
                                        preColumnMax,
                                        tempCurrentColumn),
                                    out tryArrangeRet,
                                    false);
                            }
                        }
                    }

                    // The accepted placement is recorded and its row end carried forward.
                    if (tryArrangeRet != null)
                    {
                        var arrangeTry = tryArrangeRet.Value;
                        retList.Add(arrangeTry.ArrangaData);
                        preColumnMax = arrangeTry.PreColumnMax;
                        arrangeCount++;
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// 指定された設定で、整列の並べ替えを行った
        /// 整列オブジェクトのコレクションを返す
        /// </summary>
        /// <param name="collection">整列前のデータコレクション</param>
        /// <param name="arrangeType">整列条件タイプ</param>
        /// <returns></returns>
        public static ObservableCollection<PageElement> GetIndexedCollection(
            ObservableCollection<PageElement> collection,
            AutoArrangeBase arrangeType)
        {
            // The collection is stored in a static field that the indexing helpers read. Elements
            // are numbered in place, so the returned object is the same collection that was passed
            // in. Elements that already have a nonzero ObjectNum keep it, and new numbers continue
            // after the highest one.
            AutoArrangeUtil.collection = collection;
            AddObjectIndex(arrangeType);
            return AutoArrangeUtil.collection;
        }

        #region インデックスを付与する処理 静的メソッド

        /// <summary>
        /// オブジェクトにインデックスを付与する処理
        /// </summary>
        private static void AddObjectIndex(AutoArrangeBase arrangeType)
        {
            var targetCount = collection.Count;
            // Z orders select bands by Top and other orders by Left. An empty collection skips the
            // loop entirely.
            var judgeLineFunc = IsOrderTypeZ(arrangeType)
                ? (Func<PageElement, double>)((pe) => pe.Top)
                : (pe) => pe.Left;
            for (var count = 0; count < targetCount; count++)
            {
                // Each pass numbers one band. Passes repeat until no ObjectNum 0 remains or the
                // fail counter exceeds targetCount + 1, which ends the loop if some element is
                // never selected. Once everything is numbered, later outer iterations run one
                // AddIndex each that finds nothing to number.
                for (var fail = 0; ; fail++)
                {
                    // インデックスを設定していく処理
                    AddIndex(arrangeType.GetObjectNumJudgeLine(collection), judgeLineFunc, arrangeType);

                    // 終了判定
                    if (ValidateAllAddedIndex() || fail > targetCount + 1)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 指定の条件で、該当配置項目にIndexを付与してく
        /// </summary>
        /// <param name="judgeLine"></param>
        /// <param name="getTopOrLeft"></param>
        private static void AddIndex(double judgeLine, Func<PageElement, double> getTopOrLeft,
            AutoArrangeBase arrangeType)
        {
            // ObjectNum 0 marks an unnumbered element. Unnumbered elements whose Top or Left is at
            // or before judgeLine get numbers after the current highest in the strategy's order.
            // For example, with a maximum of 3, two selected elements get 4 and 5.
            var indexMax = collection.Max(element => element.ObjectNum);
            var targetData = new ObservableCollection<PageElement>(
                collection.Where(element => getTopOrLeft(element)
                    <= judgeLine && element.ObjectNum == 0));

            foreach (var index in arrangeType.IndexingItemsReorder(targetData))
            {
                indexMax++;
                index.ObjectNum = indexMax;
            }
        }

        /// <summary>
        /// 全て数字のindexが割り振られたか否か
        /// </summary>
        /// <returns></returns>
        private static bool ValidateAllAddedIndex()
        {
            var ret = false;
            var targetData = new ObservableCollection<PageElement>(
                collection.Where(element => element.ObjectNum == 0));
            // Returns true once no element is left with ObjectNum 0.
            if (targetData.Count == 0)
            {
                ret = true;
            }
            return ret;
        }

        #endregion インデックスを付与する処理 静的メソッド

        #region 自動配置メソッド

        /// <summary>
        /// 配置チャレンジ(Boolで処理の成否を返却する)
        /// </summary>
        /// <param name="args"></param>
        /// <param name="arrangeRet"></param>
        /// <param name="doValid"></param>
        /// <returns></returns>
        private static bool TryArrange(TryArrangeArgs args, out TryArrangeResult? arrangeRet, bool doValid = true)
        {
            // Returns true and fills arrangeRet when the candidate is accepted; otherwise it
            // returns false and leaves arrangeRet null.
            var ret = false;

            var tryPutPos = args.TryPutPos;
            var putTarget = args.PutTarget;
            var pageCount = args.PageCount;
            var postColumnValue = args.PostColumnValue;
            var currentColumnValue = args.CurrentColumnValue;

            // 面付け範囲と被画像範囲
            var putableArea = new Rect(
                args.PutableArea.X,
                SizeUnitConvertUtil.ToOneTenthMm(args.PutableArea.Y),
                args.PutableArea.Width,
                SizeUnitConvertUtil.ToOneTenthMmCeiling(args.PutableArea.Height));
            // The fit test uses adjusted copies of both rectangles. The candidate's Y and height
            // pass through the ToOneTenthMm and ToOneTenthMmFloor helpers and its width through
            // ToRoundDown(5). The page's Y passes through ToOneTenthMm and its height through
            // ToOneTenthMmCeiling.
            var beingPutImageArea = new Rect(
                tryPutPos.X,
                SizeUnitConvertUtil.ToOneTenthMm(tryPutPos.Y),
                putTarget.Width.ToRoundDown(5),
                SizeUnitConvertUtil.ToOneTenthMmFloor(putTarget.Height));
            // The stored area keeps the exact candidate point and size, not the adjusted copy used
            // for testing.
            var imageArea = new Rect(tryPutPos.X, tryPutPos.Y, putTarget.Width, putTarget.Height);

            // A candidate is accepted in three cases. It lies fully inside the page; the
            // strategy's edge delegate accepts it as flush against its starting side; or doValid
            // is false, as in the forced last-page placement.
            if (putableArea.Contains(beingPutImageArea) || logicalPageIntersect(beingPutImageArea, putableArea)
                || !doValid)
            {
                var arrangeData = new AutoArrangeData(pageCount, imageArea);

                postColumnValue = updatePreValue(postColumnValue, currentColumnValue, putTarget);
                arrangeRet = new TryArrangeResult(arrangeData, postColumnValue);
                ret = true;
            }
            else
            {
                // TryArrange失敗
                arrangeRet = null;
            }

            return ret;
        }

        /// <summary>
        /// 指定した座標がラベル外にはみ出していないかを検査し
        /// 判定される条件はラベル内領域およびラベル外領域
        /// </summary>
        /// <param name="objRect">配置候補と成りうる座標情報</param>
        /// <param name="logicalPageRect">論理ページの領域と座標情報</param>
        /// <param name="getTopPos">左上頂点座標取得用関数</param>
        /// <param name="getBottomPos">左下頂点座標取得用関数</param>
        /// <returns></returns>
        private static bool ValidateTargetPointInclude(Rect objRect, Rect logicalPageRect,
            Func<Rect, Point> getTopPos, Func<Rect, Point> getBottomPos)
        {
            // Only the two given corners are tested, each coordinate passed through
            // ToRoundDown(5). Rect.Contains counts points on the border as inside, so corners
            // lying exactly on the page edge pass.
            var topPoint = new Point(getTopPos(objRect).X.ToRoundDown(5),
                getTopPos(objRect).Y.ToRoundDown(5));
            var bottomPont = new Point(getBottomPos(objRect).X.ToRoundDown(5),
                getBottomPos(objRect).Y.ToRoundDown(5));

            // 左上頂点座標および左下頂点座標がラベル外に出ていないか
            return logicalPageRect.Contains(topPoint) && logicalPageRect.Contains(bottomPont);
        }

        #endregion 自動配置メソッド

        #region 自動配置条件決定処理　静的メソッド

        /// <summary>
        /// 自動配置条件から、ラベルにはみ出していないかどうかの
        /// 交差条件を返却する
        /// </summary>
        /// <param name="arrangeType"></param>
        /// <returns>ラベルサイズの交差判定デリゲートを返却</returns>
        private static Func<Rect, Rect, bool> GetValidateIntersectDelegate(AutoArrangeBase arrangeType)
        {
            Func<Rect, Rect, bool> validateRet = null;

            // OrderInverseZ starts rows at the right edge, so its edge test accepts images flush
            // right. Every other strategy gets the left-edge test.
            if ((arrangeType as OrderInverseZ) != null)
            {
                // 並べ替え『▼へ』の場合は右側に配置できない時の処理条件
                validateRet = ValidateRightIncluding;
            }
            else
            {
                // 並べ替え『▼へ』以外の場合は左側に配置できない時の処理条件
                validateRet = ValidateLeftIncluding;
            }
            return validateRet;
        }

        /// <summary>
        /// 右寄せに配置できないときの評価条件
        /// </summary>
        /// <param name="objRect">配置候補と成りうる座標情報</param>
        /// <param name="logicalPageRect">論理ページの領域と座標情報</param>
        /// <returns></returns>
        private static bool ValidateRightIncluding(Rect objRect, Rect logicalPageRect)
        {
            // Accepts an image whose right edge equals the page's right edge within 0.00001 and
            // whose top-right and bottom-right corners are inside the page. Its left edge is not
            // checked.
            var isValidateRight = objRect.Right.SafeEquals(logicalPageRect.Right, 0.00001);
            var isValidateObjIncluding = ValidateTargetPointInclude(objRect, logicalPageRect,
                rect => new Point(objRect.Right, rect.Top), rect => new Point(objRect.Right, rect.Bottom));
            return isValidateRight && isValidateObjIncluding;
        }

        /// <summary>
        /// 左寄せに配置できないときの評価条件
        /// </summary>
        /// <param name="objRect">配置候補と成りうる座標情報</param>
        /// <param name="logicalPageRect">論理ページの領域と座標情報</param>
        /// <returns></returns>
        private static bool ValidateLeftIncluding(Rect objRect, Rect logicalPageRect)
        {
            // 残りサイズに対して入らないとき、左に詰めて収まるか考える
            if (objRect.Left == 0)
            {
                // Only an image whose Left is exactly 0 qualifies, and then its top-left and
                // bottom-left corners must lie inside the page. Any other Left returns false.
                return ValidateTargetPointInclude(objRect, logicalPageRect,
                    rect => rect.TopLeft, rect => rect.BottomLeft);
            }
            return false;
        }

        /// <summary>
        /// 自動配置条件から横長値または縦長値の加算値条件を返却する
        /// </summary>
        /// <param name="arrangeType"></param>
        /// <returns>加算値に足しこむデリゲートを返却</returns>
        private static Func<double, double, ImageInfo, double> GetUpdatePreValueDelegate(AutoArrangeBase arrangeType)
        {
            Func<double, double, ImageInfo, double> judgeRet = null;
            // For Z orders rows stack vertically, so the row end is the lowest line + Height; for
            // other orders it is the furthest line + Width. Taking the maximum keeps a smaller
            // image from pulling the row end back, e.g. max(80, 0 + 50) stays 80.
            if (IsOrderTypeZ(arrangeType))
            {
                // 並べ替えが『Ｚ』『▼へ』なら Topの値を足し込む
                judgeRet = (preValue, currentValue, imageInfo)
                    => Math.Max(preValue, currentValue + imageInfo.Height);
            }
            else
            {
                // それ以外ならLeftの値を足し込む
                judgeRet = (preValue, currentValue, imageInfo)
                    => Math.Max(preValue, currentValue + imageInfo.Width);
            }

            return judgeRet;
        }

        /// <summary>
        /// Also true for subclasses of either order type.
        /// </summary>
        private static bool IsOrderTypeZ(AutoArrangeBase arrangeType) => arrangeType is OrderZ
            || (arrangeType as OrderInverseZ) != null;

        #endregion 自動配置条件決定処理　静的メソッド


        #region 各自動配置処理で共通で使用される静的フィールド

        /// <summary>
        /// 自動配置条件数値を足しこむデリゲート
        /// </summary>
        private static Func<double, double, ImageInfo, double> updatePreValue;

        /// <summary>
        /// ラベルサイズの交差判定デリゲート
        /// </summary>
        private static Func<Rect, Rect, bool> logicalPageIntersect;

        /// <summary>
        /// インデックスを付与する画像オブジェクトコレクション
        /// </summary>
        private static ObservableCollection<PageElement> collection;

        #endregion 各自動配置処理で共通で使用される静的フィールド
    }
}
