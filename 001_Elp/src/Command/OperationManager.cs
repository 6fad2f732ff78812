/*
 * Keeps bounded undo and redo stacks of IUndoRedoCommand, with the newest entry always at index 0.
 * Do runs a command and, unless told to skip stacking, pushes it onto the undo stack and empties
 * the redo stack. Undo and Redo move the top command between the two stacks, trimming each stack
 * to 20 entries. CanUndo and CanRedo are recomputed after every change. The NextX, CurrentX and
 * top-parameter properties read index 0 with no count check, so callers must first confirm through
 * CanUndo or CanRedo that the stack has entries. Every change resets IsSaved to false.
 */
using System;
using System.Collections.Generic;
using Elp.Pages;
using Elp.Pages.Interfaces;

namespace Elp.Command
{
	/// <summary>
	/// 編集状態保存管理（単一インスタンス)
	/// </summary>
	public class OperationManager
    {
		/// <summary>
		/// Redo Undo 可能回数
		/// </summary>
		private const int REDO_UNDO_CAN_NUMBER = 20;

		#region Constructors
		/// <summary>
		/// Both stacks start empty, so both flags begin false.
		/// </summary>
		public OperationManager()
        {
            _canUndo = false;
            _canRedo = false;
        }
        #endregion
        
        #region PublicProperties
        bool _canUndo;
        public bool CanUndo
        {
            get { return _canUndo; }
            private set { _canUndo = value; }
        }
        bool _canRedo;
        public bool CanRedo
        {
            get { return _canRedo; }
            private set { _canRedo = value; }
        }

        /// <summary>
        /// 次回 redo ターゲット
        /// </summary>
        public Type NextRedo
        {
            get
            {
                // Returns the runtime type of the top redo command. It throws
                // ArgumentOutOfRangeException when the redo stack is empty.
                return redoCommands[0].GetType();
            }
        }

        /// <summary>
        /// 次回 undo ターゲット
        /// </summary>
        public Type NextUndo
        {
            get
            {
                return undoCommands[0].GetType();
            }
        }


        /// <summary>
        /// 現在の undo ターゲット
        /// </summary>
        public Type CurrentRedo
        {
            get
            {
                return undoCommands[0].GetType();
            }
        }

        /// <summary>
        /// 現在の残り Redo ターゲット
        /// </summary>
        public Type CurrentUndo
        {
            get
            {
                return redoCommands[0].GetType();
            }
        }

        /// <summary>
        /// 次Undoターゲットのパラメータ
        /// </summary>
        public Object TargetUndoTopParam
        {
            get
            {
                // Reads the first performer of the top command. The null-conditional yields null
                // when that command has no performer at index 0.
                return undoCommands[0].GetPerFormer(0)?.DoParamTarget;
            }
        }

        /// <summary>
        /// Redoターゲットのパラメータ
        /// </summary>
        public Object TargetRedoTopParam
        {
            get
            {
                return redoCommands[0].GetPerFormer(0)?.DoParamTarget;
            }

        }


        /// <summary>
        /// 次Cppt Undoのパラメータ
        /// </summary>
        public object CpptElementNameUndoTopParam
        {
            get
            {
                return undoCommands[0].GetPerFormer(0)?.DoParamEditElemName;
            }
        }

        /// <summary>
        /// 次Cppt Redoのパラメータ
        /// </summary>
        public object CpptElementNameRedoTopParam
        {
            get
            {
                return redoCommands[0].GetPerFormer(0)?.DoParamEditElemName;
            }
        }

        /// <summary>
        /// 次Cppt表示名 Undoのパラメータ
        /// </summary>
        public object CpptDispNameUndoTopParam
        {
            get
            {
                return undoCommands[0].GetPerFormer(0)?.DoParamEditOptName;
            }
        }

        /// <summary>
        /// 次Cppt表示名 Redoのパラメータ
        /// </summary>
        public object CpptDispNameRedoTopParam
        {
            get
            {
                return redoCommands[0].GetPerFormer(0)?.DoParamEditDstOptName;
            }
        }

		/// <summary>
		/// 次Isauto Undoのパラメータ
		/// </summary>
		public object IsAutoUndoTopParam
		{
			get
			{
				// Returns the bool boxed as object, or null when the top command has no first
				// performer.
				return undoCommands[0].GetPerFormer(0)?.DoParamIsAuto;
			}
		}

		/// <summary>
		/// 次Isauto Redoのパラメータ
		/// </summary>
		public object IsAutoRedoTopParam
		{
			get
			{
				// Unlike the undo side, this reads the destination-side auto flag,
				// DoParamIsDstAuto.
				return redoCommands[0].GetPerFormer(0)?.DoParamIsDstAuto;
			}
		}

		/// <summary>
		/// 次Redo Tocken
		/// </summary>
		public IUndoRedoCommand NextRedoCommand
        {
            get
            {
                return redoCommands[0];
            }
        }

