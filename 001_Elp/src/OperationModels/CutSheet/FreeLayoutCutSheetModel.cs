/*
 * Holds the free-layout editing state for cut-sheet printing: one PrintPage whose sheets
 * (PhysicalPages) each carry a single LogicalPage of ImageInfo objects, followed by a trailing
 * AddPhysicalPage that acts as a drop target for creating sheets. Each user edit becomes
 * EditInfoContainer records wrapped in EditSnapShot objects, grouped into a command and run
 * through OperationMgr.Do, so every change can be undone. Undo and Redo replay the stored command
 * and then re-sync cached printer values, z-order, frame border and change flags from the command
 * they just replayed. OnNavigateEditPage builds the sheets, wires collection-change handlers,
 * applies printer settings and auto-arranges; printer-setting changes recompute PrinterMargin and
 * then re-arrange the images or nudge them back onto the paper. Drag and arrow-key moves depend on
 * call order: a Hold*Source call, then a Hold*Destination call, then Move or ArrowKeyUp.
 */
namespace Elp.OperationModels.CutSheet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;

    using Elp.Command;
    using Elp.Command.EditImageCommands;
    using Elp.Command.ImageMove;
    using Elp.Command.Scaling;
    using Elp.Config;
    using Elp.Config.ELEFile;
    using Elp.Defines;
    using Elp.Pages;
    using Elp.Pages.Interfaces;
    using Elp.Util;

    using static Elp.Command.AutoArrangeUtil;

    /// <summary>
    /// フリーモードのOperationModels。
    /// </summary>
    public class FreeLayoutCutSheetModel : ModeModelBase
    {
        #region メンバ変数

        /// <summary>
        /// 回転を可能にしている画像数。
        /// </summary>
        private const int CanRotateImageCount = 1;

        /// <summary>
        /// Z座標の増減値。
        /// </summary>
        private const int ZIndexMoveAmount = 1;

        /// <summary>
        /// 固定の貼付け座標（X座標）（mm単位：10mm）。
        /// </summary>
        private const int FIXED_PASTE_POSITION_X_MILLI = 10;

        /// <summary>
        /// 固定の貼付け座標（Ｙ座標）（mm単位：10mm）。
        /// </summary>
        private const int FIXED_PASTE_POSITION_Y_MILLI = 10;

        /// <summary>
        /// 座標比較の許容誤差。
        /// </summary>
        private const double PRECISION = 1e-05;

        /// <summary>
        /// Backing field for EnableAutoScroll. AddImageInfo sets the property to true before
        /// appending images and to false after its command has run, so auto-scrolling is enabled
        /// only while an append is in progress.
        /// </summary>
        private bool enableAutoScroll;

        #endregion

        #region 構築、消滅

        /// <summary>
        /// Initializes a new instance of the <see cref="FreeLayoutCutSheetModel"/> class. 
        /// コンストラクタ。
        /// </summary>
        /// <param name="printSettingInfo">PrintSettingInfo</param>
        /// <param name="almSettingInfo">ALMSettingInfo</param>
        /// <param name="eleFileInfo">ELEFileInfo</param>
        /// <param name="historyFileInfo">ELEHistoryFileInfo</param>
        /// <param name="modelSetting">ModelSetting</param>
        [CLSCompliant(false)]
        public FreeLayoutCutSheetModel(PrintSettingInfo printSettingInfo, ALM.ALMSettingInfo almSettingInfo, ELEFileInfo eleFileInfo, ELEHistoryFileInfo historyFileInfo, ModelSetting modelSetting)
            : base(printSettingInfo, almSettingInfo, eleFileInfo, historyFileInfo, modelSetting)
        {
            // base classの既定値を明示的にfalseにリセット
            this.IsBorderless = false;

            // PageInfoを用意
            this.PageInfo = new PageInfo();
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 印刷ページの総数。
        /// </summary>
        public override int TotalPrintPageCount
        {
            // Counts printable sheets by exact runtime type, so a derived sheet type such as the
            // trailing AddPhysicalPage built in AddFakePhysicalPage is never counted, even though
            // it holds a sizing ImageInfo. A real sheet with no objects counts only when
            // IsPrintEmptyPage is set. Example: [sheet with 2 images, empty sheet,
            // AddPhysicalPage] gives 1, or 2 with IsPrintEmptyPage. Every sheet is assumed to have
            // a LogicalPage at element index 0; the cast throws otherwise.
            get
            {
                // 後付けの空白PhysicalPageを除いて出力
                return this.PhysicalPageCollection.Where(
                    pp => pp.GetType() == typeof(PhysicalPage)
                        && (((LogicalPage)pp.PageElementCollection[0]).ObjectCollection.Count >= 1 || this.IsPrintEmptyPage)).Count();
            }
        }

        /// <summary>
        /// 配置順（Z or Z逆）。
        /// </summary>
        public ArrangeOrderTypes ArrangeOrder { get; set; }

        /// <summary>
        /// 配置種類。
        /// 余白大、余白小、余白なし。
        /// </summary>
        public double ArrangeMargin { get; set; }

        /// <summary>
        /// フレーム線。切れ目線、点線、なし。
        /// </summary>
        public FrameBorder CurrentFrameBorder { get; set; }

        /// <summary>
        /// フリーモードでの編集中にオブジェクトも変更があった場合trueになる。
        /// </summary>
        public bool IsUserObjectChanged { get; set; }

        /// <summary>
        /// プレビュー画面上でオートスクロール可能かどうか。
        /// </summary>
        public bool EnableAutoScroll
        {
            get
            {
                return this.enableAutoScroll;
            }

            set
            {
                this.enableAutoScroll = value;
                // The event name is the literal string "EnableAutoScroll". It must match the
                // property name, or bound views will not refresh.
                this.NotifyPropertyChanged("EnableAutoScroll");
            }
        }
        #endregion

        #region メソッドオーバーライド

        /// <summary>
        /// 編集ページに遷移する前処理
        /// </summary>
        /// <param name="imageInfoList">imageInfoList</param>
        /// <param name="fileManageCollection">fileManageCollection</param>
        /// <param name="transitionMode">TransitionMode</param>
        public override void OnPreparationNavigateEditPage(List<ImageInfo> imageInfoList, System.Collections.ObjectModel.ObservableCollection<XpsFileManagement> fileManageCollection, TransitionMode transitionMode)
        {
        }

        /// <summary>
        /// Returns true as soon as any sheet's first element has no objects. The trailing
        /// AddPhysicalPage is not reported, because AddFakePhysicalPage puts a sizing ImageInfo in
        /// it. CanSwitchPrintSettingPage uses this result to refuse leaving the edit page while an
        /// empty sheet exists.
        /// </summary>
        public bool FindEmptyPhysicalPage()
        {
            // 空白のPhysicalPageが存在する時はtrueを返す
            foreach (PhysicalPage pp in this.PhysicalPageCollection)
            {
                // The hard cast assumes element 0 of every sheet is a LogicalPage; any other
                // element type throws InvalidCastException here.
                if (((LogicalPage)pp.PageElementCollection[0]).ObjectCollection.Count == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes a sheet through an undoable DeletePhysicalPageCommand. It then raises
        /// PhysicalPageCollection so the preview rebuilds, and sets FreeLayoutPageDeleted, which
        /// GetAlmTag reports as FL_DELETE_PAGE. In this class the flag is only ever set, never
        /// cleared.
        /// </summary>
        public void DeletePhysicalPage(PhysicalPage target)
        {
            // 引数があれば削除する
            var editInfo = new EditInfoContainer();
            editInfo.OwnerPhysicalPage = target;
            // The owner logical page is the first LogicalPage among the sheet's elements, or null
            // when the sheet has none.
            editInfo.OwnerLogicalPage = target?.PageElementCollection.Where(pe => pe is LogicalPage).FirstOrDefault() as LogicalPage;
            // Converts the sheet's ZOrderIndex back to its list position. This works because
            // SetPhysicalPageZOrderIndex numbers sheets Count - i. Example: three sheets are
            // numbered 3, 2, 1; the middle one has ZOrderIndex 2, so 3 - 2 = 1.
            editInfo.Index = this.PhysicalPageCollection.Count - target.ZOrderIndex;
            editInfo.PrinterMargin = this.PrinterMargin;
            var deleteIndex = new EditSnapShot(this.PageInfo, editInfo);
            DeletePhysicalPageCommand delete = new DeletePhysicalPageCommand(deleteIndex);
            // Called with false, like the other user-initiated edits in this class; paths that
            // replay settings during setup or undo/redo pass true instead.
            this.OperationMgr.Do(delete, false);

            this.NotifyPropertyChanged("PhysicalPageCollection");

            this.ALMSettingInfo.FreeLayoutPageDeleted = true;
        }

        /// <summary>
        /// 空白のPhysicalPageを一番後ろに追加する。
        /// </summary>
        public void AddEmptyPhysicalPage()
        {
            // 一番後ろに空白のPhysicalPageを足す
            this.OperationMgr.Do(this.GetAddEmptyPhysicalPageCommand(), false);

            this.NotifyPropertyChanged("PhysicalPageCollection");

            // Recorded for GetAlmTag, which emits FL_ADD_PAGE while this flag is set. Like the
            // delete flag, it is never reset in this class.
            this.ALMSettingInfo.FreeLayoutPageAdded = true;
        }

        /// <summary>
        /// Builds the add-sheet command but does not run it, wrapping it in a CompositeCommands.
        /// This lets Move and Paste queue it ahead of their own commands in one undo step, while
        /// AddEmptyPhysicalPage runs it alone.
        /// </summary>
        public CompositeCommands GetAddEmptyPhysicalPageCommand()
        {
            var command = new CompositeCommands(new List<EditSnapShot>());
            var editInfo = new EditInfoContainer();
            // The first sheet is the size template for the new one. With no sheets, both owner
            // fields end up null through the null-conditional operator.
            editInfo.OwnerPhysicalPage = this.PhysicalPageCollection.FirstOrDefault();
            editInfo.OwnerLogicalPage = editInfo.OwnerPhysicalPage?.PageElementCollection.Where(pe => pe is LogicalPage).FirstOrDefault() as LogicalPage;
            // Index is Count - 1, the slot held by the last sheet. After AddFakePhysicalPage has
            // run, that slot is the trailing AddPhysicalPage.
            editInfo.Index = this.PhysicalPageCollection.Count - 1;
            editInfo.PrinterMargin = this.PrinterMargin;
            var addIndex = new EditSnapShot(this.PageInfo, editInfo);
            var add = new AddEmptyPhysicalPageCommand(addIndex);
            command.SetListCommand(new OperationCommandBase[] { add });
            return command;
        }

        /// <summary>
        /// 印刷ページの最後のところに空白のPhysicalPageを追加する
        /// </summary>
        public void AddFakePhysicalPage()
        {
            // Appends the trailing AddPhysicalPage directly to the first PrintPage, outside
            // OperationMgr, so it never enters the undo history. It copies paper size, orientation
            // and logical-page geometry from the first sheet. It does nothing when there is no
            // first sheet or that sheet has no LogicalPage.
            PhysicalPage ppBase = this.PhysicalPageCollection.FirstOrDefault();
            LogicalPage lpBase = ppBase?.PageElementCollection.Where(pe => pe is LogicalPage).FirstOrDefault() as LogicalPage;
            if (ppBase != null && lpBase != null)
            {
                AddPhysicalPage pp = new AddPhysicalPage()
                {
                    OrgHeight = ppBase.OrgHeight,
                    OrgWidth = ppBase.OrgWidth,
                    PageOrientation = ppBase.PageOrientation
                };

                LogicalPage lp = new LogicalPage()
                {
                    Left = lpBase.Left,
                    Top = lpBase.Top,
                    OrgWidth = lpBase.OrgWidth,
                    OrgHeight = lpBase.OrgHeight
                };
                // Puts a sizing ImageInfo built from the first image into the placeholder, so its
                // object collection is never empty and FindEmptyPhysicalPage does not report it.
                // ImageInfoCollection.First() throws when there are no images.
                ImageInfo ii = ImageInfo.CreateSizeInstatnce(this.ImageInfoCollection.First());
                lp.Add(ii);

                pp.InitClip();
                pp.Margin = this.PrinterMargin;
                pp.Add(lp);
                // The call is null-conditional: with no PrintPage the placeholder is silently
                // dropped, yet sheet z-order is still renumbered below.
                this.PrintPageCollection?.FirstOrDefault()?.Add(pp);
                // Renumbers the sheets so the placeholder, now last, gets ZOrderIndex 1. Example:
                // two real sheets plus the placeholder become 3, 2, 1.
                this.SetPhysicalPageZOrderIndex();
            }
        }

        /// <summary>
        /// 編集ページに遷移する前処理
        /// </summary>
        /// <param name="imageInfoList">imageInfoList</param>
        /// <param name="fileManageCollection">fileManageCollection</param>
        /// <param name="transitionMode">TransitionMode</param>
        public override void OnNavigateEditPage(List<ImageInfo> imageInfoList, System.Collections.ObjectModel.ObservableCollection<XpsFileManagement> fileManageCollection, TransitionMode transitionMode)
        {
            // 印刷ページがない場合は印刷ページを1から作り直す
            if (this.PageInfo == null || this.PrintPageCollection?.FirstOrDefault()?.PhysicalPageCollection?.FirstOrDefault() == null)
            {
                // Sheets are rebuilt only when there is no PageInfo or no first physical page.
                // Otherwise, returning to the edit page keeps the current layout untouched.
                // CreatePageInfo takes the image list by ref.
                this.PageInfo = this.CreatePageInfo(ref imageInfoList, fileManageCollection, transitionMode);
                // Handlers are attached before AddFakePhysicalPage runs, so adding the placeholder
                // raises OnPhysicalPageCollectionChanged and the placeholder's collections are
                // subscribed too. Swapping these two calls would leave the placeholder unwatched.
                this.SetPhysicalPageChangedAction();

                // 印刷ページの最後のところに空白のPhysicalPageを追加する
                this.AddFakePhysicalPage();

                this.SetColor();

                // The first image drives the default orientation. First() throws if CreatePageInfo
                // produced no images.
                ImageInfo ii = this.ImageInfoCollection.First();

                // Defaults are applied once, while ModelSetting has not yet loaded them. The flag
                // is then set, so later rebuilds take the saved-setting path in
                // SetFreeLayoutModelSetting.
                if (!this.ModelSetting.IsDefaultSettingLoaded)
                {
                    this.SetDefualtSetting(ii);
                    this.ModelSetting.IsDefaultSettingLoaded = true;
                }
                else
                {
                    this.SetFreeLayoutModelSetting(ii, transitionMode);
                }

                // 編集ページに遷移する際、FileOpen,History以外から遷移したときはAutoArrangeする
                if (transitionMode != TransitionMode.FileOpen && transitionMode != TransitionMode.History)
                {
                    // A null param sends AutoArrange down its size-reset branch, which shrinks any
                    // image larger than the printable area before laying the images out. true is
                    // passed through as the Do flag.
                    this.AutoArrange(null, true);
                }
                else if (transitionMode == TransitionMode.FileOpen || transitionMode == TransitionMode.History)
                {
                    // Files and history entries keep their saved layout, so instead of arranging,
                    // the layout is marked as changed by the user.
                    this.IsUserObjectChanged = true;
                }
            }

        }

        /// <summary>
        /// Return canSwitch if can move to the printsetting page.
        /// </summary>
        /// <param name="errorCode">Error code.</param>
        /// <param name="obj">parameters.</param>
        /// <returns>If able to move to the printsetting page return true, else return false.</returns>
        public override bool CanSwitchPrintSettingPage(ref int errorCode, ref object[] obj)
        {
            // Checks run in a fixed priority: no images, then a drag in progress, then a resize in
            // progress, then an empty sheet. Only the first failing check sets errorCode, whose
            // numbers are interpreted by the caller. obj is always an empty array.
            bool canSwitch = true;
            errorCode = 0;
            obj = new object[] { };

            // 切り抜き編集モードだったら、抜けさせる
            if (this.IsTrimmingMode)
            {
                // Trimming mode is left even when the switch is then refused, so a refused attempt
                // still ends trimming.
                this.IsTrimmingMode = false;
            }

            if (this.ImageInfoCollection == null || this.ImageInfoCollection.Any() == false)
            {
                canSwitch = false;
                errorCode = 62;
            }
            else if (this.IsDragProcessing)
            {
                canSwitch = false;
                errorCode = 64;
            }
            else if (this.IsResizeProcessing)
            {
                canSwitch = false;
                errorCode = 65;
            }
            else if (this.FindEmptyPhysicalPage())
            {
                canSwitch = false;
                errorCode = 68;
            }

            return canSwitch;
        }

        /// <summary>
        /// 印刷設定画面に遷移する前処理
        /// </summary>
        public override void OnNavigatePrintSettingPage()
        {
            this.PrintPreviewDesignHeight();
        }

        /// <summary>
        /// Clears the selection and leaves trimming mode before leaving the edit page, so the edit
        /// page is entered again with nothing selected.
        /// </summary>
        public override void OnPreparationNavigatePrintSettingPage()
        {
            this.SelectedImageInfoCollection.Clear();
            this.IsTrimmingMode = false;
        }

        /// <summary>
        /// 自動で原稿を配置する。
        /// </summary>
        /// <param name="param">Arrangeの順番</param>
        /// <param name="undoredo">undo/redoしているかどうか。</param>
        public override void AutoArrange(object param, bool undoredo = false)
        {
            // With no logical pages, nothing is arranged and no command is recorded.
            if (this.LogicalPageCollection == null || !this.LogicalPageCollection.Any())
            {
                // logical pageが一つもない場合は、いったん抜ける
                return;
            }

            // The seed list holds a single snapshot with a null PageInfo and an empty container.
            // Its only use is to initialise the CompositeCommands for the size-reset branch.
            List<EditSnapShot> resetObjects = new List<EditSnapShot>();
            EditInfoContainer changeSizeEditInfo = new EditInfoContainer();
            EditSnapShot sizeSnapShot = new EditSnapShot(null, changeSizeEditInfo);
            resetObjects.Add(sizeSnapShot);

            /*
             * フリーモードから保存したファイルを読み込んだ時、保存時のプリンタ設定情報と現在設定しているプリンタ設定情報が異なる場合、
             * 画像がPaperからはみ出して見えていますが、再配置した時に正常な状態になります。功能仕様書P.185参照
             *
             * 自動配置アイコンまたは画面下にあるメニュー（通常と余白なし）で
             * 再配置時は正常な状態(Paperからはみ出さずかつPaperに全ての原稿が収まるための最小サイズ)にして配置します。
             * 画像サイズの変更も設定に保存してUndo/Redoに対応しています。
            */
            if (param != null && !undoredo)
            {
                // 保存データを読んで、最初に配置するときはそのデータをもとに配置する
                this.SortImageInfoCollection();
                // When a param is given outside undo/redo, each page's images are first sorted
                // into arrangement order and then laid out at their current sizes. No composite is
                // passed here, so CreateAutoArrangeCommand skips the size-reset command.
                this.OperationMgr.Do(this.CreateAutoArrangeCommand(this.PaperWidth, this.PaperHeigth), undoredo);
            }
            else
            {
                CompositeCommands resetSizePosCmd = new CompositeCommands(resetObjects);
                // Otherwise the composite is passed in, so CreateAutoArrangeCommand puts
                // CreateResetObjectSizeCommand ahead of the page moves and position changes. This
                // shrinks images that do not fit the printable area.
                this.OperationMgr.Do(this.CreateAutoArrangeCommand(this.PaperWidth, this.PaperHeigth, resetSizePosCmd), undoredo);
            }

            // After images move between sheets, their ZOrderIndex values no longer match their
            // list positions, so SetZIndex renumbers each page 0..n-1.
            this.SetZIndex();
            this.SetGapsInfomation();

            this.NotifyPropertyChanged("PhysicalPageCollection");
        }

        /// <summary>
        /// EditPageでの原稿リストを配置する順に合わせて並び替える
        /// </summary>
        public void SortImageInfoCollection()
        {
            // GetAutoArrangeType returns null for any ArrangeOrder other than OrderZ and
            // OrderInverseZ, and that value is passed unchanged to every page's sort.
            AutoArrangeBase order = this.GetAutoArrangeType();
            foreach (LogicalPage lp in this.LogicalPageCollection)
            {
                lp.SortImageInfoCollection(order);
            }
        }

        /// <summary>
        /// 前面へ。
        /// </summary>
        public override void BringFront()
        {
            // 前面なので、Zインデックスを加える

            // 入れ替え情報
            List<EditSnapShot> zOrderList = new List<EditSnapShot>();

            // ImageInfo のインデックス情報
            int srcIndex = 0;
            int dstIndex = 0;

            // imageInfoList にぶら下がっている obj をデータストレージ上で切り離し、imageinfolist の一番最前面(配列の一番最後)に移動
            foreach (ImageInfo imageInfo in this.SelectedImageInfoCollection)
            {
                // For each selected image that is not already topmost, the image is recorded
                // moving to the current top index. All other images on its page are renumbered 0,
                // 1, 2... in their existing order, closing the gap. Example: Z 0,1,2,3 with Z1
                // selected gives 1→3, 2→1 and 3→2. The entry 0→0 is dropped by AddMostZOrderInfo
                // because nothing changes.
                int count = 0;
                LogicalPage lp = this.GetLogicalPage(imageInfo);

                // 現在の最前面のZOrderIndexを取り出す
                int topZOrderIndex = lp.ObjectCollection.Max(obj => obj.ZOrderIndex);

                if (imageInfo.ZOrderIndex != topZOrderIndex)
                {
                    // Undo用の情報
                    srcIndex = imageInfo.ZOrderIndex;
                    dstIndex = topZOrderIndex;

                    this.AddMostZOrderInfo(lp, imageInfo, srcIndex, dstIndex, zOrderList);

                    // The other images are taken in ascending Z order, so the running count keeps
                    // their relative stacking intact.
                    foreach (ImageInfo ii in lp.ObjectCollection.Where(ii => ii != imageInfo).OrderBy(obj => obj.ZOrderIndex))
                    {
                        srcIndex = ii.ZOrderIndex;
                        dstIndex = count;
                        count++;

                        this.AddMostZOrderInfo(lp, ii, srcIndex, dstIndex, zOrderList);
                    }
                }
            }

            // A command is recorded only when at least one index changes, so bringing an
            // already-topmost image to the front adds nothing to the undo history.
            if (zOrderList.Any())
            {
                ZOrderCommand cmd = new ZOrderCommand(zOrderList);
                this.OperationMgr.Do(cmd, false);
            }
        }

        /// <summary>
        /// 背面へ。
        /// </summary>
        public override void SendBack()
        {
            // 背面なので、ZOrderIndexを減らす。

            // 入れ替え情報
            List<EditSnapShot> zOrderList = new List<EditSnapShot>();

            // ImageInfo のインデックス情報
            int srcIndex = 0;
            int dstIndex = 0;

            // imageInfoList にぶら下がっている obj をデータストレージ上で切り離し、imageinfolist の一番最背面(配列の一番最初)に移動
            foreach (ImageInfo imageInfo in this.SelectedImageInfoCollection)
            {
                // count restarts at 0 for every selected image, so each one is sent to index 0 and
                // the rest of its page is renumbered 1, 2... in ascending Z order. Example: Z
                // 0,1,2,3 with Z2 selected gives 2→0, 0→1 and 1→2; image 3 keeps its value, so
                // AddMostZOrderInfo drops it. An image already at Z 0 is skipped.
                int count = 0;

                if (imageInfo.ZOrderIndex != count)
                {
                    LogicalPage lp = this.GetLogicalPage(imageInfo);

                    srcIndex = imageInfo.ZOrderIndex;
                    dstIndex = count;

                    count++;

                    this.AddMostZOrderInfo(lp, imageInfo, srcIndex, dstIndex, zOrderList);

                    foreach (ImageInfo ii in lp.ObjectCollection.Where(obj => obj != imageInfo).OrderBy(obj => obj.ZOrderIndex))
                    {
                        srcIndex = ii.ZOrderIndex;
                        dstIndex = count;
                        count++;

                        this.AddMostZOrderInfo(lp, ii, srcIndex, dstIndex, zOrderList);
                    }
                }
            }

            if (zOrderList.Any())
            {
                ZOrderCommand cmd = new ZOrderCommand(zOrderList);
                this.OperationMgr.Do(cmd, false);
            }
        }

        /// <summary>
        /// 前へ。
        /// </summary>
        public override void BringForward()
        {
            // オブジェクトのZインデックスを1つ上げる

            // 入れ替え情報
            List<EditSnapShot> zOrderList = new List<EditSnapShot>();

            // ImageInfo のインデックス情報
            int srcIndex = 0;
            int dstIndex = 0;

            // selectedImageInfoCollection を降順にソートする
            var sortedList = this.SelectedImageInfoCollection.OrderByDescending(obj => obj.ZOrderIndex).ToList();

            // Selected images are processed from the highest Z down. Each one that is not topmost
            // is recorded moving up by ZIndexMoveAmount (1); for example, Z 2 on a page whose top
            // is 3 is recorded as 2→3. Only the moving image is recorded here, and AddZOrderInfo
            // keeps the entry without checking for an unchanged index.
            foreach (ImageInfo imageInfo in sortedList)
            {
                LogicalPage lp = this.GetLogicalPage(imageInfo);

                // 現在の最前面のZOrderIndexを取り出す
                int topZOrderIndex = lp.ObjectCollection.Max(obj => obj.ZOrderIndex);

                if (imageInfo.ZOrderIndex != topZOrderIndex)
                {
                    // Undo用の情報
                    srcIndex = imageInfo.ZOrderIndex;
                    dstIndex = srcIndex + ZIndexMoveAmount;

                    this.AddZOrderInfo(lp, imageInfo, srcIndex, dstIndex, zOrderList);
                }
            }

            if (zOrderList.Any())
            {
                ZOrderCommand cmd = new ZOrderCommand(zOrderList);
                this.OperationMgr.Do(cmd, false);
            }
        }

        /// <summary>
        /// 後へ。
        /// </summary>
        public override void SendBackward()
        {
            // オブジェクトのZインデックスを1つ下げる

            // 入れ替え情報
            List<EditSnapShot> zOrderList = new List<EditSnapShot>();

            // ImageInfo のインデックス情報
            int srcIndex = 0;
            int dstIndex = 0;
            int bottomZOrderIndex = 0;

            // selectedImageInfoCollection を昇順にソートする
            var sortedList = this.SelectedImageInfoCollection.OrderBy(obj => obj.ZOrderIndex).ToList();

            // Processed from the lowest Z up. Any image already at 0 is skipped; the others are
            // recorded as Z→Z-1, for example 3→2. The bottom bound is the constant 0, since
            // SetZIndex numbers every page from 0.
            foreach (ImageInfo imageInfo in sortedList)
            {
                if (imageInfo.ZOrderIndex != bottomZOrderIndex)
                {
                    LogicalPage lp = this.GetLogicalPage(imageInfo);

                    srcIndex = imageInfo.ZOrderIndex;
                    dstIndex = srcIndex - ZIndexMoveAmount;

                    this.AddZOrderInfo(lp, imageInfo, srcIndex, dstIndex, zOrderList);
                }
            }

            if (zOrderList.Any())
            {
                ZOrderCommand cmd = new ZOrderCommand(zOrderList);
                this.OperationMgr.Do(cmd, false);
            }
        }

        /// <summary>
        /// Copyを行うメソッド。
        /// </summary>
        public override void Copy()
        {
            // With nothing selected, the previous clipboard contents stay as they were.
            if (this.SelectedImageInfoCollection == null || this.SelectedImageInfoCollection.Count == 0)
            {
                return;
            }

            List<ImageInfo> clipInfoList = new List<ImageInfo>();
            List<ClipInfoForCutSheet> clipInfoListforCutSheet = new List<ClipInfoForCutSheet>();
            // The clipboard holds references to the selected ImageInfo objects themselves; Paste
            // creates the copies. Each entry also records the sheet's list position, derived as
            // Count - ZOrderIndex. Example: with three sheets numbered 3, 2, 1, the last sheet
            // gives 3 - 1 = 2.
            for (int i = 0; i < this.SelectedImageInfoCollection.Count; i++)
            {
                ImageInfo image = this.SelectedImageInfoCollection[i];
                clipInfoList.Add(image);

                ClipInfoForCutSheet ci2 = new ClipInfoForCutSheet();
                ci2.imageInfo = this.SelectedImageInfoCollection[i];
                ci2.indexofPP = this.PhysicalPageCollection.Count - this.GetPhysicalPage(image).ZOrderIndex;
                clipInfoListforCutSheet.Add(ci2);
            }
            // Both lists are replaced wholesale; ClipInfoForCutSheetList is the one Paste reads.
            this.ClipInfoList = clipInfoList;
            this.ClipInfoForCutSheetList = clipInfoListforCutSheet;
        }

        /// <summary>
        /// 原稿リスト情報を保持するクラス
        /// </summary>
        private class ClipInfoForCutSheet
        {
            /// <summary>
            /// The copied object, which is the same instance that still sits on its sheet.
            /// </summary>
            public ImageInfo imageInfo;
            /// <summary>
            /// List position of the source sheet at copy time. Paste falls back to sheet 0 when
            /// this value is no longer below Count - 1.
            /// </summary>
            public int indexofPP;
        }

        private List<ClipInfoForCutSheet> ClipInfoForCutSheetList { get; set; }

        /// <summary>
        /// 切り取り。
        /// </summary>
        public override void Cut()
        {
            /* Copyクリップボードへ保持 */
            this.Copy();

            /* 画像の削除 */
            this.Delete();
        }

        /// <summary>
        /// 削除。
        /// </summary>
        public override void Delete()
        {
            // An empty or null selection returns before any command or notification.
            if (this.SelectedImageInfoCollection == null || this.SelectedImageInfoCollection.Count == 0)
            {
                return;
            }

            // 消されるオブジェクトを順番に保持。
            List<EditSnapShot> images = new List<EditSnapShot>();
            for (int i = 0; i < this.SelectedImageInfoCollection.Count; i++)
            {
                ImageInfo imageInfo = this.SelectedImageInfoCollection[i];

                PhysicalPage pp = this.GetPhysicalPage(imageInfo);
                LogicalPage lp = this.GetLogicalPage(imageInfo);

                // Images whose sheet or logical page cannot be found are skipped silently instead
                // of failing the whole delete.
                if (pp != null && lp != null)
                {
                    int index = lp.ObjectCollection.IndexOf(imageInfo);
                    // Index holds the sheet's ZOrderIndex, not its list position. EditObjectIndex
                    // is the image's position inside its page's ObjectCollection, and ZOrderIndex
                    // keeps the image's stacking value.
                    EditInfoContainer edCont = new EditInfoContainer { Target = imageInfo, Index = pp.ZOrderIndex, ZOrderIndex = imageInfo.ZOrderIndex, EditObjectIndex = index };

                    EditSnapShot edSh = new EditSnapShot(this.PageInfo, edCont);

                    images.Add(edSh);
                }
            }

            if (images.Any())
            {
                /*
                objectCollection のインデックスの若い順に連なったオブジェクトをデータストレージ上で切り離す
                以下はDeleteCommand内で順次削除を行っている時に、前にSelectedImageInfoを削除されたITEMを拾っている箇所が原因で
                Indexが見つからない事があるので、
                当事象を抑制するために、Indexの大きい順でImageInfoをObjectCollectionからRemoveするように変更。
                */
                images = images.OrderByDescending(ed => ed.EditContainer.EditObjectIndex).ToList();

                // Example of the descending order: when objects at positions 1 and 3 of one page
                // are deleted, 3 is removed first, so position 1 is still valid. In ascending
                // order, the second object would shift to position 2 before it is removed.
                DeleteCommand cmd = new DeleteCommand(images);
                this.OperationMgr.Do(cmd, false);

                // The selection is cleared only after the command runs, because the loop above
                // reads from it; left as is, its entries would point at removed objects.
                this.SelectedImageInfoCollection.Clear();

                this.NotifyPropertyChanged("PhysicalPageCollection");
            }
        }

        /// <summary>
        /// 縮小フィット。
        /// </summary>
        /// <param name="param">写真用紙サイズのenum。</param>
        /// <param name="undoredo">undo/redoしているかどうか</param>
        public override void Fit(object param, bool undoredo = false)
        {
            // FitProc is called without a paper size, so each image is fitted to a logical page. A
            // null command, meaning nothing was selected, records nothing. undoredo is forwarded
            // as the Do flag.
            FitCommand cmd = this.FitProc(param);

            if (cmd != null)
            {
                this.OperationMgr.Do(cmd, undoredo);
            }
        }

        /// <summary>
        /// 縮小フィット処理
        /// </summary>
        /// <param name="param"></param>
        /// <param name="paperWidth"></param>
        /// <param name="paperHeight"></param>
        /// <returns></returns>
        public FitCommand FitProc(object param, double paperWidth = 0, double paperHeight = 0)
        {
            // Returns null when nothing is selected, and also when no selected image has a logical
            // page.
            if (this.SelectedImageInfoCollection == null || this.SelectedImageInfoCollection.Count == 0)
            {
                return null;
            }

            List<EditSnapShot> images = new List<EditSnapShot>();

            for (int i = 0; i < this.SelectedImageInfoCollection.Count; i++)
            {
                ImageInfo image = this.SelectedImageInfoCollection[i];
                LogicalPage logicalPage = this.GetLogicalPage(image);
                if (logicalPage != null)
                {
                    // A 0×0 paper size means "use the logical page". The replacement is kept for
                    // the rest of the loop, so every later image is fitted to the page of the
                    // first image that had one.
                    if (paperWidth.SafeEquals(0.0, PRECISION) && paperHeight.SafeEquals(0.0, PRECISION))
                    {
                        paperWidth = logicalPage.OrgWidth;
                        paperHeight = logicalPage.OrgHeight;
                    }

                    // 用紙から原稿サイズ（回転なしの状態）を比率で割って、一番小さい値を利用する。
                    double scale = Math.Min(paperWidth / image.Width, paperHeight / image.Height);

                    Size beforeSize = new Size(image.Width, image.Height);
                    Size afterSize = new Size(image.Width * scale, image.Height * scale);

                    EditInfoContainer editInfo = new EditInfoContainer();
                    editInfo.Scale = scale;
                    // The previous ScaleRate, position and size are captured beside the new size,
                    // so the command holds both states.
                    editInfo.SrcScale = image.ScaleRate;
                    editInfo.SrcPos = new Point(image.Left, image.Top);
                    editInfo.SrcSize = beforeSize;
                    editInfo.DstSize = afterSize;
                    // PostRect is placed at the origin with the fitted size; the position is kept
                    // in SrcPos.
                    editInfo.PostRect = new Rect(new Point(0, 0), afterSize);
                    editInfo.Target = image;
                    editInfo.EditObjectIndex = logicalPage.ObjectCollection.IndexOf(image);
                    EditSnapShot es = new EditSnapShot(image, editInfo);

                    images.Add(es);
                }
            }

            FitCommand command = null;

            if (images.Any())
            {
                command = new FitCommand(images);
            }

            return command;
        }

        /// <summary>
        /// 余白カット。
        /// </summary>
        /// <param name="param">Object input to mention current execute to model</param>
        /// <param name="generalTranfrom">Generaltranform object of the control</param>
        public override void MarginCut(object param, List<GeneralTransform> generalTranfrom)
        {
            // Collects only images for which ExecuteObjMarginCut reports removable blank space:
            // untrimmed images can qualify, already trimmed ones never do. param and
            // generalTranfrom are not read.
            List<EditSnapShot> images = new List<EditSnapShot>();

            for (int i = 0; i < this.SelectedImageInfoCollection.Count; i++)
            {
                ImageInfo image = this.SelectedImageInfoCollection[i];
                if (this.ExecuteObjMarginCut(image))
                {
                    LogicalPage lp = this.GetLogicalPage(image);
                    // PageRect is the logical page size placed at the origin, without its margin
                    // offset.
                    Rect rect = new Rect(0, 0, lp.OrgWidth, lp.OrgHeight);

                    if (lp != null)
                    {
                        var editInfo = new EditInfoContainer
                        {
                            EditObjectIndex = lp.ObjectCollection.IndexOf(image),
                            SrcClip = image.Clip,
                            Target = image,
                            SrcTransformMatrix = image.Matrix,
                            SrcPos = image.Points[PointDefine.LEFT_TOP_INDEX],
                            SrcObjectWidth = image.Width,
                            SrcObjectHeight = image.Height,
                            PageRect = rect
                        };
                        EditSnapShot ss = new EditSnapShot(this.SelectedImageInfoCollection[i], editInfo);

                        images.Add(ss);
                    }
                }
            }

            // Nothing is recorded when no selected image qualifies.
            if (images.Any())
            {
                MarginCutCommand command = new MarginCutCommand(images);
                this.OperationMgr.Do(command, false);

                // ギャップの情報を設定する
                this.SetGapsInfomation();
            }
        }

        /// <summary>
        /// 移動。
        /// </summary>
        /// <param name="param">数字。</param>
        public override void Move(object param)
        {
            // Requires a filled DragDropSourceList and a boxed double. A boxed int fails the
            // is-double test, and the drop is then ignored.
            if (this.DragDropSourceList == null ||
                this.DragDropSourceList.Count == 0 ||
                (param is double) == false)
            {
                return;
            }

            var trace = new List<EditSnapShot>();
            var moveCommand = new CompositeCommands(new List<EditSnapShot>());

            // The same value scales the stack offset below and is stored as Scale in every
            // snapshot.
            double parameter = (double)param;

            // for文の中で使用するローカル変数の宣言。
            int newPageIndex = 0;
            Point newPos = new Point();
            bool addBlankPage = false;

            // 新しく編集用データを作り直すコレクションを取得
            var sortedDragDropSourceList = this.GetSortedDragDropSourceList();

            // 移動させる時
            for (int i = 0; i < sortedDragDropSourceList.Count; i++)
            {
                // Sources are walked in the sheet-then-Z order produced by
                // GetSortedDragDropSourceList, so i also gives each image's place in the stack
                // offset.
                MoveTargetSource moveTargetSource = sortedDragDropSourceList[i];
                var target = (ImageInfo)moveTargetSource.SrcElement;

                // コマンドを作る。
                // ImageInfoの所属しているLogicalPageの順番を取得。
                if (moveTargetSource.DstElementContainer is AddPhysicalPage)
                {
                    // A drop on the trailing AddPhysicalPage targets index PhysicalPageCount - 1
                    // and flags that a new sheet must be added in the same command.
                    newPageIndex = this.PhysicalPageCount - 1;
                    newPos = moveTargetSource.EndPos;
                    addBlankPage = true;
                }
                else
                {
                    LogicalPage lp = (LogicalPage)moveTargetSource.DstElementContainer;
                    // The destination sheet is found by reference to its first element. First()
                    // throws if the logical page belongs to no sheet in the collection.
                    PhysicalPage pp = this.PhysicalPageCollection.Where(p => p.PageElementCollection[0] == lp).First();
                    newPageIndex = this.PhysicalPageCollection.IndexOf(pp);
                    newPos = moveTargetSource.EndPos;
                }

                if (moveTargetSource.IsStackMode)
                {
                    // Stack mode (Ctrl held) fans the images out by 30 units per item, scaled by
                    // the parameter. Example: the third item (i = 2) with parameter 1.0 lands at
                    // the end position + (60, 60); with 0.5 it is offset by (30, 30).
                    var offset = new Vector(EditLimitationDefine.DROP_STACK_OBJECT_OFFSET, EditLimitationDefine.DROP_STACK_OBJECT_OFFSET);
                    newPos = newPos + (offset * i * parameter);
                }

                // SrcPage is the image's current sheet list position and DstPage the target list
                // position. BeginPos and EndPos come from the Hold* calls, and the printer margin
                // travels with the snapshot.
                var editInfo = new EditInfoContainer
                {
                    SrcPage = this.PhysicalPageCollection.IndexOf(this.GetPhysicalPage(target)),
                    DragStartPos = moveTargetSource.BeginPos,
                    DstPage = newPageIndex,
                    DragEndPos = newPos,
                    Scale = parameter,
                    SrcPos = new Point(moveTargetSource.SrcElement.Left, moveTargetSource.SrcElement.Top),
                    Target = target,
                    ZOrderIndex = target.ZOrderIndex,
                    PrinterMargin = PrinterMargin
                };

                var container = new EditSnapShot(this.PageInfo, editInfo);

                // 後でまとめて送るためのリストに保持。
                trace.Add(container);
            }

            if (trace.Any())
            {
                if (addBlankPage)
                {
                    // The add-sheet command is queued ahead of the move command, so within one
                    // undo step the new sheet exists before images are moved onto it.
                    moveCommand.SetListCommand(this.GetAddEmptyPhysicalPageCommand());
                }

                trace = trace.OrderByDescending(e => e.EditContainer.EditObjectIndex).ToList();

                // コマンドを生成して処理を行う。
                ImageMoveCommandForFreelayoutMode command = new ImageMoveCommandForFreelayoutMode(trace);
                moveCommand.SetListCommand(command);
                // Both commands go through a single Do, so one undo reverses the move and the
                // sheet addition together.
                this.OperationMgr.Do(moveCommand, false);

                // Clearing the list here lets the next drag start with a fresh source list. When
                // the trace is empty, the list is left as it was.
                this.DragDropSourceList.Clear();

                // ギャップの情報を設定する
                this.SetGapsInfomation();

                this.NotifyPropertyChanged("PhysicalPageCollection");
            }
        }

        /// <summary>
        /// ギャップの情報を設定する
        /// </summary>
        private void SetGapsInfomation()
        {
        }

        /// <summary>
        /// 貼付け時、原稿を重ねずに貼り付ける位置を返す
        /// </summary>
        /// <param name="target">贴付的原稿</param>
        /// <param name="logicalPage">tLogicalPage</param>
        /// <returns>贴付位置</returns>
        public Point GetPastePosition(ImageInfo target, LogicalPage logicalPage)
        {
            // Finds where a pasted copy should go so it does not sit exactly on top of an earlier
            // copy. The step d is a fixed millimetre distance converted to pixels. Example: A is
            // at (100,100) and a same-size copy B is at (100+d,100+d). Pasting A again finds B,
            // looks for a further copy at B+d, finds none, and returns (100+2d,100+2d) if that
            // point is inside the page.
            Point pastePosition = new Point();

            // 贴付原点
            double pasteFixedPositionX = SizeUnitConvertUtil.ConvertToPixel(FIXED_PASTE_POSITION_X_MILLI, SizeUnitTypes.Millimeter);
            double pasteFixedPositionY = SizeUnitConvertUtil.ConvertToPixel(FIXED_PASTE_POSITION_X_MILLI, SizeUnitTypes.Millimeter);
            bool isOverlapped = false;

            // 与此次外置的原稿的位置和大小对象不同的原稿
            ImageInfo sameImageInfo = new ImageInfo();

            // Without a target page (Paste fell back to sheet 0), the copy keeps its own position.
            if (logicalPage == null)
            {
                pastePosition.X = target.Points[0].X;
                pastePosition.Y = target.Points[0].Y;
                return pastePosition;
            }

            // 帖附与原来的原稿位置相同じ位置≒是否重叠
            for (int i = 0; i < logicalPage.ObjectCollection.Count; i++)
            {
                Point[] point = logicalPage.ObjectCollection[i].Points;
                // Coordinates are compared within the PRECISION tolerance, so an object counts as
                // overlapping only when its top-left is exactly one step from the target's.
                if (point[0].X.SafeEquals(target.Points[0].X + pasteFixedPositionX, PRECISION)
                    && point[0].Y.SafeEquals(target.Points[0].Y + pasteFixedPositionY, PRECISION))
                {
                    isOverlapped = true;
                    sameImageInfo = logicalPage.ObjectCollection[i] as ImageInfo;
                    break;
                }
            }

            // 与此次外置的原稿的位置和大小对象不同的原稿
            if (isOverlapped && target.Width.SafeEquals(sameImageInfo.Width, PRECISION) && target.Height.SafeEquals(sameImageInfo.Height, PRECISION))
            {
                // The second pass walks the page once and moves sameImageInfo to any object one
                // step further on. Because it is a single pass, a chain of copies is followed only
                // as far as the copies appear in collection order.
                isOverlapped = false;

                for (int i = 0; i < logicalPage.ObjectCollection.Count; i++)
                {
                    Point[] point = logicalPage.ObjectCollection[i].Points;

                    // 位置和大小一致, 且不与目标原稿相同
                    if (point[0].X.SafeEquals(sameImageInfo.Points[0].X + pasteFixedPositionX, PRECISION)
                        && point[0].Y.SafeEquals(sameImageInfo.Points[0].Y + pasteFixedPositionY, PRECISION)
                        && target.Width.SafeEquals(sameImageInfo.Width, PRECISION) && target.Height.SafeEquals(sameImageInfo.Height, PRECISION))
                    {
                        sameImageInfo = logicalPage.ObjectCollection[i] as ImageInfo;
                    }
                }

                // 应位于输出范围内
                if (logicalPage.ObjectCollection.Count != 0
                    && logicalPage.OrgWidth.SafeMoreThan(sameImageInfo.Points[0].X + pasteFixedPositionX)
                    && logicalPage.OrgHeight.SafeMoreThan(sameImageInfo.Points[0].Y + pasteFixedPositionY))
                {
                    // Only the top-left corner is checked against OrgWidth and OrgHeight, so the
                    // pasted image may still extend past the right or bottom edge.
                    pastePosition.X = sameImageInfo.Points[0].X + pasteFixedPositionX;
                    pastePosition.Y = sameImageInfo.Points[0].Y + pasteFixedPositionY;
                }
                else
                {
                    // If the next step would start off the page, the copy is placed at the last
                    // copy's position instead.
                    pastePosition.X = sameImageInfo.Points[0].X;
                    pastePosition.Y = sameImageInfo.Points[0].Y;
                }

                return pastePosition;
            }
            else
            {
                // 位置不同同じ印刷范围内であればそのまま貼り付け
                if (logicalPage.ObjectCollection.Count != 0
                    && logicalPage.OrgWidth.SafeMoreThan(target.Points[0].X + pasteFixedPositionX)
                    && logicalPage.OrgHeight.SafeMoreThan(target.Points[0].Y + pasteFixedPositionY))
                {
                    // With no overlap, or an overlapping object of a different size, the copy is
                    // pasted one step down and right of the source when that point is on the page.
                    pastePosition.X = target.Points[0].X + pasteFixedPositionX;
                    pastePosition.Y = target.Points[0].Y + pasteFixedPositionY;
                }
                else
                { // 原点に貼付
                    // An empty page, or a step that would start off the page, keeps the source
                    // position.
                    pastePosition.X = target.Points[0].X;
                    pastePosition.Y = target.Points[0].Y;
                }

                return pastePosition;
            }
        }

        /// <summary>
        /// 貼付け。
        /// </summary>
        public override void Paste()
        {
            // Nothing happens until Copy has filled the clip list.
            if (this.ClipInfoForCutSheetList == null || this.ClipInfoForCutSheetList.Count == 0)
            {
                return;
            }

            var trace = new List<EditSnapShot>();
            var pasteCommand = new CompositeCommands(new List<EditSnapShot>());

            // Z座標の初期値調査
            int zCount = 0;
            // With at least two sheets (normally a real sheet plus the trailing placeholder), z
            // numbering for sheet-0 pastes starts after sheet 0's existing objects. Otherwise, an
            // add-sheet command is queued first in the same composite.
            if (this.PhysicalPageCollection.Count - 1 > 0)
            {
                LogicalPage lp = this.PhysicalPageCollection[0].PageElementCollection[0] as LogicalPage;
                zCount += lp.ObjectCollection.Count;
            }
            else
            {
                pasteCommand.SetListCommand(this.GetAddEmptyPhysicalPageCommand());
            }

            for (int i = 0; i < this.ClipInfoForCutSheetList.Count; i++)
            {
                // LogicalPage のインデックス情報
                LogicalPage logicalPage = null;

                int indexOfPhisycalPage = this.ClipInfoForCutSheetList[i].indexofPP;
                // A recorded sheet index at or beyond Count - 1 (the placeholder slot, or beyond
                // it after sheets were removed) falls back to sheet 0 with no logical page, so
                // GetPastePosition keeps the source position. Example: an image copied from index
                // 3 with Count 3 gives 3 >= 2, so sheet 0 is used.
                if (indexOfPhisycalPage >= this.PhysicalPageCollection.Count - 1)
                {
                    indexOfPhisycalPage = 0;
                }
                else
                {
                    logicalPage = this.PhysicalPageCollection[indexOfPhisycalPage].PageElementCollection[0] as LogicalPage;
                }

                // A new ImageInfo is built from the clip each time, so pasting twice yields two
                // distinct objects.
                ImageInfo pastedInfo = new ImageInfo(this.ClipInfoForCutSheetList[i].imageInfo);

                // 贴付的原稿
                Point pastePosition = this.GetPastePosition(pastedInfo, logicalPage);

                // 見た目上配置が不変（余白が小さくなる）なので、貼り付けた原稿が自動配置後に左上に貼り付く
                var editInfo = new EditInfoContainer
                {
                    Target = pastedInfo,
                    DstPos = pastePosition,
                    ZOrderIndex = logicalPage != null ? logicalPage.ObjectCollection.Count() + i : zCount,
                    IndexofPP = indexOfPhisycalPage
                };
                // ZOrderIndex in the container just built is the target page's object count plus
                // the clip position i, or the running zCount for fallbacks. Example: sheet 0 holds
                // 4 objects and two clips fall back, so they get 4 and 5.
                var container = new EditSnapShot(this.PageInfo, editInfo);

                // 後でまとめて送るためのリストに保持。
                trace.Add(container);

                // z座標の初期値増加させる
                if (indexOfPhisycalPage == 0)
                {
                    // zCount advances for every entry placed on sheet 0, whether it fell back or
                    // was copied from sheet 0.
                    zCount++;
                }

            }

            if (trace.Any())
            {
                // コマンドを生成して処理を行う。
                PasteCommand command = new PasteCommand(trace);
                pasteCommand.SetListCommand(command);
                // The add-sheet command (when queued) and the paste run as one Do, so one undo
                // removes both.
                this.OperationMgr.Do(pasteCommand, false);

                // Re-applies the current frame border to every image, including the new copies,
                // with true as the Do flag.
                this.SetFrameBorderProc(this.ElpSettingInfo.SelectedFrameBorder, true);

                // ギャップの情報を設定する
                this.SetGapsInfomation();
            }

            this.NotifyPropertyChanged("PhysicalPageCollection");
        }

        /// <summary>
        /// フレーム線。切れ目線、点線、なし。
        /// </summary>
        /// <param name="param">0(九), 1(●), 2(なし)。</param>
        /// <param name="undoredo">undo/redoしているかどうか</param>
        public void SetFrameBorder(FrameBorder param, bool undoredo = false)
        {
            // A thin wrapper; Paste, AddImageInfo and setup call this method or the Proc with true
            // to re-apply the current border.
            this.SetFrameBorderProc(param, undoredo);
        }

        /// <summary>
        /// フレーム線を設定する処理
        /// </summary>
        /// <param name="param"></param>
        /// <param name="undoredo"></param>
        public void SetFrameBorderProc(FrameBorder param, bool undoredo)
        {
            // Undo用のコンストラクタ。
            var editInfo = new EditInfoContainer();

            // 変更対象の設定情報と項目名を設定する。
            editInfo.ElpSettingInfo = this.ElpSettingInfo;
            // Undo and Redo recognise frame-border commands by this exact element name and call
            // back into this method, so the string must match theirs.
            editInfo.ElpElementName = "SelectedFrameBorder";

            // Undo用に変更前のオプション値を設定する。
            editInfo.SrcOption = this.CurrentFrameBorder;

            // Redo用に変更後のオプション値を設定する。
            editInfo.DstOption = param;

            // 作成したコマンドを「UndoRedoOperation」クラスに渡す。
            var value = new EditSnapShot(this.PageInfo, editInfo);
            ElpInfoChangeCommand undoRedoCommand = new ElpInfoChangeCommand(value);
            // The command carries both CurrentFrameBorder (the value before) and param (the value
            // after), so undo and redo each have the value they need to restore.
            this.OperationMgr.Do(undoRedoCommand, undoredo);

            // フレーム変更後の、CurrentFrameBorderを設定する。
            this.CurrentFrameBorder = param;

            // 原稿のフレーム変更を行う
            this.ImageInfoCollection.Where(ii => ii != null).ToList().ForEach(ii =>
            {
                // Every image on every sheet gets the border, not just the selected ones; null
                // entries are skipped.
                ii.FrameBorder = this.CurrentFrameBorder;
            });
        }

        /// <summary>
        /// 上揃え。
        /// </summary>
        /// <param name="param">Object input to mention current execute to model</param>
        /// <param name="generalTranfrom">Generaltranform object of the control</param>
        public override void AlignTop(object param, List<GeneralTransform> generalTranfrom)
        {
            // generalTranfrom is only checked for being non-empty and is not used otherwise.
            // Alignment is skipped without it or without a selection.
            if (generalTranfrom == null || generalTranfrom.Count == 0 || this.SelectedImageInfoCollection == null || this.SelectedImageInfoCollection.Count == 0)
            {
                return;
            }

            // まずは止まる原稿を探す
            double topValue = this.SelectedImageInfoCollection.Min(ii => ii.Points[PointDefine.LEFT_TOP_INDEX].Y);

            // topValueからどれぐらい移動するか計算する段落としないと、 topValueの最小が決まらないから、移動できないという誤差が編終端する。
            var baseImageInfo = this.SelectedImageInfoCollection.OrderBy(imageInfo => imageInfo.Height).FirstOrDefault();
            // The shortest selected image is the probe. If placing it at the common top would
            // leave it outside the page according to IsObjectOutPrintPage, the whole alignment is
            // cancelled with no command. Example: tops 50 and 120 with heights 200 and 80 give
            // topValue 50, and the probe is the 80-high image at (its Left, 50).
            var tmpPoint = new Point(baseImageInfo.Left, topValue);

            // このまま移動するとはみ出して見えるか？
            if (this.IsObjectOutPrintPage(baseImageInfo, tmpPoint))
            {
                return;
            }

            // Every selected image gets a snapshot, even one already at topValue.
            List<EditSnapShot> images = this.AddAlignChanged(obj => new Point(obj.Left, topValue));
            if (images.Any())
            {
                ArrangeCommand command = new ArrangeCommand(images);
                this.OperationMgr.Do(command, false);

                // ギャップの情報を設定する
                this.SetGapsInfomation();
            }
        }

        /// <summary>
        /// 下揃え。
        /// </summary>
        /// <param name="param">Object input to mention current execute to model</param>
        /// <param name="generalTranfrom">Generaltranform object of the control</param>
        public override void AlignBottom(object param, List<GeneralTransform> generalTranfrom)
        {
            if (generalTranfrom == null || generalTranfrom.Count == 0 || this.SelectedImageInfoCollection == null || this.SelectedImageInfoCollection.Count == 0)
            {
                return;
            }

            // The common bottom is the largest bottom-left Y in the selection.
            double bottomValue = this.SelectedImageInfoCollection.Max(ii => ii.Points[PointDefine.LEFT_BOTTOM_INDEX].Y);

            // bottomValueからどれぐらい移動するか計算する必要としないと、 bottomValueの最大が決まらないから、移動できないという誤差が編終端する。
            var baseImageInfo = this.SelectedImageInfoCollection.OrderBy(imageInfo => imageInfo.Height).FirstOrDefault();
            // Example: bottoms 300 and 250 with an 80-high probe give a probe top of 300 - 80 =
            // 220.
            var tmpPoint = new Point(baseImageInfo.Left, bottomValue - baseImageInfo.Height);

            // このまま移動するとはみ出して見えるか？
            if (this.IsObjectOutPrintPage(baseImageInfo, tmpPoint))
            {
                return;
            }

            // Each image's new top is bottomValue minus its own height, so the bottom edges line
            // up.
            List<EditSnapShot> images = this.AddAlignChanged(obj => new Point(obj.Left, bottomValue - obj.Height));
            if (images.Any())
            {
                ArrangeCommand command = new ArrangeCommand(images);
                this.OperationMgr.Do(command, false);

                // ギャップの情報を設定する
                this.SetGapsInfomation();
            }
        }

        /// <summary>
        /// 左揃え。
        /// </summary>
        /// <param name="param">Object input to mention current execute to model</param>
        /// <param name="generalTranfrom">Generaltranform object of the control</param>
        public override void AlignLeft(object param, List<GeneralTransform> generalTranfrom)
        {
            if (generalTranfrom == null || generalTranfrom.Count == 0 || this.SelectedImageInfoCollection == null || this.SelectedImageInfoCollection.Count == 0)
            {
                return;
            }

            // Left edges align on the smallest top-left X. The probe is the narrowest image, moved
            // to that X at its current Top.
            double leftValue = this.SelectedImageInfoCollection.Min(ii => ii.Points[PointDefine.LEFT_TOP_INDEX].X);

            // leftValueからどれぐらい移動するか計算する必要としないと、leftValueの最小が決まらないから、移動できないという誤差が編終端する。
            var baseImageInfo = this.SelectedImageInfoCollection.OrderBy(imageInfo => imageInfo.Width).FirstOrDefault();

            var tmpPoint = new Point(leftValue, baseImageInfo.Top);

            // このまま移動するとはみ出して見えるか？
            if (this.IsObjectOutPrintPage(baseImageInfo, tmpPoint))
            {
                return;
            }

            List<EditSnapShot> images = this.AddAlignChanged(obj => new Point(leftValue, obj.Top));
            if (images.Any())
            {
                ArrangeCommand command = new ArrangeCommand(images);
                this.OperationMgr.Do(command, false);

                // ギャップの情報を設定する
                this.SetGapsInfomation();
            }
        }

        /// <summary>
        /// 右揃え。
        /// </summary>
        /// <param name="param">Object input to mention current execute to model</param>
        /// <param name="generalTranfrom">Generaltranform object of the control</param>
        public override void AlignRight(object param, List<GeneralTransform> generalTranfrom)
        {
            if (generalTranfrom == null || generalTranfrom.Count == 0 || this.SelectedImageInfoCollection == null || this.SelectedImageInfoCollection.Count == 0)
            {
                return;
            }

            // Right edges align on the largest top-right X. Example: right edges 600 and 450 with
            // a 100-wide probe give a probe left of 500.
            double rightValue = this.SelectedImageInfoCollection.Max(ii => ii.Points[PointDefine.RIGHT_TOP_INDEX].X);

            // rightValueからどれぐらい移動するか計算する必要としないと、rightValueの最大が決まらないから、移動できないという誤差が編終端する。
            var baseImageInfo = this.SelectedImageInfoCollection.OrderBy(imageInfo => imageInfo.Width).FirstOrDefault();

            var tmpPoint = new Point(rightValue - baseImageInfo.Width, baseImageInfo.Top);

            // このまま移動するとはみ出して見えるか？
            if (this.IsObjectOutPrintPage(baseImageInfo, tmpPoint))
            {
                return;
            }

            // Each new left is rightValue minus the image's own width.
            List<EditSnapShot> images = this.AddAlignChanged(obj => new Point(rightValue - obj.Width, obj.Top));
            if (images.Any())
            {
                ArrangeCommand command = new ArrangeCommand(images);
                this.OperationMgr.Do(command, false);

                // ギャップの情報を設定する
                this.SetGapsInfomation();
            }
        }

        /// <summary>
        /// 中央揃え（縦方向）。
        /// </summary>
        /// <param name="param">Object input to mention current execute to model</param>
        /// <param name="generalTranfrom">Generaltranform object of the control</param>
        public override void CenterVertical(object param, List<GeneralTransform> generalTranfrom)
        {
            if (generalTranfrom == null || generalTranfrom.Count == 0 || this.SelectedImageInfoCollection == null || this.SelectedImageInfoCollection.Count == 0)
            {
                return;
            }

            double topValue = this.SelectedImageInfoCollection.Min(ii => ii.Points[PointDefine.LEFT_TOP_INDEX].Y);
            double bottomValue = this.SelectedImageInfoCollection.Max(ii => ii.Points[PointDefine.LEFT_BOTTOM_INDEX].Y);
            // The centre line is the midpoint of the selection's vertical span. Example: top 50
            // and bottom 300 give 175, so an 80-high image gets a top of 175 - 40 = 135.
            double centerVerticalValue = (topValue + bottomValue) / 2;

            // centerVerticalValueからどれぐらい移動するか計算する必要としないと、centerVerticalValueの中央が決まらないから、移動できないという誤差が編終端する。
            var baseImageInfo = this.SelectedImageInfoCollection.OrderBy(imageInfo => imageInfo.Height).FirstOrDefault();

            var tmpPoint = new Point(baseImageInfo.Left, centerVerticalValue - baseImageInfo.Height / 2);

            // このまま移動するとはみ出して見えるか？
            if (this.IsObjectOutPrintPage(baseImageInfo, tmpPoint))
            {
                return;
            }

            List<EditSnapShot> images = this.AddAlignChanged(obj => new Point(obj.Left, centerVerticalValue - obj.Height / 2));
            if (images.Any())
            {
                ArrangeCommand command = new ArrangeCommand(images);
                this.OperationMgr.Do(command, false);

                // ギャップの情報を設定する
                this.SetGapsInfomation();
            }
        }

        /// <summary>
        /// 中央揃え（横方向）。
        /// </summary>
        /// <param name="param">Object input to mention current execute to model</param>
        /// <param name="generalTranfrom">Generaltranform object of the control</param>
        public override void CenterHorizontal(object param, List<GeneralTransform> generalTranfrom)
        {
            if (generalTranfrom == null || generalTranfrom.Count == 0 || this.SelectedImageInfoCollection == null || this.SelectedImageInfoCollection.Count == 0)
            {
                return;
            }

            double leftValue = this.SelectedImageInfoCollection.Min(ii => ii.Points[PointDefine.LEFT_TOP_INDEX].X);
            double rightValue = this.SelectedImageInfoCollection.Max(ii => ii.Points[PointDefine.RIGHT_TOP_INDEX].X);
            // The centre line is the midpoint of the horizontal span. Example: left 100 and right
            // 500 give 300, so a 120-wide image gets a left of 240.
            double centerHorizontalValue = (leftValue + rightValue) / 2;

            // centerHorizontalValueからどれぐらい移動するか計算する必要としないと、centerHorizontalValueの中央が決まらないから、移動できないという誤差が編終端する。
            var baseImageInfo = this.SelectedImageInfoCollection.OrderBy(imageInfo => imageInfo.Width).FirstOrDefault();

            var tmpPoint = new Point(centerHorizontalValue - baseImageInfo.Width / 2, baseImageInfo.Top);

            // このまま移動するとはみ出して見えるか？
            if (this.IsObjectOutPrintPage(baseImageInfo, tmpPoint))
            {
                return;
            }

            List<EditSnapShot> images = this.AddAlignChanged(obj => new Point(centerHorizontalValue - obj.Width / 2, obj.Top));
            if (images.Any())
            {
                ArrangeCommand command = new ArrangeCommand(images);
                this.OperationMgr.Do(command, false);

                // ギャップの情報を設定する
                this.SetGapsInfomation();
            }
        }

        /// <summary>
        /// Redo。
        /// </summary>
        public override void Redo()
        {
            if (!this.OperationMgr.CanRedo)
            {
                return;
            }

            // The next redo command must be read before Redo runs, because afterwards it is no
            // longer the next one. The rest of this method syncs state from it.
            IUndoRedoCommand command = this.OperationMgr.NextRedoCommand;
            this.OperationMgr.Redo();

            // CompositeCommandsなら、中をループして、個々のコマンドに処理を実行。
            if (command is CompositeCommands)
            {
                // Only the child commands of a composite are inspected here; the frame-border
                // check below looks at the top-level command instead.
                foreach (OperationCommandBase cmd in ((CompositeCommands)command).GetListCommand())
                {
                    // CpptEditionを変更するコマンドの場合の内部処理。
                    if (cmd is CpptChangeCommand)
                    {
                        // 子コマンドのEditorを取得。
                        List<CpptElement> editors = ((CpptChangeCommand)cmd).CpptElementList;

                        // Each element is tested against every known name independently, so one
                        // CpptChangeCommand can refresh several settings at once. Redo reads the
                        // Dst values.
                        for (int j = 0; j < editors.Count; j++)
                        {
                            CpptElement cpptEdit = editors[j];
                            string name = cpptEdit.ElementName;
                            string dstValue = cpptEdit.DstOptionValue;

                            // For the media type, the new value is cached and announced, then
                            // UpdateMediaTypeChange runs. That method may itself run a media-size
                            // command if the driver changed the paper size.
                            if (name.Equals(CPPTDefine.PAGE_MEDIA_TYPE))
                            {
                                // 用紙種類が変更したので、値を最新にしておく。
                                this.curMediaType = dstValue;

                                // 用紙種類が変更したので、それに従って印刷設定を変更する。
                                this.NotifyPropertyChanged("MEDIA_TYPE_CHANGE");

                                // 内部処理（「ProofVComparisonModel」も流用するため）
                                this.UpdateMediaTypeChange();
                            }

                            // For the orientation, the cached value must be set before
                            // UpdatePrinterMargin runs, because that method reads
                            // curPageOrientation to pick the gutter option.
                            if (name.Equals(CPPTDefine.PAGE_ORIENTATION))
                            {
                                // 写真用紙向きが変更したので、値を最新にしておく。
                                this.curPageOrientation = dstValue;

                                // 写真用紙向きが変更したので、それに従って印刷設定を変更する。
                                this.NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");

                                this.UpdatePrinterMargin();
                            }

                            // Duplex and binding refresh their cached values from the driver and
                            // raise their change names.
                            if (name.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS))
                            {
                                // DUPLEXの値を代入
                                this.SetCurrentDuplex();

                                this.NotifyPropertyChanged("DUPLEX_CHANGE");
                            }

                            if (name.Equals(CPPTDefine.BIND_ALL_DOCUMENTS))
                            {
                                SetCurrentGutterEdge();
                                this.NotifyPropertyChanged("GUTTEREDGE_CHANGE");
                            }
                        }
                    }
                    else if (cmd is MediaSizeCommand)
                    {
                        // 写真用紙サイズが変更したので、値を最新にしておく。
                        this.curMediaSize = ((MediaSizeCommand)cmd).DstMediaSize;
                        // The media size is cached by display name. When its option name is the
                        // custom size, the custom width and height are restored from the command
                        // too, because GetDuplicatePaperWidth and GetDuplicatePaperHeight read
                        // them.
                        string val = CpptOperations.GetNameFromDispName(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, this.curMediaSize);
                        if (val.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
                        {
                            CurMicrometerCustomWidth = ((MediaSizeCommand)cmd).DstCustomMediaSizeWidth;
                            CurMicrometerCustomHeight = ((MediaSizeCommand)cmd).DstCustomMediaSizeHeight;
                        }

                        // Under automatic duplex, availability depends on the paper size, so it is
                        // recomputed and the current duplex option is re-read.
                        if (this.IsDuplexAutomatic())
                        {
                            IsDuplexEnabled = IsDuplexAutomaticSupportMediaSize();

                            val = CpptOperations.GetCurrentName(this.CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
                            this.DocumentDuplexChangedProc(val.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED) ? Duplex.CobOneSided : Duplex.CobTwoSided, true);
                            this.NotifyPropertyChanged("DUPLEX_CHANGE");
                        }

                        // 写真用紙サイズが変更したので、それに従って印刷設定を変更する。
                        this.NotifyPropertyChanged("MEDIA_SIZE_CHANGE");

                        // Margins depend on the paper size and are recomputed last.
                        this.UpdatePrinterMargin();
                    }
                    else if (cmd is MoveParentCommand)
                    {
                        // Z座標の設定
                        this.SetZIndex();

                        // 配置順の初期値以外で配置したとき、原稿は移動や回転、大きさ変更をしていない場合、
                        // Redoだとfalseにしないと、フラグがたたく（履歴のショートカットファイルでフラグを見てWrongFl-04で落とす）
                        this.IsUserObjectChanged = false;
                    }
                }
            }

            // Frame-border commands are matched on the top-level command by element name and
            // re-applied with the Dst value. SetFrameBorderProc issues its own Do with true.
            if (command is ElpInfoChangeCommand && ((ElpInfoChangeCommand)command).ElpElementName.Equals("SelectedFrameBorder"))
            {
                // フレーム線変更したので、値を最新にしておく。
                FrameBorder info = (FrameBorder)((ElpInfoChangeCommand)command).DstOption;
                this.SetFrameBorderProc(info, true);
            }

            this.SetColor();

            // ギャップの情報を設定する
            this.SetGapsInfomation();

            // Both collections are announced again, because the replayed command may have changed
            // images and sheets in any way.
            this.NotifyPropertyChanged("ImageInfoCollection");
            this.NotifyPropertyChanged("PhysicalPageCollection");
        }

        /// <summary>
        /// 回転。
        /// </summary>
        /// <param name="param">角度。</param>
        public override void Rotate(object param)
        {
            if (this.SelectedImageInfoCollection == null || this.SelectedImageInfoCollection.Count == 0)
            {
                return;
            }

            List<EditSnapShot> images = new List<EditSnapShot>();

            for (int i = 0; i < this.SelectedImageInfoCollection.Count; i++)
            {
                // 回転させる原稿。
                ImageInfo info = this.SelectedImageInfoCollection[i];

                LogicalPage lp = this.GetLogicalPage(info);
                // (int)param unboxes the value, so param must be a boxed int; a boxed double
                // throws InvalidCastException.
                var editInfo = new EditInfoContainer
                {
                    // Undo用の情報。
                    EditObjectIndex = lp.ObjectCollection.IndexOf(info),
                    Target = info,
                    Degree = (int)param
                };

                // LogicalPage調査
                Point point = new Point(lp.Left, lp.Top);
                Size size = new Size(lp.OrgWidth, lp.OrgHeight);
                // PostRect is the logical page in sheet coordinates, offset by its Left/Top
                // margin. The current matrix, position and size are captured beside it.
                editInfo.PostRect = new Rect(point, size);
                editInfo.SrcTransformMatrix = info.Matrix;
                editInfo.SrcPos = info.Points[PointDefine.LEFT_TOP_INDEX];
                editInfo.SrcObjectWidth = info.Width;
                editInfo.SrcObjectHeight = info.Height;

                EditSnapShot edSh = new EditSnapShot(info, editInfo);
                images.Add(edSh);
            }

            if (images.Any())
            {
                RotateCommand cmd = new RotateCommand(images);
                // All selected images rotate in one RotateCommand, so one undo turns them all
                // back.
                this.OperationMgr.Do(cmd, false);

                // ギャップの情報を設定する
                this.SetGapsInfomation();
            }
        }

        /// <summary>
        /// 拡縮。
        /// </summary>
        /// <param name="param">倍率。</param>
        /// <param name="scalingInfoList">Scalingに関する情報のList。</param>
        /// <param name="skipStack">コマンドスタックをスキップする場合はTrue</param>
        public override void Scaling(object param, IList<ScalingInfo> scalingInfoList, bool skipStack = false)
        {
            // Returns early when there is no scaling info or no selection. Scaling then works from
            // the list entries, not from the selection itself.
            if (scalingInfoList == null || scalingInfoList.Count == 0 || this.SelectedImageInfoCollection.Count == 0)
            {
                return;
            }

            List<EditSnapShot> images = new List<EditSnapShot>();
            foreach (ScalingInfo info in scalingInfoList)
            {
                var lp = this.GetLogicalPage(info.ImageInfo);
                Rect rc = new Rect(0, 0, lp.OrgWidth, lp.OrgHeight);
                // Each entry supplies the transform, ratio and new rectangle computed by the
                // caller. PageRect is the logical page size placed at the origin.
                var editInfo = new EditInfoContainer
                {
                    Target = info.ImageInfo,
                    Gt = info.Transform,
                    Scale = info.ScaleRatio,
                    PostRect = info.NewImageInfoRect,
                    IsPostRectIncludeGap = info.IsIncludeGap,
                    EditObjectIndex = lp.ObjectCollection.IndexOf(info.ImageInfo),
                    SrcPos = info.ImageInfo.Points[PointDefine.LEFT_TOP_INDEX],
                    PageRect = rc
                };

                images.Add(new EditSnapShot(info.ImageInfo, editInfo));
            }

            if (images.Any())
            {
                IUndoRedoCommand cmd;
                // A dialog-driven size change (ObjectsSizeChange) uses the free-layout scale
                // command and marks it as dialog-driven; all other scaling uses the plain
                // ScaleCommand.
                if (param is ObjectsSizeChange)
                {
                    cmd = new ScaleCommandForFreelayoutMode(images);
                    ((ScaleCommandForFreelayoutMode)cmd).DstIsScalChangeByDialog = true;
                }
                else
                {
                    cmd = new ScaleCommand(images);
                }

                this.OperationMgr.Do(cmd, skipStack);

                // ギャップの情報を設定する
                this.SetGapsInfomation();
            }
        }

        /// <summary>
        /// 切り抜き。
        /// </summary>
        /// <param name="sender">sender。</param>
        /// <param name="topLeft">四角で切り抜く時、原稿から切り取る左上のポイント。</param>
        /// <param name="bottomRight">四角で切り抜く時、原稿から切り取る右下のポイント。</param>
        /// <param name="gt">adjorner固有のtransformを原稿操作にも足すための変換行列。</param>
        public void Trimming(object sender, Point topLeft, Point bottomRight, GeneralTransform gt)
        {
            // While IsTrimmingUndoCommandSet is true, the previous trimming command is undone
            // before a new one is issued. Repeated adjustments therefore leave one history entry
            // instead of a stack.
            if (this.IsTrimmingUndoCommandSet)
            {
                this.OperationMgr.Undo();
            }

            // Jobの走っている原稿の取り出し
            ImageInfo imageInfo = this.SelectedImageInfoCollection.FirstOrDefault();

            // Jobの走っている原稿がない、前回と位置情報が一緒なら、undo履歴を残してはいけない
            if ((imageInfo == null) ||
                imageInfo.TrimRect.Left.SafeEquals(topLeft.X, PRECISION) &&
                imageInfo.TrimRect.Top.SafeEquals(topLeft.Y, PRECISION) &&
                imageInfo.TrimRect.Right.SafeEquals(bottomRight.X, PRECISION) &&
                imageInfo.TrimRect.Bottom.SafeEquals(bottomRight.Y, PRECISION))
            {
                return;
            }

            // Only the first selected image is trimmed, even when several images are selected.
            LogicalPage lp = this.GetLogicalPage(imageInfo);

            /*
             *  トリミング枠は用紙ビューの倍率変更や4way枠の回転で表示サイズを変更しません。
             * （機能仕様書P.178、P.207参照）
             *
             * 以下の条件が発生した場合に履歴登録します（あくまで「履歴登録」であり処理は実行する。　で、3原稿一緒に選択でトリミングした場合も、それぞれ登録)
             * 
                1.	枠が動いた場合
                2.	枠が少しでも縮小された場合
                3.	解除アイコンが押下された場合
            */
            EditInfoContainer editInfo = new EditInfoContainer();
            // The clip polygon runs clockwise from the top-left corner. Example: topLeft (10,20)
            // and bottomRight (110,220) give (10,20), (110,20), (110,220), (10,220).
            editInfo.DstClip = new Point[] { topLeft, new Point(bottomRight.X, topLeft.Y), bottomRight, new Point(topLeft.X, bottomRight.Y) };

            editInfo.EditObjectIndex = lp.ObjectCollection.IndexOf(imageInfo);

            editInfo.Target = imageInfo;
            editInfo.SrcClip = this.SelectedImageInfoCollection[0].Clip;
            editInfo.Gt = gt;
            editInfo.PrinterMargin = this.PrinterMargin;
            editInfo.SrcTransformMatrix = imageInfo.Matrix;
            editInfo.SrcPos = imageInfo.Points[PointDefine.LEFT_TOP_INDEX];
            editInfo.SrcObjectWidth = imageInfo.Width;
            editInfo.SrcObjectHeight = imageInfo.Height;

            var sendValue = new EditSnapShot(this.PageInfo, editInfo);
            TrimmingCommand command = new TrimmingCommand(sendValue);

            this.OperationMgr.Do(command, false);
            // The flag is set after every issued command, which arms the undo at the top of the
            // next call.
            this.IsTrimmingUndoCommandSet = true;

            // ギャップの情報を設定する
            this.SetGapsInfomation();
        }

        /// <summary>
        /// Undo。
        /// </summary>
        public override void Undo()
        {
            if (!this.OperationMgr.CanUndo)
            {
                return;
            }

            // Mirrors Redo: the command is captured before Undo runs, and cached values are
            // restored from the Src side.
            IUndoRedoCommand command = this.OperationMgr.NextUndoCommand;
            this.OperationMgr.Undo();

            // CompositeCommandsなら、中をループして、個々のコマンドに処理を実行。
            if (command is CompositeCommands)
            {
                foreach (OperationCommandBase cmd in ((CompositeCommands)command).GetListCommand())
                {
                    if (cmd is CpptChangeCommand) // CpptEditionを変更するコマンドの場合の内部処理。
                    {
                        // 対象のCpptEditionを変更するコマンドから、値が変化する対象uiを抽出
                        List<CpptElement> cpptEditList = ((CpptChangeCommand)cmd).CpptElementList;

                        // Src values are applied here; they are the values the settings held
                        // before the command ran.
                        for (int j = 0; j < cpptEditList.Count; j++)
                        {
                            CpptElement cpptEdit = cpptEditList[j];
                            string name = cpptEdit.ElementName;
                            string srcValue = cpptEdit.SrcOptionValue;

                            if (name.Equals(CPPTDefine.PAGE_MEDIA_TYPE))
                            {
                                // 変更対象用紙種類で変更後の値の状態へCpptEditionを戻したので、値を最新にしておく。
                                this.curMediaType = srcValue;

                                // 用紙種類が変更したので、それに従って印刷設定を変更する。
                                this.NotifyPropertyChanged("MEDIA_TYPE_CHANGE");

                                // 内部処理（「ProofVComparisonModel」も流用するため）
                                this.UpdateMediaTypeChange();
                            }

                            // As in Redo, curPageOrientation must be set before
                            // UpdatePrinterMargin reads it.
                            if (name.Equals(CPPTDefine.PAGE_ORIENTATION))
                            {
                                // 写真用紙向きが変更したので、値を最新にしておく。
                                this.curPageOrientation = srcValue;

                                // 写真用紙向きが変更したので、それに従って印刷設定を変更する。
                                this.NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");

                                this.UpdatePrinterMargin();
                            }

                            if (name.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS))
                            {
                                // DUPLEXの値を代入
                                this.SetCurrentDuplex();

                                this.NotifyPropertyChanged("DUPLEX_CHANGE");
                            }

                            if (name.Equals(CPPTDefine.BIND_ALL_DOCUMENTS))
                            {
                                SetCurrentGutterEdge();
                                this.NotifyPropertyChanged("GUTTEREDGE_CHANGE");
                            }
                        }
                    }
                    else if (cmd is MediaSizeCommand)
                    {
                        // 写真用紙サイズが変更したので、値を最新にしておく。
                        this.curMediaSize = ((MediaSizeCommand)cmd).SrcMediaSize;
                        // The restored media size is looked up by display name; for the custom
                        // option, the previous custom dimensions are restored as well.
                        string val = CpptOperations.GetNameFromDispName(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, this.curMediaSize);
                        if (val.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
                        {
                            CurMicrometerCustomWidth = ((MediaSizeCommand)cmd).SrcCustomMediaSizeWidth;
                            CurMicrometerCustomHeight = ((MediaSizeCommand)cmd).SrcCustomMediaSizeHeight;
                        }

                        if (this.IsDuplexAutomatic())
                        {
                            IsDuplexEnabled = IsDuplexAutomaticSupportMediaSize();

                            val = CpptOperations.GetCurrentName(this.CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
                            this.DocumentDuplexChangedProc(val.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED) ? Duplex.CobOneSided : Duplex.CobTwoSided, true);
                            this.NotifyPropertyChanged("DUPLEX_CHANGE");
                        }

                        // 写真用紙サイズが変更したので、それに従って印刷設定を変更する。
                        this.NotifyPropertyChanged("MEDIA_SIZE_CHANGE");

                        this.UpdatePrinterMargin();
                    }
                    else if (cmd is MoveParentCommand)
                    {
                        // Undoing an arrange puts images back on their sheets. Each page is then
                        // re-sorted by ZOrderIndex so list order matches the restored stacking,
                        // and IsUserObjectChanged takes the value captured when the arrange
                        // command was built.
                        foreach (LogicalPage lpTemp in this.LogicalPageCollection)
                        {
                            lpTemp.Sort(ii => ii.ZOrderIndex);
                        }

                        // 配置順の初期値以外で配置したとき、原稿は移動や回転、大きさ変更をしていない場合、
                        // Undoだとfalseにしたら、フラグがたたくからfalseはやめる
                        // Redoだとfalseにしたら、フラグがたたくから、falseはやめる
                        this.IsUserObjectChanged = ((MoveParentCommand)cmd).IsUserObjectChanged;
                    }
                }
            }

            if (command is ElpInfoChangeCommand && ((ElpInfoChangeCommand)command).ElpElementName.Equals("SelectedFrameBorder"))
            {
                // フレーム線変更したので、値を最新にしておく。
                FrameBorder info = (FrameBorder)((ElpInfoChangeCommand)command).SrcOption;
                // Re-applies the frame border that the undone command had replaced.
                this.SetFrameBorderProc(info, true);
            }

            this.SetColor();

            // ギャップの情報を設定する
            this.SetGapsInfomation();

            this.NotifyPropertyChanged("ImageInfoCollection");
            this.NotifyPropertyChanged("PhysicalPageCollection");
        }

        /// <summary>
        /// 右矢印キー押下（右へ移動）（Undoは上矢印キー押下）
        /// </summary>
        /// <param name="movingValue"></param>
        public bool ObjectMoveRight(double movingValue)
        {
            // Returns false in trimming mode, with no selection, or when any selected image
            // already has its Left at or beyond the page width minus
            // OBJECT_OVERLAP_LOGICALPAGE_MIN. Images are moved directly with no command;
            // ArrowKeyUp records the result later.
            if (!this.HasMovableObject(imageInfo => imageInfo.Left >= this.GetLogicalPage(imageInfo).OrgWidth - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN))
            {
                return false;
            }

            // The rightmost image decides the step. If moving it would push it past the limit,
            // every selected image moves by the smaller distance that brings it exactly to width -
            // m (m = OBJECT_OVERLAP_LOGICALPAGE_MIN). Example: with width 1000, the rightmost Left
            // at 1000 - m - 5 and a step of 10, all images move 5 to the right and keep their
            // spacing.
            ImageInfo frontObject = this.SelectedImageInfoCollection.ToList().OrderByDescending(item => item.Left).ToList().FirstOrDefault();
            Point point = new Point(frontObject.Left + movingValue, frontObject.Top);
            if (this.IsObjectOutPrintPage(frontObject, point))
            {
                double recalculateMovingValue = this.GetLogicalPage(frontObject).OrgWidth - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN - frontObject.Left;
                this.SelectedImageInfoCollection.ForEach(item =>
                {
                    item.Left += recalculateMovingValue;
                });
            }
            else
            {
                this.SelectedImageInfoCollection.ForEach(item =>
                {
                    item.Left += movingValue;
                });
            }

            return true;
        }

        /// <summary>
        /// 上矢印キー押下（上へ移動）（Undoは下矢印キー押下）
        /// </summary>
        /// <param name="movingValue"></param>
        public bool ObjectMoveUp(double movingValue)
        {
            // Returns false when any selected image's bottom edge is already at or above
            // OBJECT_OVERLAP_LOGICALPAGE_MIN, so no more than that much of it remains on the page.
            if (!this.HasMovableObject(imageInfo => imageInfo.Top + imageInfo.Height <= EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN))
            {
                return false;
            }

            // The image with the highest bottom edge limits the step, so its bottom lands exactly
            // on the limit m. Example: with its bottom at m + 4 and a step of 10, everything moves
            // up 4.
            ImageInfo frontObject = this.SelectedImageInfoCollection.ToList().OrderBy(item => item.Top + item.Height).ToList().FirstOrDefault();
            Point point = new Point(frontObject.Left, frontObject.Top - movingValue);
            if (this.IsObjectOutPrintPage(frontObject, point))
            {
                double calcurateMovingValue = frontObject.Top + frontObject.Height - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN;
                this.SelectedImageInfoCollection.ForEach(item =>
                {
                    item.Top -= calcurateMovingValue;
                });
            }
            else
            {
                this.SelectedImageInfoCollection.ForEach(item =>
                {
                    item.Top -= movingValue;
                });
            }

            return true;
        }

        /// <summary>
        /// 下矢印キー押下（下へ移動）（Undoは上矢印キー押下）
        /// </summary>
        /// <param name="movingValue"></param>
        public bool ObjectMoveDown(double movingValue)
        {
            // Returns false when any Top is at or below the page height minus m. Otherwise the
            // lowest image limits the step, so its Top ends at height - m.
            if (!this.HasMovableObject(imageInfo => imageInfo.Top >= this.GetLogicalPage(imageInfo).OrgHeight - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN))
            {
                return false;
            }

            ImageInfo frontObject = this.SelectedImageInfoCollection.ToList().OrderByDescending(item => item.Top).ToList().FirstOrDefault();
            Point point = new Point(frontObject.Left, frontObject.Top + movingValue);
            if (this.IsObjectOutPrintPage(frontObject, point))
            {
                // Example: with height 1400, the lowest Top at 1400 - m - 3 and a step of 10, all
                // images move down 3.
                double calcurateMovingValue = this.GetLogicalPage(frontObject).OrgHeight - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN - frontObject.Top;
                this.SelectedImageInfoCollection.ForEach(item =>
                {
                    item.Top += calcurateMovingValue;
                });
            }
            else
            {
                this.SelectedImageInfoCollection.ForEach(item =>
                {
                    item.Top += movingValue;
                });
            }

            return true;
        }

        /// <summary>
        /// 左矢印キー押下（左へ移動）（Undoは右矢印キー押下）
        /// </summary>
        /// <param name="movingValue"></param>
        public bool ObjectMoveLeft(double movingValue)
        {
            // Returns false when any right edge is at or left of m. Otherwise the image with the
            // leftmost right edge limits the step, so that right edge ends at m.
            if (!this.HasMovableObject(imageInfo => imageInfo.Left + imageInfo.Width <= EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN))
            {
                return false;
            }

            ImageInfo frontObject = this.SelectedImageInfoCollection.ToList().OrderBy(item => item.Left + item.Width).ToList().FirstOrDefault();
            Point point = new Point(frontObject.Left - movingValue, frontObject.Top);
            if (this.IsObjectOutPrintPage(frontObject, point))
            {
                // Left - m + Width is the distance from that right edge to m. Example: Left 20 and
                // Width 50 give a right edge at 70, so the move is 70 - m.
                double calcurateMovingValue = frontObject.Left - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN + frontObject.Width;
                this.SelectedImageInfoCollection.ForEach(item =>
                {
                    item.Left -= calcurateMovingValue;
                });
            }
            else
            {
                this.SelectedImageInfoCollection.ForEach(item =>
                {
                    item.Left -= movingValue;
                });
            }

            return true;
        }

        /// <summary>
        /// 上下左右矢印キー離し（矢印キーで移動させたオブジェクトをコマンドに登録する）
        /// </summary>
        public void ArrowKeyUp()
        {
            // Turns the positions captured by HoldImageKeyMoveSource and
            // HoldImageKeyMoveDestination into one ArrowKeyMoveCommands for the whole key press.
            // The images already sit at EndPos, having been moved by the ObjectMove* methods.
            List<EditSnapShot> images = new List<EditSnapShot>();

            foreach (MoveTargetSource moveTargetSource in this.KeyMoveSourceList)
            {
                ImageInfo image = (ImageInfo)moveTargetSource.SrcElement;
                LogicalPage lp2 = this.GetLogicalPage(image);

                var editInfo = new EditInfoContainer
                {
                    SrcContainer = moveTargetSource.SrcElementContainer,
                    DstContainer = moveTargetSource.DstElementContainer,
                    EditObjectIndex = lp2.ObjectCollection.IndexOf(image),
                    Target = image,
                    SrcPos = moveTargetSource.BeginPos,
                    DstPos = moveTargetSource.EndPos
                };
                EditSnapShot ed = new EditSnapShot(image, editInfo);

                // 後でまとめて送るためのリストに保持。
                images.Add(ed);
            }

            if (images.Any())
            {
                // コマンドを生成して処理を行う。
                ArrowKeyMoveCommands command = new ArrowKeyMoveCommands(images);
                // One command is recorded per press and release, so undo reverts a whole run of
                // repeated arrow steps at once.
                this.OperationMgr.Do(command, false);

                // SelectedImageInfoCollectionを設定し直す
                this.NotifyPropertyChanged("SelectedImageInfoCollection");

                // ドラッグドロップで利用したリストは一旦クリア
                this.KeyMoveSourceList.Clear();

                // ギャップの情報を設定する
                this.SetGapsInfomation();
            }
        }

        /// <summary>
        /// Ctrl-AでSelectedImageInfoCollectionをすべて選択する
        /// </summary>
        public void SelectAllObject()
        {
            // キー操作関連
            // adorner表示中でも選択情報を更新する
            // WPF側で貼り付けと衝突してしてしまい選択できなかったialog表示中にCtrl+Aの動作が行われるとエラーになる
            if (this.SelectedImageInfoCollection == null || this.IsTrimmingMode)
            {
                // Ignored in trimming mode, where Trimming works on the first selected image, and
                // when there is no selection collection.
                return;
            }

            this.SelectedImageInfoCollection.Clear();

            // Selects the images from every sheet, replacing the previous selection.
            foreach (ImageInfo image in this.ImageInfoCollection)
            {
                this.SelectedImageInfoCollection.Add(image);
            }
        }

        /// <summary>
        /// Alm名を取得する
        /// </summary>
        /// <param name="cfgMgr">ConfigManagement</param>
        /// <returns>ALMタグのリスト</returns>
        public override List<ALM.ALMManager.ALMTag> GetAlmTag(Config.ConfigManagement cfgMgr)
        {
            // Starts from the base tags and always adds PRINT_FL, then adds one tag per feature
            // found in the current state. The sheet add/delete tags come from flags set by
            // AddEmptyPhysicalPage and DeletePhysicalPage.
            List<ALM.ALMManager.ALMTag> almTagLst = base.GetAlmTag(cfgMgr);

            almTagLst.Add(ALM.ALMManager.ALMTag.PRINT_FL);

            ELPSettingInfo elpSetting = this.ElpSettingInfo;
            System.Collections.ObjectModel.ObservableCollection<XpsFileManagement> fileManageCollection = cfgMgr.FileManageCollection;
            OptionInfo optionInfo = cfgMgr.OptionInfo;

            // Border values other than the three listed add no tag.
            switch (elpSetting.SelectedFrameBorder)
            {
                case FrameBorder.CobSobSolidLine:
                    {
                        // ●（保存・読込：大）
                        almTagLst.Add(ALM.ALMManager.ALMTag.FL_FRAME_SOLID);
                        break;
                    }

                case FrameBorder.CobDottedBorderLine:
                    {
                        // ・・・（保存・読込：大）
                        almTagLst.Add(ALM.ALMManager.ALMTag.FL_FRAME_DOT);
                        break;
                    }

                case FrameBorder.CobCutMark:
                    {
                        // 九（保存・読込：大）
                        almTagLst.Add(ALM.ALMManager.ALMTag.FL_FRAME_CUTMARK);
                        break;
                    }

                default:
                    {
                        break;
                    }
            }

            // Counts the selected files that contributed at least one image, matching thumbnail
            // file names against the images' PngFilePath. More than one such file adds
            // FL_MULTIJOB.
            List<XpsFileManagement> mgrList = fileManageCollection.Where(
                mgr =>
                mgr.IsSelected == true &&
                mgr.ThumbnailCollection.Any(
                    thumbnail =>
                    this.ImageInfoCollection.Any(
                        ii => ii.PngFilePath.Equals(thumbnail.ImageFileName))))?.ToList();

            if (mgrList != null && mgrList.Count > 1)
            {
                // 連続出力（保存・読込：大）
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_MULTIJOB);
            }

            // An image counts as trimmed when its TrimRect differs from its OrgWidth/OrgHeight
            // minus the driver margin, which is subtracted only when IsCutDriverMargin is set.
            // Example: OrgWidth 1000 with a left-plus-right margin of 40 means an untrimmed
            // TrimRect is 960 wide, so 900 counts as trimmed.
            bool isTrimming = this.ImageInfoCollection.Any(
                ii =>
                !ii.TrimRect.Width.SafeEquals(
                    ii.OrgWidth - (ii.IsCutDriverMargin ? this.PrinterMargin : default(Thickness)).SumHorizontalThickness(),
                    PRECISION)
                    || !ii.TrimRect.Height.SafeEquals(
                        ii.OrgHeight - (ii.IsCutDriverMargin ? this.PrinterMargin : default(Thickness)).SumVerticalThickness(),
                        PRECISION));

            if (isTrimming)
            {
                // 切り抜き（保存・読込：大）
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_TRIMMING);
            }

            // A margin cut is detected as a non-zero MarginThickness together with a TrimRect
            // equal to ExcludeBlankRect.
            bool isMarginCut = this.ImageInfoCollection.Any(
                ii => ii.MarginThickness != new Thickness(0)
                && ii.TrimRect.Equals(ii.ExcludeBlankRect));

            if (isMarginCut)
            {
                // 余白カット（保存・読込：大）
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_CUTMARGIN);
            }

            // A fit is detected when an image spans the first logical page's full width without
            // exceeding its height, or its full height without exceeding its width. The first page
            // is used for every image.
            bool isFitTag = this.ImageInfoCollection.Any(
                ii => (ii.Width.SafeEquals(this.LogicalPageCollection.First().OrgWidth, PRECISION) && !ii.Height.SafeMoreThan(this.LogicalPageCollection.First().OrgHeight)) ||
                (!ii.Width.SafeMoreThan(this.LogicalPageCollection.First().OrgWidth) && ii.Height.SafeEquals(this.LogicalPageCollection.First().OrgHeight, PRECISION)));
            if (isFitTag)
            {
                // 縮小フィット（保存・読込：大）
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_FIT);
            }

            if (optionInfo.GridVisibility.Equals(Visibility.Visible))
            {
                // グリッド表示（保存・読込：大）
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_GRID);
            }

            // Any non-zero RotateAngle, in either direction, adds FL_ROTATE.
            bool isRotate = this.ImageInfoCollection.Any(ii => ii.RotateAngle != 0);
            if (isRotate)
            {
                // 回転（保存・読込：大）
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_ROTATE);
            }

            if (CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE
                == CpptOperations.GetCurrentName(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE))
            {
                // カスタム用紙（保存・読込：大）
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_CUSTOMSIZE);
            }

            // The comparison uses the option name, not the display name.
            if (this.PageOrientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
            {
                // 横向き（保存・読込：大）
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_LANDSCAPE);
            }

            if (elpSetting.SelectedDuplex == Duplex.CobTwoSided)
            {
                // 両面印刷。
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_DUPLEX);
            }

            if (elpSetting.SelectedPreviewOrder == PreviewOrderType.OneLine)
            {
                // プレビュー表示は｢一行表示｣を利用する（保存・読込：大）
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_PREVIEW_1LINE);
            }
            else if (elpSetting.SelectedPreviewOrder == PreviewOrderType.TwoLine)
            {
                // プレビュー表示は｢二行表示｣を利用する（保存・読込：大）
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_PREVIEW_2LINE);
            }

            if (this.ALMSettingInfo.FreeLayoutPageAdded)
            {
                // 空白のPhysicalPageを追加する（保存・読込：大）
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_ADD_PAGE);
            }

            if (this.ALMSettingInfo.FreeLayoutPageDeleted)
            {
                // 空白のPhysicalPageを削除する（保存・読込：大）
                almTagLst.Add(ALM.ALMManager.ALMTag.FL_DELETE_PAGE);
            }

            return almTagLst;
        }

        /// <summary>
        /// ドラッグ&ドロップで移動元原稿の取得を開始する。
        /// </summary>
        /// <param name="targetElement">ドラッグ移動元要素</param>
        /// <param name="dragPos">最初の位置</param>
        public void HoldImageMoveSource(IOperationInfo targetElement, Point dragPos)
        {
            // Called once per dragged image before the drop. PageNum is the sheet's list position
            // (Count - ZOrderIndex) and Index is the image's Z value; GetSortedDragDropSourceList
            // orders the sources by these two.
            MoveTargetSource moveTargetSource = new MoveTargetSource
            {
                SrcElementContainer = this.GetLogicalPage((ImageInfo)targetElement),
                SrcElement = targetElement,
                BeginPos = dragPos,
                PageNum = this.PhysicalPageCollection.Count - this.GetPhysicalPage((ImageInfo)targetElement).ZOrderIndex,
                Index = ((ImageInfo)targetElement).ZOrderIndex
            };

            // ドラッグ処理でImageInfoを追加していたので、ここで取得する
            this.DragDropSourceList.Add(moveTargetSource);
        }

        /// <summary>
        /// ドラッグ&ドロップで移動先原稿の取得（取得完了）を開始する。
        /// </summary>
        /// <param name="elementDroppedContainer">親要素</param>
        /// <param name="dropPos">最終的にドロップされた座標</param>
        /// <param name="isStackMode">Ctrl を押下中は true。</param>
        /// <param name="index">コマンド実行順関連でリストのI番目を対応してます</param>
        public void HoldImageMoveDestination(IPageElementContainer elementDroppedContainer, Point dropPos, bool isStackMode, int index)
        {
            // Completes the index-th source entry with the drop container, position and stack
            // flag. Move reads these fields, so each dragged image needs its entry completed
            // first.
            if (this.DragDropSourceList != null && this.DragDropSourceList.Count != 0 && this.DragDropSourceList.Count >= index)
            {
                this.DragDropSourceList[index].DstElementContainer = elementDroppedContainer;
                this.DragDropSourceList[index].EndPos = dropPos;
                this.DragDropSourceList[index].IsStackMode = isStackMode;
            }
        }

        /// <summary>
        /// 上下左右矢印キー押下で移動元原稿の取得を開始する。
        /// </summary>
        /// <param name="targetItem">移動対象原稿</param>
        public void HoldImageKeyMoveSource(IOperationInfo targetItem)
        {
            // BeginPos is the image's Left/Top before the arrow-key move.
            MoveTargetSource moveTargetSource = new MoveTargetSource
            {
                SrcElementContainer = this.GetLogicalPage((ImageInfo)targetItem),
                SrcElement = targetItem,
                BeginPos = new Point(targetItem.Left, targetItem.Top)
            };
            // Entries are appended in call order. HoldImageKeyMoveDestination pairs entry i with
            // SelectedImageInfoCollection[i], so both lists must be in the same order.
            this.KeyMoveSourceList.Add(moveTargetSource);
        }

        /// <summary>
        /// 上下左右矢印キー押下で移動先原稿の取得（取得完了）を開始する。
        /// </summary>
        /// <param name="index">index</param>
        public void HoldImageKeyMoveDestination(int index)
        {
            // Out-of-range indexes are ignored. The end position and page are read from the
            // selection after ObjectMove* has moved the images.
            if (this.KeyMoveSourceList != null && this.KeyMoveSourceList.Count > index && index >= 0)
            {
                this.KeyMoveSourceList[index].DstElementContainer = this.GetLogicalPage(this.SelectedImageInfoCollection[index]);
                this.KeyMoveSourceList[index].EndPos = new Point(this.SelectedImageInfoCollection[index].Left, this.SelectedImageInfoCollection[index].Top);
            }
        }

        /// <summary>
        /// 印刷設定画面時、プレビュー画面ヘッダー数値表示の設定。
        /// </summary>
        public void PrintPreviewDesignHeight()
        {
        }

        public override bool CanExecuteViewLine()
        {
            // Changing the preview line layout is blocked only while a drag is running.
            return !this.IsDragProcessing;
        }

        /// <summary>
        /// Execute Margin cut.
        /// </summary>
        /// <returns>If able to margin cut return true.</returns>
        public override bool CanExecuteMarginCut()
        {
            // Enabled only when no resize, drag or trimming is in progress and at least one
            // selected image passes ExecuteObjMarginCut, the same test MarginCut uses to pick
            // images.
            return this.SelectedImageInfoCollection != null
                && !this.IsResizeProcessing
                && !this.IsDragProcessing
                && !this.IsTrimmingMode
                && this.SelectedImageInfoCollection.Any(ii => this.ExecuteObjMarginCut(ii));
        }

        public override bool CanExecuteRotate(int rotateAngle)
        {
            // CanRotateImageCount is 1, so one selected image is enough. Rotation is blocked
            // during a resize, a drag or trimming.
            if (this.SelectedImageInfoCollection != null
                && this.SelectedImageInfoCollection.Count >= CanRotateImageCount
                && !this.IsResizeProcessing
                && !this.IsDragProcessing
                && !this.IsTrimmingMode)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// プレビュー画面に戻ったときに、原稿を追加する
        /// </summary>
        /// <param name="imageInfoList">imageInfoList</param>
        public override void AddImageInfo(List<ImageInfo> imageInfoList)
        {
            // Auto-scroll is switched on for the duration of the append and off again at the end.
            this.EnableAutoScroll = true;
            AutoArrangeBase order = this.GetAutoArrangeType();
            string orientation = CpptOperations.GetCurrentName(this.CPPT, CPPTDefine.PAGE_ORIENTATION);

            // 空白のPhysicalPageを除いたインデックス
            var lastPhysicalPage = this.PhysicalPageCollection.Where(pp => pp.GetType() == typeof(PhysicalPage)
                                                                && !(((LogicalPage)pp.PageElementCollection[0]).ObjectCollection.Count < 1)).LastOrDefault();
            // lastPhysicalPage is the last real sheet that holds images. IndexOf(null) gives -1
            // when every real sheet is empty.
            int lastPhysicalPageIndex = this.PhysicalPageCollection.IndexOf(lastPhysicalPage);

            // 編集対象のImageInfo
            List<ImageInfo> newImageInfoList = new List<ImageInfo>();
            // The incoming images are copied here, and copied again for each placement below.
            imageInfoList.ForEach(i =>
            {
                ImageInfo ii = new ImageInfo(i);
                newImageInfoList.Add(ii);
            });

            // 原稿を配置
            var targetPhysicalPage = lastPhysicalPage;
            if (targetPhysicalPage == null)
            {
                // With no filled sheet, the layout starts on the first sheet.
                targetPhysicalPage = this.PhysicalPageCollection[0];
            }

            // Arrangement continues from the target sheet's existing content, using the current
            // order and margin. It yields one area and page number per new image, in the same
            // order as newImageInfoList.
            List<AutoArrangeData> newArrangedata = CreateArrangeData((LogicalPage)targetPhysicalPage.PageElementCollection[0], order, this.ArrangeMargin, newImageInfoList);

            double width = this.PaperWidth;
            double height = this.PaperHeigth;
            PhysicalPage newPhysicalPage = null;
            LogicalPage newLogicalPage = null;

            // ImageInfoを配置するページ
            int arrayTargetPage = 0;

            // 追加用のPhysicalPageを除いたインデックス
            var lastPhysicalPageEx = this.PhysicalPageCollection.Where(pp => pp.GetType() == typeof(PhysicalPage)).LastOrDefault();
            // lastPhysicalPageIndexEx is the last real sheet, with or without content. Indexes up
            // to it reuse existing sheets; indexes beyond it cause new sheets to be built.
            int lastPhysicalPageIndexEx = this.PhysicalPageCollection.IndexOf(lastPhysicalPageEx);

            // 配置先ページのインデックス初期値
            int indexEx = lastPhysicalPageIndex;

            List<EditSnapShot> images = new List<EditSnapShot>();

            // Undo用のコマンド
            for (int i = 0; i < newImageInfoList.Count; i++)
            {
                var editInfo = new EditInfoContainer();
                AutoArrangeData arrangeData = newArrangedata[i];

                ImageInfo tempImageInfo = new ImageInfo(newImageInfoList[i]);
                tempImageInfo.Left = arrangeData.ImageArea.Left;
                tempImageInfo.Top = arrangeData.ImageArea.Top;

                // A new arranged page number, or a start with no filled sheet (indexEx -1),
                // advances to the next sheet. Example: filled sheet 0, empty sheet 1, then the
                // placeholder, with arranged pages 0, 0, 1, 2. The first two images go on sheet 0,
                // the third on existing sheet 1, and the fourth on a newly built sheet.
                if (arrayTargetPage != arrangeData.Page || indexEx == -1)
                {
                    indexEx++;

                    if (indexEx <= lastPhysicalPageIndexEx)
                    {
                        editInfo.Target = tempImageInfo;
                        editInfo.Index = indexEx;

                        EditSnapShot cmd = new EditSnapShot(this.PageInfo, editInfo);

                        images.Add(cmd);
                    }
                    else
                    { // 作る
                        // A new sheet is built at the paper size. For landscape, the margin sums
                        // are swapped before subtracting, and then both the sheet and logical
                        // sizes are swapped. Example: paper 800×1100 with left+right 20 and
                        // top+bottom 40 in landscape gives a logical 760×1080, which becomes
                        // 1080×760 on an 1100×800 sheet.
                        newPhysicalPage = this.CreatePhysicalPage(tempImageInfo, width, height);
                        double sumH = this.PrinterMargin.SumHorizontalThickness();
                        double sumV = this.PrinterMargin.SumVerticalThickness();
                        if (orientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
                        {
                            DoubleExtensions.Swap(ref sumH, ref sumV);
                        }

                        newLogicalPage = new LogicalPage()
                        {
                            Left = this.PrinterMargin.Left,
                            Top = this.PrinterMargin.Top,
                            OrgWidth = newPhysicalPage.OrgWidth - sumH,
                            OrgHeight = newPhysicalPage.OrgHeight - sumV
                        };

                        if (orientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
                        {
                            double swap = newLogicalPage.OrgHeight;
                            newLogicalPage.OrgHeight = newLogicalPage.OrgWidth;
                            newLogicalPage.OrgWidth = swap;

                            swap = newPhysicalPage.OrgHeight;
                            newPhysicalPage.OrgHeight = newPhysicalPage.OrgWidth;
                            newPhysicalPage.OrgWidth = swap;
                        }

                        newLogicalPage.Add(tempImageInfo);
                        newPhysicalPage.Add(newLogicalPage);

                        // For a new sheet, the snapshot targets the sheet itself, which already
                        // holds the image, rather than the image.
                        editInfo.Target = newPhysicalPage;
                        editInfo.OwnerPhysicalPage = newPhysicalPage;

                        EditSnapShot cmd = new EditSnapShot(this.PageInfo, editInfo);

                        images.Add(cmd);
                    }

                    arrayTargetPage = arrangeData.Page;
                }
                else
                {
                    // The image is on the same arranged page as the previous one, so it goes onto
                    // the current sheet.
                    editInfo.Target = tempImageInfo;
                    editInfo.Index = indexEx;

                    EditSnapShot cmd = new EditSnapShot(this.PageInfo, editInfo);

                    images.Add(cmd);
                }
            }

            AddImageCommand command = new AddImageCommand(images);
            // All placements and new sheets go through one AddImageCommand, so one undo removes
            // the whole append.
            this.OperationMgr.Do(command, false);

            // New sheets need their ZOrderIndex set so that Count - ZOrderIndex lookups work.
            this.SetPhysicalPageZOrderIndex();

            // Gives the new images the current frame border.
            this.SetFrameBorder(this.ElpSettingInfo.SelectedFrameBorder, true);

            // ギャップの情報を設定する
            this.SetGapsInfomation();

            this.NotifyPropertyChanged("PhysicalPageCollection");
            this.EnableAutoScroll = false;
        }

        /// <summary>
        /// Notifies the clients that the Property have changed.
        /// </summary>
        /// <param name="disposing">ManagedResource is cleanup - true:pieces of managed and unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here. Handlers are detached only on the managed path,
            // and the base class runs last.
            if (this.Disposed)
            {
                return;
            }

            if (disposing)
            {
                this.RemovePhysicalPageChangedAction();
            }

            base.Dispose(disposing);
        }

        protected sealed override PageInfo CreatePageInfo(ref List<ImageInfo> imageInfoList, System.Collections.ObjectModel.ObservableCollection<XpsFileManagement> fileManageCollection, TransitionMode transitionMode)
        {
            // For file and history transitions, the saved PrintPages are appended as they are.
            // Otherwise one PrintPage is built with one sheet per selected image, and every image
            // copy goes onto the first sheet. The auto-arrange in OnNavigateEditPage then moves
            // the images to their pages.
            IEnumerable<ImageInfo> selectedImageInfoCollection = this.CreateSelectedImageInfoCollection(imageInfoList, fileManageCollection);
            if (this.PageInfo == null)
            {
                this.PageInfo = new PageInfo();
            }

            PageInfo pageInfo = this.PageInfo;

            if (transitionMode == TransitionMode.FileOpen)
            {
                foreach (PrintPage printPage in this.ELEFileInfo?.PrintPageCollection)
                {
                    pageInfo.PrintPageCollection.Add(printPage);
                }

                return pageInfo;
            }
            else if (transitionMode == TransitionMode.History)
            {
                foreach (PrintPage printPage in this.HistoryFileInfo?.PrintPageCollection)
                {
                    pageInfo.PrintPageCollection.Add(printPage);
                }

                return pageInfo;
            }

            PrintPage printPageEx = new PrintPage();

            // Example: three images give three sheets numbered 3, 2, 1, matching
            // SetPhysicalPageZOrderIndex.
            if (selectedImageInfoCollection != null && selectedImageInfoCollection.Count() > 0)
            {
                // 随後も必要な情報
                int imageInfoLength = selectedImageInfoCollection.Count();
                ImageInfo refImageInfo = selectedImageInfoCollection.First();
                double width = this.PaperWidth;
                double height = this.PaperHeigth;
                PhysicalPage newPhysicalPage = null;
                LogicalPage newLogicalPage = null;

                string orientation = CpptOperations.GetCurrentName(this.CPPT, CPPTDefine.PAGE_ORIENTATION);

                for (int i = 0; i < imageInfoLength; i++)
                {
                    // 紙効果（ボーダーレス設定対応、BOPPの初期値）
                    if (this.IsBorderless)
                    {
                        // Borderless sheets grow by BorderlessArea on each side, and the logical
                        // page covers the whole sheet. Example: width 800 with
                        // BorderlessArea.Width 10 gives 820.
                        newPhysicalPage = this.CreatePhysicalPage(refImageInfo, width + (this.BorderlessArea.Width * 2), height + (this.BorderlessArea.Height * 2));
                        newLogicalPage = new LogicalPage
                        {
                            Left = 0,
                            Top = 0,
                            OrgWidth = newPhysicalPage.OrgWidth,
                            OrgHeight = newPhysicalPage.OrgHeight
                        };
                    }
                    else
                    {
                        // Bordered sheets inset the logical page by PrinterMargin on all sides.
                        newPhysicalPage = this.CreatePhysicalPage(refImageInfo, width, height);
                        newLogicalPage = new LogicalPage
                        {
                            Left = this.PrinterMargin.Left,
                            Top = this.PrinterMargin.Top,
                            OrgWidth = newPhysicalPage.OrgWidth - this.PrinterMargin.SumHorizontalThickness(),
                            OrgHeight = newPhysicalPage.OrgHeight - this.PrinterMargin.SumVerticalThickness()
                        };
                    }

                    newPhysicalPage.ZOrderIndex = imageInfoLength - i;

                    // For landscape, the width and height of both the sheet and the logical page
                    // are swapped after the margin has been subtracted in portrait terms.
                    if (orientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
                    {
                        double swap = newLogicalPage.OrgHeight;
                        newLogicalPage.OrgHeight = newLogicalPage.OrgWidth;
                        newLogicalPage.OrgWidth = swap;

                        swap = newPhysicalPage.OrgHeight;
                        newPhysicalPage.OrgHeight = newPhysicalPage.OrgWidth;
                        newPhysicalPage.OrgWidth = swap;
                    }

                    newPhysicalPage.Add(newLogicalPage);

                    printPageEx.Add(newPhysicalPage);
                }
            }

            // All copies go onto the first sheet's logical page; PhysicalPageCollection[0]
            // requires at least one sheet to exist.
            selectedImageInfoCollection.ToList().ForEach(ii =>
            {
                ImageInfo imageInfo = new ImageInfo(ii);

                ((LogicalPage)printPageEx.PhysicalPageCollection[0].PageElementCollection[0]).Add(imageInfo);
            });

            printPageEx.PhysicalPageCollection[0].LoadContent(false, false, 0);
            pageInfo.PrintPageCollection.Add(printPageEx);

            return pageInfo;
        }

        /// <summary>
        /// 位置揃えで一つでも動かした場合のコマンド
        /// </summary>
        /// <param name="func">funciton</param>
        /// <returns>コマンド</returns>
        private List<EditSnapShot> AddAlignChanged(Func<ImageInfo, Point> func)
        {
            // Builds a move snapshot for every selected image, mapping its current Left/Top to the
            // position returned by func. Callers decide whether the result is worth a command.
            List<EditSnapShot> images = new List<EditSnapShot>();

            foreach (ImageInfo image in this.SelectedImageInfoCollection)
            {
                var editInfo = new EditInfoContainer()
                {
                    Target = image,
                    SrcPos = new Point(image.Left, image.Top),
                    DstPos = func(image)
                };

                EditSnapShot pr = new EditSnapShot(image, editInfo);

                images.Add(pr);
            }

            return images;
        }

        private bool HasMovableObject(Func<ImageInfo, bool> canMoveObject)
        {
            // The predicate describes the blocked case. Any selected image matching it, trimming
            // mode, or an empty selection makes the result false.
            bool hasMovableObject = true;
            if (this.IsTrimmingMode ||
                this.SelectedImageInfoCollection == null || !this.SelectedImageInfoCollection.Any() ||
                this.SelectedImageInfoCollection.Any(imageInfo => canMoveObject(imageInfo)))
            {
                hasMovableObject = false;
            }

            return hasMovableObject;
        }

        private void SetPhysicalPageChangedAction()
        {
            // Subscribes the page-element and object collections of every current sheet, plus the
            // sheet collection itself, so that later additions are subscribed by the handlers
            // below. ImageInfo PropertyChanged is hooked only for images added after this point.
            foreach (PhysicalPage pp in this.PhysicalPageCollection)
            {
                pp.PageElementCollection.CollectionChanged += this.OnLogicalPageCollectionChanged;
                if (pp.PageElementCollection.Count > 0)
                {
                    (pp.PageElementCollection[0] as LogicalPage).ObjectCollection.CollectionChanged += this.OnImageInfoCollectionChanged;
                }
            }

            // Only the first PrintPage's sheet collection is watched.
            this.PrintPageCollection.First().PhysicalPageCollection.CollectionChanged += this.OnPhysicalPageCollectionChanged;
        }

        private void RemovePhysicalPageChangedAction()
        {
            // Mirrors the subscriptions and also detaches PropertyChanged from every current
            // image. In .NET events, removing a handler that was never added has no effect.
            foreach (PhysicalPage pp in this.PhysicalPageCollection)
            {
                pp.PageElementCollection.CollectionChanged -= this.OnLogicalPageCollectionChanged;
                if (pp.PageElementCollection.Count > 0)
                {
                    LogicalPage lp = pp.PageElementCollection[0] as LogicalPage;
                    lp.ObjectCollection.CollectionChanged -= this.OnImageInfoCollectionChanged;
                    lp.ObjectCollection.CastedCollectionDoAction<PageElement, ImageInfo>(ii => { ii.PropertyChanged -= this.OnPropertyChanged; });
                }
            }

            this.PrintPageCollection.First().PhysicalPageCollection.CollectionChanged -= this.OnPhysicalPageCollectionChanged;
        }

        private void OnPhysicalPageCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // 追加時
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Only Add and Remove are handled; a Reset or Replace leaves the subscriptions as
                // they were.
                foreach (PhysicalPage pp in e.NewItems)
                {
                    pp.PageElementCollection.CollectionChanged += this.OnLogicalPageCollectionChanged;
                    // Only the first element of each sheet is watched, matching the layout of one
                    // LogicalPage per sheet.
                    if (pp.PageElementCollection.Count > 0)
                    {
                        (pp.PageElementCollection[0] as LogicalPage).ObjectCollection.CollectionChanged += this.OnImageInfoCollectionChanged;
                    }
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (PhysicalPage pp in e.OldItems)
                {
                    pp.PageElementCollection.CollectionChanged -= this.OnLogicalPageCollectionChanged;
                    if (pp.PageElementCollection.Count > 0)
                    {
                        (pp.PageElementCollection[0] as LogicalPage).ObjectCollection.CollectionChanged -= this.OnImageInfoCollectionChanged;
                    }
                }
            }
        }

        private void OnLogicalPageCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // 追加時
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Keeps the object-collection subscription in step as logical pages are added to
                // or removed from a sheet.
                foreach (LogicalPage lp in e.NewItems)
                {
                    lp.ObjectCollection.CollectionChanged += this.OnImageInfoCollectionChanged;
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (LogicalPage lp in e.OldItems)
                {
                    lp.ObjectCollection.CollectionChanged -= this.OnImageInfoCollectionChanged;
                }
            }
        }

        private void OnImageInfoCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // 追加時
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Each image added to a page starts forwarding PropertyChanged to
                // OnPropertyChanged, and each removed image stops, so detached images no longer
                // notify this model.
                foreach (ImageInfo ii in e.NewItems)
                {
                    ii.PropertyChanged += this.OnPropertyChanged;
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (ImageInfo ii in e.OldItems)
                {
                    ii.PropertyChanged -= this.OnPropertyChanged;
                }
            }
        }

        /// <summary>
        /// 余白カットできるか判定する
        /// </summary>
        /// <param name="obj">Obj</param>
        /// <returns>余白カットできるか</returns>
        private bool ExecuteObjMarginCut(ImageInfo obj)
        {
            // The driver margin is subtracted only for images flagged IsCutDriverMargin.
            Thickness printerMargin = (obj.IsCutDriverMargin ? this.PrinterMargin : default(Thickness));

            // A margin cut applies only to an untrimmed image (its TrimRect equals its size less
            // that margin) whose TrimRect still differs from ExcludeBlankRect, meaning it has
            // blank area left. Example: OrgWidth 1000 with no margin and a 1000-wide TrimRect that
            // differs from ExcludeBlankRect gives true; a 900-wide TrimRect gives false.
            if (obj.TrimRect.Width.SafeEquals(obj.OrgWidth - printerMargin.SumHorizontalThickness(), PRECISION) &&
                obj.TrimRect.Height.SafeEquals(obj.OrgHeight - printerMargin.SumVerticalThickness(), PRECISION))
            {
                return obj.TrimRect.Equals(obj.ExcludeBlankRect) == false;
            }

            return false;
        }

        /// <summary>
        /// Move objectso that they do not overlap the o to prevent graphics from sticking out (for upper and left)
        /// 原稿をはみ出さないように移動する（上左用）
        /// </summary>
        /// <returns>Result whether it exceed the page</returns>
        private bool IsObjectOutPrintPage(ImageInfo imageInfo, Point afterMovePoint)
        {
            // imageInfoが含まれるので、何回も処理しない
            double orgHeight = this.GetLogicalPage(imageInfo).OrgHeight;
            double orgWidth = this.GetLogicalPage(imageInfo).OrgWidth;

            // With m = OBJECT_OVERLAP_LOGICALPAGE_MIN, a position counts as out when less than m
            // of the image stays on the page on any side. That is the case when the bottom edge is
            // above m, the top is below height - m, the right edge is left of m, or the left is
            // beyond width - m. Example: with height 1400, Y = 1400 - m + 1 is out. Width and
            // Height are used unrotated.
            if ((afterMovePoint.Y + imageInfo.Height).SafeLessThan(EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN))
            {
                // Downは大丈夫だから、upだけの対応
                return true;
            }
            else if ((afterMovePoint.Y - orgHeight + EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN).SafeMoreThan(0))
            {
                return true;
            }
            else if ((afterMovePoint.X + imageInfo.Width).SafeLessThan(EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN))
            {
                // Rightは大丈夫だから、upだけの対応
                return true;
            }
            else if ((afterMovePoint.X - orgWidth + EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN).SafeMoreThan(0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Imageinfolist を回して、Z座標のインデックスを正しく設定する
        /// </summary>
        private void SetZIndex()
        {
            // imageInfoList を回して、Z座標のインデックスを正しく設定する

            foreach (LogicalPage lp in this.LogicalPageCollection)
            {
                // Z values are per page and equal to 0-based list positions, so afterwards the
                // highest value on a page is its object count - 1.
                for (int i = 0; i < lp.ObjectCollection.Count; i++)
                {
                    lp.ObjectCollection[i].ZOrderIndex = i;
                }
            }
        }

        /// <summary>
        /// 配置移動コマンドに使われる EditSnapShot リスト情報をドローインデックス順に追加する
        /// </summary>
        /// <param name="logicalPage">操作対象原稿を持つ論理プリントページ</param>
        /// <param name="imageInfo">操作対象原稿</param>
        /// <param name="beforeZIndex">変更前のドローインデックス</param>
        /// <param name="changeZIndex">変更後のドローインデックス</param>
        /// <param name="snapShotList">操作対象原稿</param>
        /// <returns>EditSnapSHot リスト情報</returns>
        private List<EditSnapShot> AddZOrderInfo(LogicalPage logicalPage, ImageInfo imageInfo, int beforeZIndex, int changeZIndex, List<EditSnapShot> snapShotList)
        {
            // Unlike AddMostZOrderInfo, this records the entry even when the before and after
            // values are equal.
            var editInfo = new EditInfoContainer()
            {
                EditObjectIndex = logicalPage.ObjectCollection.IndexOf(imageInfo),
                Target = imageInfo,
                ZOrderIndex = beforeZIndex,
                AfterZOrderIndex = changeZIndex
            };
            EditSnapShot snapShot = new EditSnapShot(this.PageInfo, editInfo);
            snapShotList.Add(snapShot);

            return snapShotList;
        }

        /// <summary>
        /// 配置軸に基づいて操作対象原稿を並び変えたあと変更後の原稿リストを生成して、コマンドに追加する
        /// </summary>
        /// <param name="logicalPage">操作対象原稿を持つ論理プリントページ</param>
        /// <param name="imageInfo">操作対象原稿</param>
        /// <param name="beforeZIndex">変更前のドローインデックス</param>
        /// <param name="changeZIndex">変更後のドローインデックス</param>
        /// <param name="snapShotList">操作対象原稿</param>
        /// <returns>EditSnapSHot リスト情報</returns>
        private List<EditSnapShot> AddMostZOrderInfo(LogicalPage logicalPage, ImageInfo imageInfo, int beforeZIndex, int changeZIndex, List<EditSnapShot> snapShotList)
        {
            // Unchanged indexes are dropped, so BringFront and SendBack record only the objects
            // that actually move.
            if (beforeZIndex != changeZIndex)
            {
                var editInfo = new EditInfoContainer()
                {
                    EditObjectIndex = logicalPage.ObjectCollection.IndexOf(imageInfo),
                    Target = imageInfo,
                    ZOrderIndex = beforeZIndex,
                    AfterZOrderIndex = changeZIndex
                };
                EditSnapShot snapShot = new EditSnapShot(this.PageInfo, editInfo);
                snapShotList.Add(snapShot);
            }

            return snapShotList;
        }

        private void SetPhysicalPageZOrderIndex()
        {
            // Numbers sheets from Count down to 1 in list order, so list position = Count -
            // ZOrderIndex. Example: four sheets get 4, 3, 2, 1.
            var pageCount = this.PhysicalPageCollection.Count;
            for (int i = 0; i < this.PhysicalPageCollection.Count; i++)
            {
                this.PhysicalPageCollection[i].ZOrderIndex = pageCount - i;
            }
        }

        /// <summary>
        /// 写真用紙サイズ変更前、写真用紙サイズ変更後の写真用紙の大きさから原稿の大きさを計算し、用紙からはみ出している場合は、縮小する。
        /// </summary>
        /// <param name="paperWidth">変更前の写真用紙幅。</param>
        /// <param name="paperHeight">変更前の写真用紙高さ。</param>
        /// <returns>写真用紙サイズ変更前、写真用紙サイズ変更後の写真用紙の大きさから原稿の大きさを計算し、用紙からはみ出している場合は、縮小するコマンド。</returns>
        private OperationCommandBase CreateResetObjectSizeCommand(double paperWidth, double paperHeight)
        {
            // For every image, starts from its OrgWidth/OrgHeight (or its TrimRect size when
            // trimmed) and swaps the axes for quarter-turn rotations. It shrinks that size to fit
            // the paper when needed, then scales the image from its current Width/Height to the
            // result. An image that fits therefore returns to its unscaled size.
            List<EditSnapShot> images = new List<EditSnapShot>();
            foreach (ImageInfo image in this.ImageInfoCollection)
            {
                var lp = new LogicalPage(this.GetLogicalPage(image));
                double imageHeight = image.OrgHeight;
                double imageWidth = image.OrgWidth;

                // A TrimRect that differs from DefaultTrimRect marks a trimmed image, and its
                // trimmed size is used.
                if (image.DefaultTrimRect != image.TrimRect)
                {
                    imageWidth = image.TrimRect.Width;
                    imageHeight = image.TrimRect.Height;
                }

                // 画像が回転すると縦横の大きさを入れ替えて原稿からはみ出しているかの調査を行う。
                if (image.RotateAngle == -90 || image.RotateAngle == 90 || image.RotateAngle == -270 || image.RotateAngle == 270)
                {
                    // Only ±90 and ±270 swap the axes; other angles, including 180, are compared
                    // as they are.
                    double swap = imageHeight;
                    imageHeight = imageWidth;
                    imageWidth = swap;
                }

                // 原稿の4点が用紙からはみ出しているか
                // ①原稿の横が用紙からはみ出しているか
                // ②原稿の縦が用紙からはみ出しているか。
                if (paperWidth.SafeLessThan(imageWidth) || paperHeight.SafeLessThan(imageHeight))
                {
                    // 変更後の写真用紙から現在の原稿サイズ（回転を考慮した大きさ）を比率で割って、一番小さい値を計算する。
                    double calScale = Math.Min(paperWidth / imageWidth, paperHeight / imageHeight);

                    // 回転を考慮した原稿サイズを求める。
                    imageWidth = imageWidth * calScale;
                    // Example: an image of 400×300 on paper of 300×1000 gives calScale = min(0.75,
                    // 3.33) = 0.75, so the target size is 300×225.
                    imageHeight = imageHeight * calScale;
                }

                // 比率を求める。
                double scaleRatio = imageWidth / image.Width;
                // The ratios are taken against the current displayed size. Example: an Org size of
                // 400×300 currently shown at 800×600 on large paper gives ratios of 0.5 on both
                // axes, so the image returns to 400×300.
                double scaleRatioH = imageHeight / image.Height;

                // scaleRatioとscaleRatioHのどちらかの比率で変更することで縦横どちらとも
                // 拡大しているもの勝手に縮小させることを防ぐ。
                // （縮小は写真用紙にはみ出しがある場合で考えて行うので、縮小したはずが拡大したということは起こらない）。
                double finalScaleRatio = Math.Min(scaleRatio, scaleRatioH);

                EditInfoContainer editInfo = new EditInfoContainer()
                {
                    Target = image,
                    Scale = finalScaleRatio,
                    // ScaleCommand adds PostRect's Left/Top to the image's position as an offset, so the position is kept with 0.
                    PostRect = new Rect(0, 0, imageWidth, imageHeight),
                    IsPostRectIncludeGap = true,
                    SrcPos = image.Points[PointDefine.LEFT_TOP_INDEX],
                    EditObjectIndex = lp.ObjectCollection.IndexOf(image)
                };
                images.Add(new EditSnapShot(image, editInfo));
            }

            ScaleCommand cmd = null;
            if (images.Any())
            {
                // Returns null when there are no images.
                cmd = new ScaleCommand(images);
            }

            return cmd;
        }

        /// <summary>
        /// 写真用紙向き変更前、写真用紙向き変更後の写真用紙の大きさから原稿の位置を計算し、用紙からはみ出している場合は再配置する
        /// </summary>
        /// <param name="paperWidth">変更前の写真用紙幅。</param>
        /// <param name="paperHeight">変更前の写真用紙高さ。</param>
        /// <returns>写真用紙向き変更前、写真用紙向き変更後の写真用紙の大きさから原稿の位置を計算し、用紙からはみ出している場合は再配置するコマンド。</returns>
        private OperationCommandBase CreateResetObjectPositionCommand(double paperWidth, double paperHeight)
        {
            // The printable width and height are the paper size less PrinterMargin, swapped for
            // landscape. Each image is pulled back so that at least d (10 mm in pixels) of it lies
            // on the page. Only moved images are recorded, and null is returned when none moved.
            paperWidth -= PrinterMargin.SumHorizontalThickness();
            paperHeight -= PrinterMargin.SumVerticalThickness();

            // 縦横反転
            if (CpptOperations.GetCurrentName(this.CPPT, CPPTDefine.PAGE_ORIENTATION).Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
            {
                double swap = paperHeight;
                paperHeight = paperWidth;
                paperWidth = swap;
            }

            List<EditSnapShot> images = new List<EditSnapShot>();
            foreach (ImageInfo image in this.ImageInfoCollection)
            {
                var lp = this.GetLogicalPage(image);
                double afterTop = image.Top;
                double afterLeft = image.Left;
                double adjustWidth = SizeUnitConvertUtil.ConvertToPixel(FIXED_PASTE_POSITION_X_MILLI, SizeUnitTypes.Millimeter);
                double adjustHeight = SizeUnitConvertUtil.ConvertToPixel(FIXED_PASTE_POSITION_Y_MILLI, SizeUnitTypes.Millimeter);

                // If the right edge is left of d, the image shifts right until that edge equals d.
                // If the top-left is beyond width - d, it shifts left until the left edge equals
                // width - d. Example: with width 760 and the left edge at 800, the new left edge
                // is 760 - d.
                if (image.Points[PointDefine.RIGHT_BOTTOM_INDEX].X.SafeLessThan(adjustWidth))
                {
                    afterLeft = image.Left + (-image.Points[PointDefine.RIGHT_BOTTOM_INDEX].X + adjustWidth);
                }
                else if (image.Points[PointDefine.LEFT_TOP_INDEX].X.SafeMoreThan(paperWidth - adjustWidth))
                {
                    afterLeft = image.Left - (image.Points[PointDefine.LEFT_TOP_INDEX].X - (paperWidth - adjustWidth));
                }

                // The same rule applies vertically to the bottom and top edges.
                if (image.Points[PointDefine.RIGHT_BOTTOM_INDEX].Y.SafeLessThan(adjustHeight))
                {
                    afterTop = image.Top + (-image.Points[PointDefine.RIGHT_BOTTOM_INDEX].Y + adjustHeight);
                }
                else if (image.Points[PointDefine.LEFT_TOP_INDEX].Y.SafeMoreThan(paperHeight - adjustHeight))
                {
                    afterTop = image.Top - (image.Points[PointDefine.LEFT_TOP_INDEX].Y - (paperHeight - adjustHeight));
                }

                // はみ出しなしの場合は、何もしない。
                if (afterTop != image.Top || afterLeft != image.Left)
                {
                    var editInfo = new EditInfoContainer()
                    {
                        Target = image,
                        SrcPos = new Point(image.Left, image.Top),
                        DstPos = new Point(afterLeft, afterTop),
                        EditObjectIndex = lp.ObjectCollection.IndexOf(image)
                    };
                    EditSnapShot editContainer = new EditSnapShot(image, editInfo);
                    images.Add(editContainer);
                }
            }

            ArrangeCommand cmd = null;
            if (images.Any())
            {
                cmd = new ArrangeCommand(images);
            }

            return cmd;
        }

        private OperationCommandBase CreateAutoArrangeCommand(double paperWidth, double paperHeight, CompositeCommands cmd = null)
        {
            // Builds the arrange for all images without running it. The paper size is swapped for
            // landscape and reduced by PrinterMargin, and CreateArrangeData computes each image's
            // page and area. The result is a composite of the size reset (only when cmd is given),
            // the page move, and then the position change.
            AutoArrangeBase order = this.GetAutoArrangeType();

            // ユーザーが配置を編集するために、それぞれの配置順で編集しなくても竏C彡状態で配置保持する
            var myImageCollection = this.ImageInfoCollection;
            var logicalPages = this.LogicalPageCollection;

            if (CpptOperations.GetCurrentName(this.CPPT, CPPTDefine.PAGE_ORIENTATION).Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
            {
                double swap = paperHeight;
                paperHeight = paperWidth;
                paperWidth = swap;
            }

            paperWidth -= PrinterMargin.SumHorizontalThickness();
            paperHeight -= PrinterMargin.SumVerticalThickness();

            // リサイズ前に自動配置後に再配置できるように編集情報保持（画像原稿がリサイズされて帰ってきたら、改編されたという事)
            OperationCommandBase resetObjectsSizeCommand = null;
            // The size-reset command is built only when a composite was passed in, which is the
            // case for the reset path of AutoArrange, MediaSizeChange and PageOrientationChange.
            if (cmd != null)
            {
                resetObjectsSizeCommand = this.CreateResetObjectSizeCommand(paperWidth, paperHeight);
            }

            // それぞれの原稿の新しい座標と原稿サイズを対象原稿数ほど計算持つ
            List<AutoArrangeData> newArrangedata = CreateArrangeData(order, this.ArrangeMargin, paperWidth, paperHeight, cmd != null, myImageCollection);

            // 原稿の新して行軸と、リサイズ前に再度配置させたい編集情報の保持（自動配置で改編情報を保存している)
            List<EditSnapShot> arrangeImages = new List<EditSnapShot>();
            List<EditSnapShot> resetObjects = new List<EditSnapShot>();

            // 対象の原稿から移動情報の編集情報保持
            for (int i = 0; i < myImageCollection.Count; i++)
            {
                // シリアライズの都合上、新しく編集用データを作り直す
                ImageInfo image = myImageCollection[i];
                // newArrangedata is indexed in parallel with ImageInfoCollection, so both must
                // hold the same images in the same order.
                var newArrangeData = newArrangedata[i];

                LogicalPage lp = this.GetLogicalPage(image);

                var editInfo = new EditInfoContainer()
                {
                    Target = image,
                    SrcPos = new Point(image.Left, image.Top),
                    DstPos = new Point(newArrangeData.ImageArea.Left, newArrangeData.ImageArea.Top),
                    EditObjectIndex = lp.ObjectCollection.IndexOf(image)
                };
                EditSnapShot container = new EditSnapShot(image, editInfo);
                arrangeImages.Add(container);

                // まとめて処理を行うためにオブジェクトとデータをlistに保持
                var moveParentEditInfo = new EditInfoContainer()
                {
                    Target = image,

                    // Undoなら配置する前の論理プリントページに移動（通常）
                    // Redoなら配置した後の論理プリントページに移動（Z）
                    ZOrderIndex = image.ZOrderIndex,
                    SrcPage = logicalPages.IndexOf(lp),
                    DstPage = newArrangeData.Page,
                    PrinterMargin = this.PrinterMargin,
                    PageCount = this.PhysicalPageCount - 1,
                    IsUserObjectChanged = this.IsUserObjectChanged
                };
                // The page-move snapshot keeps the source and target page, the Z value and the
                // current IsUserObjectChanged, which Undo restores.
                EditSnapShot moveParentContainer = new EditSnapShot(this.PageInfo, moveParentEditInfo);
                resetObjects.Add(moveParentContainer);
            }

            List<EditSnapShot> images = new List<EditSnapShot>();
            ArrangeCommand addArrangeCommand = null;
            MoveParentCommand moveParentCommand = null;

            if (arrangeImages.Any())
            {
                addArrangeCommand = new ArrangeCommand(arrangeImages);
            }

            if (resetObjects.Any())
            {
                moveParentCommand = new MoveParentCommand(resetObjects, MoveParentCommand.Mode.ALL);
            }

            // 各コマンドをまとめて、コマンドを生成して処理を行う。
            if (cmd != null)
            {
                // The commands are handed over in the order size reset, page move, position.
                cmd.SetListCommand(resetObjectsSizeCommand, moveParentCommand, addArrangeCommand);
                return cmd;
            }
            else
            {
                // Without a composite, a new one is created from an empty snapshot list and
                // receives only the page-move and position commands.
                CompositeCommands allArrangeCommand = new CompositeCommands(images);
                allArrangeCommand.SetListCommand(moveParentCommand, addArrangeCommand);
                return allArrangeCommand;
            }
        }

        private AutoArrangeBase GetAutoArrangeType()
        {
            // Any ArrangeOrder other than OrderZ and OrderInverseZ yields null.
            AutoArrangeBase order = null;

            switch (this.ArrangeOrder)
            {
                case ArrangeOrderTypes.OrderZ:
                    order = new OrderZ();
                    break;

                case ArrangeOrderTypes.OrderInverseZ:
                    order = new OrderInverseZ();
                    break;
            }

            return order;
        }

        private void SetDefualtSetting(ImageInfo imageinfo)
        {
            // Picks the orientation from the first image: width ≤ height gives portrait with a
            // left gutter, and a wider image gives landscape with a top gutter. Example: 800×600
            // gives landscape with a top gutter.
            string orientationOption = string.Empty;
            GutterEdge gutterEdge = GutterEdge.CobLeft;
            if (imageinfo.Width.SafeLessThan(imageinfo.Height) || imageinfo.Width.SafeEquals(imageinfo.Height, PRECISION))
            {
                // 仕様書２章ページ 32
                orientationOption = CpptOperations.GetDispNameFromName(this.CPPT, CPPTDefine.PAGE_ORIENTATION, CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P);
                gutterEdge = GutterEdge.CobLeft;
            }
            else
            {
                // 仕様書２章ページ 31
                orientationOption = CpptOperations.GetDispNameFromName(this.CPPT, CPPTDefine.PAGE_ORIENTATION, CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L);
                gutterEdge = GutterEdge.CobTop;
            }

            // Applied through PageOrientationChange with true, which may rearrange the images and
            // update the margins.
            this.PageOrientationChange(orientationOption, true);

            // 仕様書２章ページ 31
            this.ElpSettingInfo.MicrometerCustomWidth = CpptOperations.GetParameterValue(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH);
            this.ElpSettingInfo.MicrometerCustomLength = CpptOperations.GetParameterValue(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT);
            // The cached media size and type come from the driver's current display names.
            this.curMediaSize = CpptOperations.GetCurrentDispName(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE);

            // 仕様書２章ページ 32
            this.curMediaType = CpptOperations.GetCurrentDispName(this.CPPT, CPPTDefine.PAGE_MEDIA_TYPE);

            this.SetGutterEdgeProc(gutterEdge, true);

            // Duplex availability comes from the media size under automatic duplex and from
            // DuplexChangeEnable otherwise. The current duplex is then re-read from the driver.
            if (this.IsDuplexAutomatic())
            {
                IsDuplexEnabled = IsDuplexAutomaticSupportMediaSize();
            }
            else
            {
                IsDuplexEnabled = this.DuplexChangeEnable();
            }

            string name = CpptOperations.GetCurrentName(this.CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
            this.DocumentDuplexChangedProc(name.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED) ? Duplex.CobOneSided : Duplex.CobTwoSided, true);
            this.NotifyPropertyChanged("DUPLEX_CHANGE");

            // マージン設定
            this.UpdatePrinterMargin();

            // プレビュー画面のみ前回の状態を引き継ぐのではなく初期状態でZ配置のみにする
            this.ViewLine(PreviewOrderType.ZOrder);
        }

        private void SetFreeLayoutModelSetting(ImageInfo imageinfo, TransitionMode transitionMode)
        {
            // Keeps the saved gutter edge. For FileOpen, the orientation follows the first image's
            // aspect and is applied through PageOrientationChange. For other transitions, only the
            // cached orientation is read from the driver, with no layout change.
            string orientationOption = string.Empty;
            GutterEdge gutterEdge = this.ElpSettingInfo.SelectedGutterEdge;
            if (transitionMode == TransitionMode.FileOpen)
            {
                // FileOpen等の保存データの時、写真用紙向きの値は保存データのXPSから返還された写真用紙向きの値と同じにする（機能仕様書P.206参照）
                if (imageinfo.Width.SafeLessThan(imageinfo.Height) || imageinfo.Width.SafeEquals(imageinfo.Height, PRECISION))
                {
                    orientationOption = CpptOperations.GetDispNameFromName(this.CPPT, CPPTDefine.PAGE_ORIENTATION, CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P);
                }
                else
                {
                    orientationOption = CpptOperations.GetDispNameFromName(this.CPPT, CPPTDefine.PAGE_ORIENTATION, CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L);
                }

                this.PageOrientationChange(orientationOption, true);
            }
            else
            {
                // FileOpen以外の保存データの時、写真用紙向きの値はCPPTが持つ写真用紙向きの値と同じにする
                this.curPageOrientation = CpptOperations.GetCurrentDispName(this.CPPT, CPPTDefine.PAGE_ORIENTATION);
            }

            this.ElpSettingInfo.MicrometerCustomWidth = CpptOperations.GetParameterValue(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH);
            this.ElpSettingInfo.MicrometerCustomLength = CpptOperations.GetParameterValue(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT);
            // The custom width and height are cached twice: on ElpSettingInfo and in the
            // CurMicrometerCustom* properties, which GetDuplicatePaperWidth and
            // GetDuplicatePaperHeight read.
            this.CurMicrometerCustomWidth = CpptOperations.GetParameterValue(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH);
            this.CurMicrometerCustomHeight = CpptOperations.GetParameterValue(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT);
            this.curMediaSize = CpptOperations.GetCurrentDispName(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE);

            this.curMediaType = CpptOperations.GetCurrentDispName(this.CPPT, CPPTDefine.PAGE_MEDIA_TYPE);
            this.SetGutterEdgeProc(gutterEdge, true);
            // Re-applies the saved frame border to every image.
            this.SetFrameBorder(this.ElpSettingInfo.SelectedFrameBorder, true);

            if (this.IsDuplexAutomatic())
            {
                IsDuplexEnabled = IsDuplexAutomaticSupportMediaSize();
            }
            else
            {
                IsDuplexEnabled = this.DuplexChangeEnable();
            }

            string name = CpptOperations.GetCurrentName(this.CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
            this.DocumentDuplexChangedProc(name.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED) ? Duplex.CobOneSided : Duplex.CobTwoSided, true);
            this.NotifyPropertyChanged("DUPLEX_CHANGE");

            // マージン設定
            this.UpdatePrinterMargin();

            // プレビュー表示は設定されている表示順にする
            this.ViewLine(this.ElpSettingInfo.SelectedPreviewOrder);
        }

        /// <summary>
        /// Update printer margin to PrintPageCollection.
        /// </summary>
        public void UpdatePrinterMarginToPageCollection()
        {
            // Pushes PrinterMargin into every sheet of the first PrintPage, the placeholder
            // included. Each element is offset by the left/top margin and sized to the sheet less
            // both margin sums. Example: a sheet of 800×1100 with left+right 20 and top+bottom 40
            // gives 780×1060.
            foreach (PhysicalPage pp in this.PrintPageCollection[0].PhysicalPageCollection)
            {
                pp.Margin = this.PrinterMargin;

                foreach (PageElement lp in pp.PageElementCollection)
                {
                    lp.Left = this.PrinterMargin.Left;
                    lp.Top = this.PrinterMargin.Top;
                    lp.OrgHeight = pp.OrgHeight - this.PrinterMargin.SumVerticalThickness();
                    lp.OrgWidth = pp.OrgWidth - this.PrinterMargin.SumHorizontalThickness();
                }
            }
        }

        public void UpdatePrinterMargin()
        {
            // Reads the margin under the two-sided setting that matches the gutter edge. A gutter
            // option containing the long-edge name forces two-sided long edge; any other forces
            // short edge.
            var cppt = this.CPPT;
            string orientation = CpptOperations.GetNameFromDispName(cppt, CPPTDefine.PAGE_ORIENTATION, this.curPageOrientation);
            string gutterEdgeOption = cppt.GetGutterEdgeOptName(orientation, this.ElpSettingInfo.SelectedGutterEdge);
            string currentDuplex = CpptOperations.GetCurrentName(cppt, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
            string forceDuplex = string.Empty;
            if (gutterEdgeOption.Contains(CPPTDefine.OPTION_NAME_LONGEDGE))
            {
                forceDuplex = CPPTDefine.DUPLEX_ALL_DOCUMENTS_TWOSIDED_LONG;
            }
            else
            {
                forceDuplex = CPPTDefine.DUPLEX_ALL_DOCUMENTS_TWOSIDED_SHORT;
            }

            string ppt = string.Empty;
            // If the current duplex differs, the print ticket XML is saved, the media type is set
            // to plain without a commit when needed, and the forced duplex is applied. The margin
            // is then read, and the saved ticket is restored, validated and committed. Example:
            // one-sided printing with a long-edge gutter switches to two-sided long edge only for
            // the margin read.
            if (!currentDuplex.Equals(forceDuplex))
            {
                ppt = this.CPPT.CurrentPrintTicketXml;

                string currentMedia = CpptOperations.GetCurrentName(cppt, CPPTDefine.PAGE_MEDIA_TYPE);
                if (!currentMedia.Equals(CPPTDefine.PAGE_MEDIA_TYPE_PLAIN))
                {
                    CpptOperations.SetElementSelectOption(cppt, CPPTDefine.PAGE_MEDIA_TYPE, null, CPPTDefine.PAGE_MEDIA_TYPE_PLAIN, CPPTDefine.PC_COMMIT_NOT_EXEC);
                }

                CpptOperations.SetElementSelectOption(cppt, CPPTDefine.DUPLEX_ALL_DOCUMENTS, null, forceDuplex, true);
            }

            // This value is stored in PrinterMargin and pushed into the sheets below.
            this.PrinterMargin = this.PrintSettingInfo.GetCurPrinterMargin(cppt);

            // An empty ppt means no temporary switch was made, so nothing is restored.
            if (!string.IsNullOrEmpty(ppt))
            {
                this.CPPT.CurrentPrintTicketXml = ppt;
                var r = this.CPPT.Validate();
                this.CPPT.Commit(r);
            }

            this.UpdatePrinterMarginToPageCollection();
        }

        /// <summary>
        /// 用纸面印刷時、ドキュメント全体で選択された原稿の面印刷オプション値を変更する。
        /// </summary>
        /// <param name="duplex">用纸面印刷時Enum。</param>
        /// <param name="undoredo">undo/redoしているかどうか</param>
        public override void DocumentDuplexChanged(Duplex duplex, bool undoredo = false)
        {
            // DUPLEX_CHANGE is raised only when the Proc reports a change.
            if (this.DocumentDuplexChangedProc(duplex, undoredo))
            {
                this.NotifyPropertyChanged("DUPLEX_CHANGE");
            }
        }

        /// <summary>
        /// 扉ページのメディアタイプ変換のプロパティなどの内部処理。
        /// </summary>
        public void UpdateMediaTypeChange()
        {
            // 写真用紙サイズの取得（選択されたメディアタイプが写真用紙サイズに影響を与えているかもしれないので、写真用紙サイズを最新にしておく必要がある）。
            string curMediaSize = CpptOperations.GetCurrentDispName(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE);
            // A media type change can change the driver's paper size. If the current size differs
            // from the cached one, a media-size command is built and run with true, and the
            // margins are recomputed.
            if (!this.curMediaSize.Equals(curMediaSize))
            {
                // フリーモード用で、写真用紙の現状の大きさから原稿を並び替えて、写真用紙サイズ変更によって、写真用紙がはみ出ている原稿は縄小させるコマンドを作成。
                CompositeCommands command = this.GetMediaSizeChangeCommand(curMediaSize, true);
                if (command != null)
                {
                    this.OperationMgr.Do(command, true);

                    this.NotifyPropertyChanged("MEDIA_SIZE_CHANGE");
                    this.UpdatePrinterMargin();
                }
            }

            // Duplex availability and the current duplex are refreshed in every case.
            if (this.IsDuplexAutomatic())
            {
                IsDuplexEnabled = IsDuplexAutomaticSupportMediaSize();
            }
            else
            {
                IsDuplexEnabled = this.DuplexChangeEnable();
            }

            // 両面印刷の設定を最新にしておく。
            string name = CpptOperations.GetCurrentName(this.CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
            this.DocumentDuplexChangedProc(name.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED) ? Duplex.CobOneSided : Duplex.CobTwoSided, true);
            this.NotifyPropertyChanged("DUPLEX_CHANGE");
        }

        /// <summary>
        /// 用紙サイズ変更イベント。
        /// </summary>
        /// <param name="dstDispMediaType">メディアタイプ。</param>
        /// <param name="undoredo">undo/redoしているかどうか</param>
        /// <returns>メディアタイプ変更後の処理。</returns>
        public override bool MediaTypeChange(string dstDispMediaType, bool undoredo = false)
        {
            // Always returns true; the follow-up runs only when the base change reports success.
            if (base.MediaTypeChange(dstDispMediaType, undoredo))
            {
                this.UpdateMediaTypeChange();
            }

            return true;
        }

        protected double GetDuplicatePaperWidth()
        {
            // Paper width in pixels: custom sizes come from CurMicrometerCustomWidth converted
            // from micrometres, and other sizes from the driver option's width property.
            var cppt = this.CPPT;
            string curPaperSizeDisp = CpptOperations.GetCurrentDispName(cppt, CPPTDefine.PAGE_MEDIA_SIZE);
            string curPaperSizeOpt = CpptOperations.GetNameFromDispName(cppt, CPPTDefine.PAGE_MEDIA_SIZE, curPaperSizeDisp);
            if (curPaperSizeOpt.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
            {
                return SizeUnitConvertUtil.ConvertToPixel(this.CurMicrometerCustomWidth, SizeUnitTypes.Micrometer);
            }

            return CpptOperations.GetOptionPropertyByPixel(cppt, CPPTDefine.PAGE_MEDIA_SIZE, CPPTDefine.PROP_SIZE_WIDTH, curPaperSizeDisp);
        }

        protected double GetDuplicatePaperHeight()
        {
            // The same lookup for height, using CurMicrometerCustomHeight.
            var cppt = this.CPPT;
            string curPaperSizeDisp = CpptOperations.GetCurrentDispName(cppt, CPPTDefine.PAGE_MEDIA_SIZE);
            string curPaperSizeOpt = CpptOperations.GetNameFromDispName(cppt, CPPTDefine.PAGE_MEDIA_SIZE, curPaperSizeDisp);
            if (curPaperSizeOpt.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
            {
                return SizeUnitConvertUtil.ConvertToPixel(this.CurMicrometerCustomHeight, SizeUnitTypes.Micrometer);
            }

            return CpptOperations.GetOptionPropertyByPixel(cppt, CPPTDefine.PAGE_MEDIA_SIZE, CPPTDefine.PROP_SIZE_HEIGHT, curPaperSizeDisp);
        }

        /// <summary>
        /// 用紙サイズ変更イベント。
        /// </summary>
        /// <param name="dstDispMediaSize">用紙サイズ。</param>
        /// <param name="undoredo">undo/redoしているかどうか</param>
        public override void MediaSizeChange(string dstDispMediaSize, bool undoredo = false)
        {
            // 写真用紙が変更したときに写真用紙サイズを変えるコマンドを作る
            CompositeCommands resetSizePosCmd = this.GetMediaSizeChangeCommand(dstDispMediaSize, false);

            // 写真用紙サイズが変更できたので、写真用紙を変化させる
            if (resetSizePosCmd != null)
            {
                // A null command means the size change was not made, and nothing else happens.
                // Otherwise the margins are recomputed first, because the arrange and reset
                // commands below read PrinterMargin.
                this.UpdatePrinterMargin();

                // パネルでは、用紙サイズが失敗した場合エラーを発生し、元のサイズに戻る。
                // コードでは成功した場合にのみ、サイズが変更される。
                // 失敗した時、エラーにならず部分的縮小されたサイズに変更されるから、操作の違いがある。
                // パネルコードから見ると、失敗した時縮小が行われないと思う。
                if (this.IsAutoArrangeExec)
                {
                    // 配置情報をリセットして、原稿を並び替える
                    this.SortImageInfoCollection();

                    // IsAutoArrangeExec requests a full re-arrange with the size reset folded in,
                    // and the paper size is read again after the change. The flag is one-shot and
                    // cleared here, and the layout counts as not changed by the user.
                    this.OperationMgr.Do(this.CreateAutoArrangeCommand(this.GetDuplicatePaperWidth(), this.GetDuplicatePaperHeight(), resetSizePosCmd), undoredo);

                    // 自動配置すると、ユーザーが無操作の状態（何も配置の変更しない）になるはずなので、falseにする。
                    this.IsUserObjectChanged = false;

                    this.IsAutoArrangeExec = false;

                    this.SetZIndex();
                }
                else
                {
                    // 配置情報をリセットして、原稿を並び替える
                    resetSizePosCmd.SetListCommand(this.CreateResetObjectPositionCommand(this.GetDuplicatePaperWidth(), this.GetDuplicatePaperHeight()));

                    // Without a re-arrange, images are only nudged back onto the page. The nudge
                    // is appended to the size-change composite, so one undo reverts both.
                    this.OperationMgr.Do(resetSizePosCmd, undoredo);
                }

                if (this.IsDuplexAutomatic())
                {
                    IsDuplexEnabled = IsDuplexAutomaticSupportMediaSize();

                    string name = CpptOperations.GetCurrentName(this.CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
                    this.DocumentDuplexChangedProc(name.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED) ? Duplex.CobOneSided : Duplex.CobTwoSided, true);
                    this.NotifyPropertyChanged("DUPLEX_CHANGE");
                }

                // 用紙サイズが変更したので、それに従って印刷設定を変更する。
                this.NotifyPropertyChanged("MEDIA_SIZE_CHANGE");
                // Sheet margins are refreshed again after the commands have run.
                this.UpdatePrinterMarginToPageCollection();
            }
        }

        /// <summary>
        /// 写真用写真用紙向きイベント。
        /// </summary>
        /// <param name="dstDispPageOrientation">写真用写真用紙向き。</param>
        /// <param name="undoredo">undo/redoしているかどうか</param>
        public override void PageOrientationChange(string dstDispPageOrientation, bool undoredo = false)
        {
            // 写真用写真用紙向きが変更したときに写真用紙サイズを変えるコマンドを作る。
            CompositeCommands resetSizePosCmd = this.GetPageOrientationChangeCommand(dstDispPageOrientation, false);

            // 写真用写真用紙向きが変更できたので、写真用紙を変化させる
            if (resetSizePosCmd != null)
            {
                // Follows the same flow as MediaSizeChange, for orientation: margins first, then
                // either a full re-arrange or the position nudge in one composite, then the sheet
                // margins and the change notification.
                this.UpdatePrinterMargin();

                if (this.IsAutoArrangeExec)
                {
                    // 配置情報をリセットして、原稿を並び替える
                    this.SortImageInfoCollection();
                    this.OperationMgr.Do(this.CreateAutoArrangeCommand(this.GetDuplicatePaperWidth(), this.GetDuplicatePaperHeight(), resetSizePosCmd), undoredo);

                    // 自動配置すると、ユーザーが無操作の状態（何も配置の変更しない）になるはずなので、falseにする。
                    this.IsUserObjectChanged = false;
                    this.IsAutoArrangeExec = false;
                    this.SetZIndex();
                }
                else
                {
                    // 配置情報をリセットして、原稿を並び替える
                    resetSizePosCmd.SetListCommand(this.CreateResetObjectPositionCommand(this.GetDuplicatePaperWidth(), this.GetDuplicatePaperHeight()));
                    this.OperationMgr.Do(resetSizePosCmd, undoredo);
                }

                this.UpdatePrinterMarginToPageCollection();

                // 写真用紙向きが変更したので、それに従って印刷設定を変更する。
                this.NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");
            }
        }

        private IList<MoveTargetSource> GetSortedDragDropSourceList()
        {
            // Orders drag sources by sheet list position, and within a sheet by image Z value,
            // ascending. i counts the consumed sources so the loop can stop early. Example: (sheet
            // 1, Z 3), (sheet 0, Z 2), (sheet 1, Z 0) gives (0,2), (1,0), (1,3).
            List<MoveTargetSource> newDragDropSourceList = new List<MoveTargetSource>();

            // 新しく編集用データを作り直す
            for (int i = 0, page = 0; i < this.DragDropSourceList.Count && page < this.PhysicalPageCollection.Count; page++)
            {
                var pageDragInfoList = this.DragDropSourceList.FindAll(dd => dd.PageNum == page);

                // Sources on sheets outside the sheet range are not returned. On sheets with
                // several sources, those whose Z value is not below ImageInfoCollection.Count are
                // not returned either.
                if (pageDragInfoList.Count > 1)
                {
                    for (int j = 0, index = 0; j < pageDragInfoList.Count && index < this.ImageInfoCollection.Count; index++)
                    {
                        var foundDragInfo = pageDragInfoList.Find(ii => ii.Index == index);
                        if (foundDragInfo != null)
                        {
                            newDragDropSourceList.Add(foundDragInfo);
                            j++;
                        }
                    }
                }
                else if (pageDragInfoList.Count > 0)
                {
                    newDragDropSourceList.Add(pageDragInfoList[0]);
                }

                i += pageDragInfoList.Count;
            }

            return newDragDropSourceList;
        }
    }
    #endregion
}
