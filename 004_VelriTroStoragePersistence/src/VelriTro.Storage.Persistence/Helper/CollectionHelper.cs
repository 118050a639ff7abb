/*
 * Lazily splits a sequence into consecutive chunks of at most partitionSize items, all read
 * through one shared source enumerator. Partition advances the source once per chunk and yields
 * the same SubEnumerable each time. That chunk's enumerator treats the element already fetched as
 * its first item and pulls up to partitionSize minus one more. Read each chunk before requesting
 * the next, and don't keep chunks for later.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelriTro.Storage.Persistence.Helper
{
    public static class CollectionHelper
    {
        public static IEnumerable<IEnumerable<T>> Partition<T>(this IEnumerable<T> collection, int partitionSize)
        {
            using (var enumeratorSource = collection.GetEnumerator())
            {
                var subEnumerable = new SubEnumerable<T>(enumeratorSource, partitionSize);

                while (enumeratorSource.MoveNext())
                {
                    // The same chunk object is yielded on every pass; only its count is reset.
                    yield return subEnumerable;
                    subEnumerable.ResetChunk();
                }
            }
        }

        private class SubEnumerable<T> : IEnumerable<T>
        {
            private readonly SubEnumerator<T> _subEnumerator;

            public SubEnumerable(IEnumerator<T> enumeratorSource, int chunkSize)
            {
                _subEnumerator = new SubEnumerator<T>(enumeratorSource, chunkSize);
            }

            public IEnumerator<T> GetEnumerator()
            {
                return _subEnumerator;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            internal void ResetChunk()
            {
                _subEnumerator.ResetChunk();
            }

        }

        private class SubEnumerator<T> : IEnumerator<T>
        {
            private readonly IEnumerator<T> _enumeratorSource;
            private readonly int _chunkSize;

            private int _yieldCount = 0;

            public SubEnumerator(IEnumerator<T> enumeratorSource, int chunkSize)
            {
                _enumeratorSource = enumeratorSource;
                _chunkSize = chunkSize;
            }

            /// <summary>
            /// Left empty so a foreach over one chunk does not dispose the shared source, which
            /// Partition's using block owns.
            /// </summary>
            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                if (_yieldCount < _chunkSize)
                {
                    _yieldCount++;
                    // With size 2 over a, b, c: the first call returns a, which Partition already
                    // fetched, the second advances to b, and the third stops at the limit. The
                    // next chunk then begins at c.
                    return _yieldCount <= 1 ? true : _enumeratorSource.MoveNext();
                }

                return false;
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }

            public T Current
            {
                get { return _enumeratorSource.Current; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            internal void ResetChunk()
            {
                _yieldCount = 0;
            }
        }
    }
}
