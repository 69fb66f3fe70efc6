/*
 * Loads a value on first read like Cached, but Invalidate marks it stale instead of dropping it.
 * The next read takes the lock and calls Refresher, which fetches a fresh value and hands both
 * values to the subclass's Merge. _Value stays the same object throughout, so Merge must update
 * currentValue in place, and readers already holding it see the changes.
 */
using System;

namespace Selmelio.Core{
    public abstract class RefreshableCache<T> : Cached{
        public bool IsValueCreated { get; private set; }
        private T _Value;


        private bool IsInvalidated = false;

        private object ValueLocker = new object();
        private System.Func<T> _Getter { get; }

        public RefreshableCache(Func<T> getter): base() {
            this._Getter = getter;
        }

        public T Value {
            get {
                // An invalidated value is refreshed under the lock, so one reader at a time runs
                // Refresher.
                if(IsValueCreated) {
                    if(IsInvalidated)
                        lock (ValueLocker) return IsInvalidated ? Refresher() : _Value;
                    return _Value;
                }

                lock (ValueLocker) {
                    if (IsValueCreated) {
                        if (IsInvalidated)
                            return Refresher();
                        return _Value;
                    }
                    return Getter();
                }
            }
        }

        public override void Invalidate() {
            this.IsInvalidated = true;
        }

        private T Getter() {
            this._Value = this._Getter();
            this.IsValueCreated = true;
            return _Value;
        }

        private T Refresher() {
            // Cleared first, so an Invalidate that comes while fetching is kept for the next read.
            this.IsInvalidated = false;
            // The fetched value is dropped after this call; only what Merge copies into the
            // current object is kept.
            Merge(this._Value, this._Getter());

            return _Value;
        }
        

        /// <summary>
        /// Called under the lock, and never for the first load.
        /// </summary>
        public abstract void Merge(T currentValue, T refreshedValue);

        /// <summary>
        /// Unlike Cached.GetValue, reading Value here can run a refresh when the value was
        /// invalidated.
        /// </summary>
        public bool GetValue(out T value) {
            if(!IsValueCreated) {
                value = default;
                return false;
            }
            value = Value;
            return value != null;
        }
    }
}
