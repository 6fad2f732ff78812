/*
 * An edit that OperationManager can run, undo and redo. OperationCommandBase implements it.
 */
namespace Elp.Command
{
    public interface IUndoRedoCommand
    {
        /// <summary>
        /// 編集コマンド処理を実行する。
        /// </summary>
        void DoEditCommand();

        /// <summary>
        /// 元に戻す処理を実行する。
        /// </summary>
        void Undo();

        /// <summary>
        /// やり直し処理を実行する。
        /// </summary>
        void Redo();

        /// <summary>
        /// Performerの取得（範囲外はnull）
        /// </summary>
        EditSnapShot GetPerFormer(int index);
    }
}
