/*
 * Groups several commands so they are done, undone and redone as one step. Commands are added
 * through SetListCommand and kept in the order given. Do runs DoEditCommand on each in that order,
 * and Redo runs Redo on each in the same order. Undo runs Undo on each in reverse order unless
 * IsNotReverseCommandsForUndo is set.
 */
using System.Collections.Generic;
using System.Linq;
using Elp.Pages.Interfaces;

namespace Elp.Command.EditImageCommands
{
    public class CompositeCommands : OperationCommandBase
    {
        /// <summary>
        /// False by default, which makes Undo walk the commands from last to first.
        /// </summary>
        private bool isNotReverseCommandsForUndo;
        public bool IsNotReverseCommandsForUndo
        {
            get { return isNotReverseCommandsForUndo; }
            set { isNotReverseCommandsForUndo = value; }
        }
        private List<OperationCommandBase> listCommands = new List<OperationCommandBase>();

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="snapShotList"></param>
        public CompositeCommands(IEnumerable<EditSnapShot> snapShotList) : base(snapShotList) { }

        public void SetListCommand(params OperationCommandBase[] commands)
        {
            // Repeated calls append to the list, and null entries are skipped; the same command
            // can be added more than once.
            if (!commands.Any()) return;

            commands.ToList().ForEach(cmd =>
            {
                if (cmd != null)
                {
                    listCommands.Add(cmd);
                }
            });
        }

        /// <summary>
        /// Returns the list itself, so a caller that changes it changes what this command runs.
        /// </summary>
        public List<OperationCommandBase> GetListCommand()
        {
            return listCommands;
        }

        protected override void DoDetail(EditSnapShot snapShot)
        {
            foreach (OperationCommandBase cmd in listCommands)
            {
                cmd.DoEditCommand();
            }
        }

        protected override void UndoDetail(EditSnapShot snapShot)
        {
            // The list is reversed in place before the undo loop and reversed back after it, so Do
            // and Redo keep the original order.
            if (!isNotReverseCommandsForUndo)
            {
                // 逆順のコマンドにする
                listCommands.Reverse();
            }

            foreach (OperationCommandBase cmd in listCommands)
            {
                cmd.Undo();
            }

            if (!isNotReverseCommandsForUndo)
            {
                // 逆順のコマンドにする
                listCommands.Reverse();
            }
        }

        protected override void RedoDetail(EditSnapShot snapShot)
        {
            foreach (OperationCommandBase cmd in listCommands)
            {
                cmd.Redo();
            }
        }
    }
}
