/*
 * Common base for the undoable edit commands. Each command holds a list of snapshots and runs
 * DoDetail, RedoDetail or UndoDetail once per snapshot. Undo works through the list in reverse and
 * then puts the order back. Redo first sorts delete commands by descending EditObjectIndex. A
 * CompositeCommands with no snapshots gets one call with null. The shared helpers re-fit an image
 * to its clip and compute a scale factor from orientation.
 */
using Elp.Defines;
using Elp.Pages;
using Elp.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace Elp.Command.EditImageCommands
{
    public abstract class OperationCommandBase : ContextBoundObject, IUndoRedoCommand
    {

        public OperationCommandBase(EditSnapShot snapShot)
        {
            // Each constructor adds to the list, which starts empty.
            Performer.Add(snapShot);
        }

        public OperationCommandBase(IEnumerable<EditSnapShot> snapShotList)
        {
            Performer.AddRange(snapShotList);
        }


        private List<EditSnapShot> performer = new List<EditSnapShot>();
        protected List<EditSnapShot> Performer { get => performer; set => performer = value; }

        /// <summary>
        /// Performerの取得
        /// </summary>
        /// <param name="index">index＞＝Performer.length:null/index＜Performer.length:Performer[index]</param>
        /// <returns></returns>
        public EditSnapShot GetPerFormer(int index) => Performer.Count <= index ? null : Performer[index];



        #region Execute処理
        /// <summary>
        /// 編集コマンド処理を実行する。
        /// </summary>
        public virtual void DoEditCommand()
        {
            foreach (var p in Performer)
                DoDetail(p);

            // CompositeCommands gets a single call with a null snapshot when it holds none, so its
            // override must accept null.
            if (this is CompositeCommands && !Performer.Any())
                DoDetail(null);
        }
        /// <summary>
        /// 編集処理のアクション
        /// </summary>
        /// <param name="snapShot"></param>
        protected abstract void DoDetail(EditSnapShot snapShot);
        #endregion

        #region Redo処理
        /// <summary>
        /// やり直し処理を実行する。
        /// </summary>
        public virtual void Redo()
        {

            // Sorting deletions by descending EditObjectIndex removes higher positions first, so
            // lower ones stay valid. This replaces the list, so the order persists for a later
            // Undo.
            if (this is DeleteCommand)
                Performer = Performer.OrderByDescending(p => p.EditContainer.EditObjectIndex).ToList();
            foreach (var p in Performer)
                RedoDetail(p);

            if (this is CompositeCommands && !Performer.Any())
                RedoDetail(null);
        }
        /// <summary>
        /// やり直しアクション
        /// </summary>
        /// <param name="snapShot"></param>
        protected virtual void RedoDetail(EditSnapShot snapShot) => DoDetail(snapShot);
        #endregion

        #region Undo処理
        /// <summary>
        /// 元に戻す処理を実行する。
        /// </summary>
        public virtual void Undo()
        {

            // Undoing in reverse matters when steps depend on each other. The second Reverse
            // restores the order for the next Redo.
            Performer.Reverse();
            foreach (var p in Performer)
                UndoDetail(p);

            Performer.Reverse();
            if (this is CompositeCommands && !Performer.Any())
                UndoDetail(null);
        }
        /// <summary>
        /// 元に戻すアクション
        /// </summary>
        /// <param name="snapShot"></param>
        protected abstract void UndoDetail(EditSnapShot snapShot);
        #endregion

        #region その他汎用メソッド

        /// <summary>
        /// イメージを元のサイズに合わせる
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="lp"></param>
        protected void ImageBaseFitToImage(ImageInfo obj, LogicalPage lp = null)
        {
            // Only the top-left and bottom-right clip corners are used. With no Matrix, the object
            // is only passed to KeepObjectInLogicalPage.
            Point lt = obj.Clip[PointDefine.LEFT_TOP_INDEX];
            Point br = obj.Clip[PointDefine.RIGHT_BOTTOM_INDEX];
            Rect rect = new Rect(lt, br);
            Point center = new Point(rect.Width / 2 + rect.X, rect.Height / 2 + rect.Y);

            if (obj.Matrix != null)
            {
                MatrixTransform matrix = new MatrixTransform(obj.Matrix.Value);
                Point tLeftPoint = matrix.Transform(center);
                Rect ltbrRect = matrix.TransformBounds(rect);
                // The transformed bounds move the object's origin and set its size. Under an
                // identity matrix, a clip of (10,5)-(90,100) adds 10 and 5 to Left and Top and
                // gives a size of 80 by 95.
                obj.Left = ltbrRect.Left + obj.Left;
                obj.Top = ltbrRect.Top + obj.Top;
                obj.Width = ltbrRect.Width;
                obj.Height = ltbrRect.Height;

                Point newCenter = new Point(obj.Width / 2, obj.Height / 2);

                // Shifts the translation so that the clip's centre lands on the new box centre. In
                // the example the centre (50,52.5) must reach (40,47.5), so the offsets are -10
                // and -5.
                double offsetX = newCenter.X - tLeftPoint.X;
                double offsetY = newCenter.Y - tLeftPoint.Y;

                // This cast requires the Matrix to be a MatrixTransform.
                Matrix newMatrix = ((MatrixTransform)obj.Matrix).Matrix;
                newMatrix.OffsetX += offsetX;
                newMatrix.OffsetY += offsetY;
                obj.Matrix = new MatrixTransform(newMatrix);
            }

            EditLimitation.KeepObjectInLogicalPage(lp, obj);
        }


        /// <summary>
        /// 縦横情報から拡縮率を取得する。
        /// </summary>
        /// <param name="orient">1横/2縦</param>
        /// <param name="width">印刷画像の横</param>
        /// <param name="height">印刷画像の縦</param>
        /// <param name="srcSize">源印刷サイズ</param>
        /// <returns>拡縮率</returns>
        protected double GetRateFromOrient(int orient, double width, double height, double srcSize)
        {
            double rate = 0;


            // The landscape constant divides the height by srcSize, and any other value divides
            // the width. A width of 200 with srcSize 100 gives 2.0. A zero srcSize gives infinity
            // or NaN, because the division is in double.
            if (orient == ReadXpsDefine.DAT_PAGE_ORIENT_LANDSCAPE)
            {
                //横なので縦で拡縮率を出す
                rate = height / srcSize;
            }
            else
            {
                //縦なので横で拡縮率をだす
                rate = width / srcSize;
            }
            return rate;
        }
        #endregion
    }
}
