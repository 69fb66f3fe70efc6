/*
 * Records whether an operation succeeded and, if not, its error message, and converts implicitly
 * to bool. Failing constructors report to the static Logger when one is set: the string form only
 * for a non-empty message, and the exception form with the full exception text.
 */
using System;

namespace Selmelio.Core{
    public class AsyncResult {

        public bool IsSuccessful { get; protected set; }
        public string ErrorMessage { get; set; }
        public static readonly AsyncResult Success = new AsyncResult(true);

        public AsyncResult(bool isSuccessful) {
            IsSuccessful = isSuccessful;
        }

        public AsyncResult(string errorMessage): this(false) {
            ErrorMessage = errorMessage;
            if(!errorMessage.IsEmpty()) {
                Log(errorMessage);
            }
        }

        public AsyncResult(Exception ex): this(false) {
            ErrorMessage = ex.Message;
            Log(ex.ToString());
        }
        public static implicit operator bool(AsyncResult result) => result.IsSuccessful;

        public static Action<string> Logger { get; set; }

        protected static void Log(string text) {
            if(Logger != null) {
                Logger(text);
            }
        }

    }
}
