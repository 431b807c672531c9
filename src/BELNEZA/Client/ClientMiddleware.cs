/*
 * Holds two ordered lists of hooks, one run before each request and one after each response.
 * BeforeRequest and AfterResponse append a hook and return the same instance, so registrations can
 * be chained. Each Execute method runs its hooks in the order they were added.
 */
using System;
using System.Collections.Generic;

namespace BELNEZA.Client {
    public class ClientMiddleware {
        private List<Action<RequestBuilder>> _requestMiddlewares = new List<Action<RequestBuilder>>();
        private List<Action<ResponseError, BaseResponseWrapper>> _responseMiddlewares = new List<Action<ResponseError, BaseResponseWrapper>>();

        public ClientMiddleware() {
        }

        public ClientMiddleware BeforeRequest(Action<RequestBuilder> action) {
            this._requestMiddlewares.Add(action);
            return this;
        }

        public ClientMiddleware AfterResponse(Action<ResponseError, BaseResponseWrapper> action) {
            this._responseMiddlewares.Add(action);
            return this;
        }

        public void ExecuteBeforeRequest(RequestBuilder requestBuilder) {
            // Count is read on every pass, so a hook added while the loop runs is also executed. A
            // hook that throws stops the hooks after it.
            for (int i = 0; i < this._requestMiddlewares.Count; i++) {
                this._requestMiddlewares[i](requestBuilder);
            }
        }

        public void ExecuteAfterResponse(ResponseError error, BaseResponseWrapper baseResponse) {
            for (int i = 0; i < this._responseMiddlewares.Count; i++) {
                this._responseMiddlewares[i](error, baseResponse);
            }
        }
    }
}
