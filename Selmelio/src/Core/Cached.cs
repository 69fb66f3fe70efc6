/*
 * Computes a value on first read and returns the stored copy after that. A double-checked lock
 * makes concurrent first readers run the getter once. Invalidate only clears the flag, so the next
 * read runs the getter again. If the getter throws, the flag stays false and a later read retries.
 */
using System;

namespace Selmelio.Core{
    public class Cached<T> : Cached{
        public bool IsValueCreated { get; private set; }
        private T _Value;

        private object ValueLocker = new object();
        private System.Func<T> _Getter { get; }

        public Cached(System.Func<T> getter) {
            this._Getter = getter;            
        }
        public T Value {
            get {
                if (IsValueCreated) {
                    return _Value;
                }

                lock (ValueLocker) {
                    if (IsValueCreated) {
                        return _Value;
                    }
                    return Getter();
                }
            }
        }

        public override void Invalidate() {
            this.IsValueCreated = false;
        }

        private T Getter() {
            this._Value = this._Getter();
            this.IsValueCreated = true;
            return _Value;
        }

        /// <summary>
        /// Never runs the getter: it returns false before the value exists and also when the stored
        /// value is null.
        /// </summary>
        public bool GetValue(out T value) {
            if(!this.IsValueCreated) {
                value = default;
                return false;
            }

            value = this.Value;
            return value != null;
        }
    }
}
