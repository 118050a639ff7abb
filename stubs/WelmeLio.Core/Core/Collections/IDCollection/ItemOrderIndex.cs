// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;

namespace WelmeLio.Core.Collections.IDCollection
{
    /// <summary>The position of each item in a given order (its first occurrence), to sort other lists of equal items the same way.</summary>
    public class ItemOrderIndex<T>
    {
        private readonly Dictionary<T, int> _positions;

        public ItemOrderIndex(IEnumerable<T> order)
            : this(order, EqualityComparer<T>.Default)
        {
        }

        public ItemOrderIndex(IEnumerable<T> order, IEqualityComparer<T> comparer)
        {
            _positions = new Dictionary<T, int>(comparer);
            if (order == null)
            {
                return;
            }

            int position = 0;
            foreach (T item in order)
            {
                if (item != null && !_positions.ContainsKey(item))
                {
                    _positions.Add(item, position);
                }

                position++;
            }
        }

        public int Count => _positions.Count;

        /// <summary>The item's position, or -1 when it is not in the order.</summary>
        public int IndexOf(T item)
        {
            return item != null && _positions.TryGetValue(item, out int position) ? position : -1;
        }
    }

    /// <summary>Sorts items by their position in an ItemOrderIndex; items not in it go last.</summary>
    public class ItemOrderIndexComparer<T> : IComparer<T>
    {
        private readonly ItemOrderIndex<T> _orderIndex;

        public ItemOrderIndexComparer(ItemOrderIndex<T> orderIndex)
        {
            _orderIndex = orderIndex;
        }

        public int Compare(T x, T y)
        {
            int positionX = _orderIndex.IndexOf(x);
            int positionY = _orderIndex.IndexOf(y);
            positionX = positionX < 0 ? int.MaxValue : positionX;
            positionY = positionY < 0 ? int.MaxValue : positionY;
            return positionX.CompareTo(positionY);
        }
    }
}
