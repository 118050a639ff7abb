// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using System.Threading;

namespace WelmeLio.Core.Architecture.Queue
{
    /// <summary>A first-in first-out queue that worker threads wait on; once closed, takers get what is left and then nothing.</summary>
    public class WorkQueue<T>
    {
        private readonly Queue<T> _items = new Queue<T>();
        private bool _bClosed;

        public int Count
        {
            get { lock (_items) { return _items.Count; } }
        }

        public bool IsClosed
        {
            get { lock (_items) { return _bClosed; } }
        }

        /// <summary>Adds an item; false when the queue is closed.</summary>
        public bool Enqueue(T item)
        {
            lock (_items)
            {
                if (_bClosed)
                {
                    return false;
                }

                _items.Enqueue(item);
                Monitor.Pulse(_items);
                return true;
            }
        }

        /// <summary>Waits for the next item; false once the queue is closed and empty.</summary>
        public bool TryDequeue(out T item)
        {
            lock (_items)
            {
                while (_items.Count == 0)
                {
                    if (_bClosed)
                    {
                        item = default;
                        return false;
                    }

                    Monitor.Wait(_items);
                }

                item = _items.Dequeue();
                return true;
            }
        }

        /// <summary>Takes no more items; waiting takers wake up.</summary>
        public void Close()
        {
            lock (_items)
            {
                _bClosed = true;
                Monitor.PulseAll(_items);
            }
        }
    }
}
