/*
 * Refreshes a cached ConcurrentDictionary key by key. Items whose key is still in the fresh data
 * go to the subclass's item-level Merge, new keys are added, and keys no longer present are
 * removed.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Selmelio.Core {
    public abstract class RefreshableDictionaryCache<TKey, T> : RefreshableCache<ConcurrentDictionary<TKey, T>>{
        public RefreshableDictionaryCache(System.Func<ConcurrentDictionary<TKey, T>> getter) : base(getter) { }

        public abstract void Merge(T staleItem, T freshItem);

        public override void Merge(ConcurrentDictionary<TKey, T> currentValue, ConcurrentDictionary<TKey, T> freshItems) {
            foreach (var fi in freshItems) {
                if (currentValue.TryGetValue(fi.Key, out T staleItem)) {
                    Merge(staleItem, fi.Value);
                } else currentValue.TryAdd(fi.Key, fi.Value);
            }

            // For current {a, b} and fresh {b, c}, b was merged and c added above, and a is
            // removed here. ToArray takes a snapshot of the keys before any removal.
            foreach (var k in currentValue.Keys.Where(k => !freshItems.ContainsKey(k)).ToArray()) {
                currentValue.TryRemove(k, out _);
            }

        }
    }
}
