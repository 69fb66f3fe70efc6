/*
 * Async form of Cached: Value awaits the getter on the first call and returns the stored result
 * after that. A SemaphoreSlim replaces lock, which cannot contain an await, and is released in
 * finally so a throwing getter does not block later callers. Cached, the shared base, declares
 * Invalidate, which here clears the flag so the next call runs the getter again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selmelio.Core{   
    public class CachedAsync<T> : Cached{
        public bool IsValueCreated { get; private set; }
        private T _Value;

        private SemaphoreSlim ValueLocker = new SemaphoreSlim(1, 1);

        private Func<Task<T>> _Getter { get; }

        public CachedAsync(Func<Task<T>> getter) {
            this._Getter = getter;            
        }

        public async Task<T> Value() {
            if (IsValueCreated)
                return _Value;


            await ValueLocker.WaitAsync();
            try {
                if (IsValueCreated)
                    return _Value;

                return await Getter();
            } finally {
                ValueLocker.Release();
            }
        }

        public override void Invalidate() {
            this.IsValueCreated = false;
        }

        private async Task<T> Getter() {
            this._Value = await this._Getter();
            this.IsValueCreated = true;
            
            return _Value;
        }

    }

   

    public abstract class Cached {
        public abstract void Invalidate();
    }
}
