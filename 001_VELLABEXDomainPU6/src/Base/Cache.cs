/*
 * Dictionary-backed cache with a count cap: when Add finds the cap reached it clears every entry
 * rather than evicting one.
 */
using System.Collections.Generic;

namespace VELLABEX.Domain.Base
{
    /// <summary>
    /// Кэш с ограничением числа элементов: при переполнении очищается
    /// </summary>
    public class Cache<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();
        private readonly int _maxCount;

        public Cache() : this(int.MaxValue)
        {
        }

        public Cache(int maxCount)
        {
            _maxCount = maxCount;
        }

        public bool ContainsKey(TKey key)
        {
            return _items.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            // Example: with maxCount 2, a third Add empties the cache and leaves only the new
            // entry.
            if (_items.Count >= _maxCount)
                _items.Clear();
            // Throws on a duplicate key, and the indexer throws for a missing one, so check
            // ContainsKey first.
            _items.Add(key, value);
        }

        public TValue this[TKey key]
        {
            get { return _items[key]; }
        }

        public int Count()
        {
            return _items.Count;
        }
    }
}
