/*
 * Implements a first-in, first-out queue on a linked list where every member locks the list
 * itself, so pushes, pops and clears from different threads never interleave.
 */
using System;
using System.Collections.Generic;

namespace FenlaTra.Net
{
    /// <summary>
    /// 线程安全的先进先出队列。
    /// </summary>
    public class SafeChannel<T>
    {
        private LinkedList<T> items = new LinkedList<T>();

        public int Count
        {
            get
            {
                lock (items)
                {
                    // The count is only a snapshot; another thread may change it before the caller
                    // acts on it.
                    return items.Count;
                }
            }
        }

        public void Push(T item)
        {
            lock (items)
            {
                items.AddLast(item);
            }
        }

        /// <summary>
        /// 放回队列的最前面。
        /// </summary>
        public void PushHead(T item)
        {
            lock (items)
            {
                items.AddFirst(item);
            }
        }

        public bool TryPop(out T item)
        {
            lock (items)
            {
                // An empty queue returns false at once with a default item instead of waiting.
                if (items.Count == 0)
                {
                    item = default(T);
                    return false;
                }
                item = items.First.Value;
                items.RemoveFirst();
                return true;
            }
        }

        /// <summary>
        /// 清空队列，按顺序把移除的项加到removed中。
        /// </summary>
        public void Clear(List<T> removed)
        {
            lock (items)
            {
                // Copying and clearing under one lock means no item pushed in between is lost or
                // reported twice.
                removed.AddRange(items);
                items.Clear();
            }
        }
    }
}
