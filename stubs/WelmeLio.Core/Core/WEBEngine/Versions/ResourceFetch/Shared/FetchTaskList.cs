// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.WEBEngine.Versions.ResourceFetch.Shared
{
    /// <summary>The fetches waiting for a worker, in order (thread-safe).</summary>
    public class FetchTaskList
    {
        private readonly object _lock = new object();
        private readonly LinkedList<SiteFetchTask> _tasks = new LinkedList<SiteFetchTask>();

        /// <summary>Fetches waiting.</summary>
        public int Count
        {
            get { lock (_lock) { return _tasks.Count; } }
        }

        /// <summary>Queues a fetch at the end.</summary>
        public void Add(SiteFetchTask task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            lock (_lock)
            {
                _tasks.AddLast(task);
            }
        }

        /// <summary>Removes the waiting fetches that match; each is cancelled (its tracker completes). Returns how many.</summary>
        public int RemoveAll(Predicate<ISiteFetchTask> match)
        {
            if (match == null)
            {
                throw new ArgumentNullException(nameof(match));
            }

            List<SiteFetchTask> removed = new List<SiteFetchTask>();
            lock (_lock)
            {
                LinkedListNode<SiteFetchTask> node = _tasks.First;
                while (node != null)
                {
                    LinkedListNode<SiteFetchTask> next = node.Next;
                    if (match(node.Value))
                    {
                        removed.Add(node.Value);
                        _tasks.Remove(node);
                    }

                    node = next;
                }
            }

            foreach (SiteFetchTask task in removed)
            {
                task.Abandon();
            }

            return removed.Count;
        }

        /// <summary>Removes every waiting fetch; each is cancelled (its tracker completes).</summary>
        public void Clear()
        {
            RemoveAll(task => true);
        }

        /// <summary>A snapshot of the waiting fetches.</summary>
        public ISiteFetchTask[] ToArray()
        {
            lock (_lock)
            {
                ISiteFetchTask[] tasks = new ISiteFetchTask[_tasks.Count];
                int i = 0;
                foreach (SiteFetchTask task in _tasks)
                {
                    tasks[i++] = task;
                }

                return tasks;
            }
        }

        internal void AddFirst(SiteFetchTask task)
        {
            lock (_lock)
            {
                _tasks.AddFirst(task);
            }
        }

        internal bool TryTake(out SiteFetchTask task)
        {
            lock (_lock)
            {
                if (_tasks.First == null)
                {
                    task = null;
                    return false;
                }

                task = _tasks.First.Value;
                _tasks.RemoveFirst();
                return true;
            }
        }
    }
}
