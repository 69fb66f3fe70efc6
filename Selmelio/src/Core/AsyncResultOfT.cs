/*
 * Adds a payload to AsyncResult and converts implicitly to it. AsSuccessful and AsFailed change
 * this same instance and return it. AsFailed sets ErrorMessage without logging and leaves Data as
 * it was.
 */
using System;

namespace Selmelio.Core{
    public class AsyncResult<T> : AsyncResult {

        public T Data { get; protected set; }
        
        public AsyncResult(T data) : base(true) {
            this.Data = data;
        }

        public AsyncResult(string errorMessage) : base(errorMessage) {}
        public AsyncResult(Exception ex): base(ex) { }

        public static implicit operator T(AsyncResult<T> result) => result.Data;

        public AsyncResult<T> AsSuccessful(T data) {
            this.IsSuccessful = true;
            this.Data = data;
            return this;
        }

        public AsyncResult<T> AsFailed(string errorMessage) {
            this.IsSuccessful = false;
            this.ErrorMessage = errorMessage;
            return this;
        }
   
    }
}
