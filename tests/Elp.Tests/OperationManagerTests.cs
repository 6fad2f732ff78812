/*
 * Drives OperationManager with edits that only log their calls. The tests check the order of do,
 * undo and redo, the limit on undo history and that a new edit clears redo.
 */
using System.Collections.Generic;
using Elp.Command;
using Xunit;

namespace Elp.Tests
{
    public class OperationManagerTests
    {
        // An edit that writes what it does into a shared log.
        private class LoggedEdit : IUndoRedoCommand
        {
            /// <summary>
            /// Each edit logs under its own name into a list shared by all edits of one test.
            /// </summary>
            private readonly string name;
            private readonly List<string> log;
            public LoggedEdit(string name, List<string> log) { this.name = name; this.log = log; }
            public void DoEditCommand() => log.Add("do " + name);
            public void Undo() => log.Add("undo " + name);
            public void Redo() => log.Add("redo " + name);
            /// <summary>
            /// These edits have no snapshot.
            /// </summary>
            public EditSnapShot GetPerFormer(int index) => null;
        }

        [Fact]
        public void UndoAndRedo_GoBackAndForthInOrder()
        {
            var log = new List<string>();
            var mgr = new OperationManager();
            // Do runs the edit at once, as "do a" first in the log shows.
            mgr.Do(new LoggedEdit("a", log));
            mgr.Do(new LoggedEdit("b", log));

            mgr.Undo();
            mgr.Undo();
            // A third Undo with nothing left adds nothing to the log.
            mgr.Undo();
            Assert.False(mgr.CanUndo);
            mgr.Redo();
            mgr.Redo();

            Assert.Equal(new[] { "do a", "do b", "undo b", "undo a", "redo a", "redo b" }, log);
            Assert.True(mgr.CanUndo);
            Assert.False(mgr.CanRedo);
        }

        [Fact]
        public void OnlyTheLastTwentyEdits_CanBeUndone()
        {
            var log = new List<string>();
            var mgr = new OperationManager();
            // 21 edits with a limit of 20: edit "0" drops out of the history.
            for (int i = 0; i < 21; i++)
            {
                mgr.Do(new LoggedEdit(i.ToString(), log));
            }
            // Clearing the log leaves only the undo calls to count.
            log.Clear();

            while (mgr.CanUndo)
            {
                mgr.Undo();
            }

            Assert.Equal(20, log.Count);
            // The last undo reached is edit "1", the oldest still kept.
            Assert.Equal("undo 1", log[19]);
        }

        [Fact]
        public void ANewEditAfterUndo_DropsTheRedo()
        {
            var log = new List<string>();
            var mgr = new OperationManager();
            mgr.Do(new LoggedEdit("a", log));
            mgr.Undo();
            Assert.True(mgr.CanRedo);

            // A new edit after Undo clears the redo history, so the Redo below does nothing.
            mgr.Do(new LoggedEdit("b", log));
            mgr.Redo();

            Assert.False(mgr.CanRedo);
            Assert.Equal(new[] { "do a", "undo a", "do b" }, log);
        }
    }
}
