/*
 * Holds commands until a condition change settles them. Notify passes one value to every
 * registered command, and each command that returns true from NotifyConditionChanged is removed.
 * Unregister drops every command whose IsMatch accepts the key.
 */
using System;
using System.Collections.Generic;

namespace EasyLayoutPrint.Utils
{
    public interface IDeferredCommand
    {
        object Key { get;}
        bool IsMatch(object key);

        /// <summary>
        /// Returning true marks the command as done, so Notify removes it; returning false keeps it
        /// waiting for a later Notify.
        /// </summary>
        bool NotifyConditionChanged(object changedValue);
    }

    public class DeferredCommandQueue
    {
        public DeferredCommandQueue(int capacity = 8)
        {
            DeferredCommandList = new List<IDeferredCommand>(capacity);
        }

        ~DeferredCommandQueue()
        {
            DeferredCommandList.Clear();
        }

        protected List<IDeferredCommand> DeferredCommandList { get; set; } 

        public void Register(IDeferredCommand cmd)
        {
            // Null is ignored, and the same command may be added more than once.
            if (cmd != null)
            {
                DeferredCommandList.Add(cmd);
            }
        }

        public void Unregister(Object key)
        {
            DeferredCommandList.RemoveAll((cmd) => cmd.IsMatch(key));
        }

        public void Clear()
        {
            DeferredCommandList.Clear();
        }

        public void Notify(object obj)
        {
            DeferredCommandList.RemoveAll((cmd) => cmd.NotifyConditionChanged(obj));
        }
    }
}
