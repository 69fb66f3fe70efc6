/*
 * Reply types for the accounts API. Response marks success with status "OK" unless it is built
 * from an error message, Response<T> adds a data payload, and Token holds an authorization token
 * with its expiry.
 */
using Selmelio.Core.SolriVanAPIServer;
using System;


namespace Selmelio.Module.Accounts.APIServer.ObjectModel {
    public class Response: SolriVanResponse{
        public const string EndPoint = "/remote/app/";

        
        public Response(): base() {
            this.status = "OK";
        }

        public Response(string errorMessage): base(errorMessage) { }
    }

    public class Response<T> : Response, ISolriVanResponse<T> where T : class {

        public T data { get; set; }

        public Response() : base() { }
        /// <summary>
        /// Chains to the parameterless constructor so a reply with data also gets status "OK".
        /// </summary>
        public Response(T r) : this() {
            data = r;
        }

        public Response(string errorMessage) : base(errorMessage) {}
    }

    public class Token{
        public const string EndPoint = "/remote/appauthorize/";
        public string token { get; set; }
        public DateTime expires { get; set; }
    }

    
}
