/*
 * The other part of PicDocCutSheetEditPageViewModel: the toolbar's undo, redo, copy, cut and
 * delete. Each is ignored during a drag, passes the action to the cut-sheet mode model, and
 * refreshes the page view through OnCommandExecuted (copy changes nothing to refresh). Undo and
 * redo run under the model's IsUndoRedo flag, like the other edit pages.
 */
namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet
{
    public partial class PicDocCutSheetEditPageViewModel
    {
        /// <summary>
        /// 元に戻す
        /// </summary>
        private void UndoClicked(object sender, System.EventArgs e)
        {
            if (IsDragProcessing || !ModeModel.CanExecuteUndo()) { return; }

            using (new EasyLayoutPrint.Utils.WaitCursor())
            {
                ModeModel.IsUndoRedo = true;
                var undoCommand = MainModel.ModeModel.OperationMgr.NextUndoCommand;
                ModeModel.Undo();
                OnUndoRedoExecuted(undoCommand);
                OnCommandExecuted(true);
                ModeModel.IsUndoRedo = false;
            }
        }

        /// <summary>
        /// やり直し
        /// </summary>
        private void RedoClicked(object sender, System.EventArgs e)
        {
            if (IsDragProcessing || !ModeModel.CanExecuteRedo()) { return; }

            using (new EasyLayoutPrint.Utils.WaitCursor())
            {
                ModeModel.IsUndoRedo = true;
                var redoCommand = MainModel.ModeModel.OperationMgr.NextRedoCommand;
                ModeModel.Redo();
                OnUndoRedoExecuted(redoCommand);
                OnCommandExecuted(true);
                ModeModel.IsUndoRedo = false;
            }
        }

        /// <summary>
        /// コピー
        /// </summary>
        private void CopyClicked(object sender, System.EventArgs e)
        {
            if (IsDragProcessing) { return; }

            ModeModel.Copy();
        }

        /// <summary>
        /// 切り取り
        /// </summary>
        private void CutClicked(object sender, System.EventArgs e)
        {
            if (IsDragProcessing) { return; }

            ModeModel.Cut();
            OnCommandExecuted();
        }

        /// <summary>
        /// 削除
        /// </summary>
        private void DeleteClicked(object sender, System.EventArgs e)
        {
            if (IsDragProcessing) { return; }

            ModeModel.Delete();
            OnCommandExecuted();
        }
    }
}