        /// <summary>
        /// 次Undo Tocken
        /// </summary>
		public IUndoRedoCommand NextUndoCommand
        {
            get
            {
                return undoCommands[0];
            }
        }

        /// <summary>
        /// 印刷設定が保存されているかどうか
        /// </summary>
        public bool IsSaved { get; set; }
        #endregion

        #region PublicMethods
        /// <summary>
        /// A null command is ignored and leaves both stacks and IsSaved untouched. When
        /// skipStacking is true, the command still runs but cannot be undone, and the redo stack is
        /// kept.
        /// </summary>
        public void Do(IUndoRedoCommand cmd, bool skipStacking = false)
        {
            if (cmd == null)
            {
                return;
            }

            if (!skipStacking)
            {
                undoCommands.Insert(0, cmd);
                // Inserting at the front can make 21 entries, and RemoveAt(20) then drops the
                // oldest one at the end, holding the history at 20.
                if (undoCommands.Count > REDO_UNDO_CAN_NUMBER)
                {
                    undoCommands.RemoveAt(REDO_UNDO_CAN_NUMBER);
                }
                CanUndo = undoCommands.Count > 0;

                // A new edit makes the redone branch unreachable, so the redo stack is emptied.
                redoCommands.Clear();
                CanRedo = redoCommands.Count > 0;
            }

            // The command is stacked before it runs, so it is already on the undo stack while
            // DoEditCommand executes.
            cmd.DoEditCommand();

            IsSaved = false;
        }

        /// <summary>
        /// Undo
        /// </summary>
        public void Undo()
        {
            if (undoCommands.Count >= 1)
            {
                // The command is taken off the undo stack before its Undo runs. Afterwards it goes
                // to the front of the redo stack, which is trimmed the same way.
                IUndoRedoCommand ITEM = undoCommands[0];
                undoCommands.RemoveAt(0);
                CanUndo = undoCommands.Count > 0;
                ITEM.Undo();

                IsSaved = false;

                redoCommands.Insert(0, ITEM);
                if (redoCommands.Count > REDO_UNDO_CAN_NUMBER)
                {
                    redoCommands.RemoveAt(REDO_UNDO_CAN_NUMBER);
                }
                CanRedo = redoCommands.Count > 0;
            }
        }

        /// <summary>
        /// Redo
        /// </summary>
        public void Redo()
        {
            if (redoCommands.Count >= 1)
            {
                // This mirrors Undo: the command is popped from redo, re-executed through Redo,
                // then pushed to the front of the undo stack.
                IUndoRedoCommand ITEM = redoCommands[0];
                redoCommands.RemoveAt(0);
                CanRedo = redoCommands.Count > 0;
                ITEM.Redo();

                IsSaved = false;

                undoCommands.Insert(0, ITEM);
                if (undoCommands.Count > REDO_UNDO_CAN_NUMBER)
                {
                    undoCommands.RemoveAt(REDO_UNDO_CAN_NUMBER);
                }
                CanUndo = undoCommands.Count > 0;
            }
        }

        /// <summary>
        /// UnDo/ReDo 情報クリア
        /// </summary>
        public void ClearUnDoReDo()
        {
            // Empties both stacks. IsSaved still becomes false, as for any edit.
            CanUndo = false;
            CanRedo = false;
            undoCommands.Clear();
            redoCommands.Clear();

            IsSaved = false;
        }

        /// <summary>
        /// 次 Redo インデックスリスト
        /// </summary>
        /// <returns>Indexリスト</returns>
        public List<int> IndexListTopRedoParam()
        {
            // Walks the performers of the top redo command at indexes 0, 1, 2 and so on until
            // GetPerFormer returns null, collecting each DoParamIndex. The redo stack must not be
            // empty.
            var indexList = new List<int>();
            var i = 0;
            while (true)
            {
                var pef = redoCommands[0].GetPerFormer(i);
                if (pef == null)
                {
                    break;
                }
                indexList.Add(pef.DoParamIndex);
                i++;
            }

            return indexList;
        }

        /// <summary>
        /// 指定された index の Chache を削除
        /// </summary>
        /// <param name="index">index</param>
        public void RemoveUndo(int index)
        {
            // Index 0 is the most recent entry. Indexes beyond the end are ignored.
            if (undoCommands.Count > index)
            {
                undoCommands.RemoveAt(index);
                CanUndo = undoCommands.Count > 0;
            }
        }

        /// <summary>
        ///指定された index の Chache を削除
        /// </summary>
        /// <param name="index">index</param>
        public void RemoveRedo(int index)
        {
            if (redoCommands.Count > index)
            {
                redoCommands.RemoveAt(index);
                CanRedo = redoCommands.Count > 0;
            }
        }

        #endregion

        #region PrivateFiled
        /// <summary>
        /// UnDo Token
        /// </summary>
        List<IUndoRedoCommand> undoCommands = new List<IUndoRedoCommand>();

        /// <summary>
        /// Redo Token
        /// </summary>
        List<IUndoRedoCommand> redoCommands = new List<IUndoRedoCommand>();

        #endregion
    }
    
}
