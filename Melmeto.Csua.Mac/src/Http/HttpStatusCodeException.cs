/*
 * An HttpRequestException that also keeps the failed reply's status code, reason phrase and error
 * strings, plus an optional Polly Context, so that callers and policies can inspect the failure.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

using Polly;

namespace Melmeto.Csua.Mac.Http
{
  [Serializable]
  internal class HttpStatusCodeException : HttpRequestException
  {
    public HttpStatusCodeException(HttpStatusCode statusCode, string reason, string message, IReadOnlyCollection<string> errors, Context context = null)
      : base(message, null, statusCode)
    {
      StatusCode = statusCode;
      Reason = reason;
      Errors = errors;
      Context = context;
    }

    public Context Context
    {
      get;
    }

    public IReadOnlyCollection<string> Errors
    {
      get;
    }

    public string Reason
    {
      get;
    }

    public HttpStatusCode StatusCode
    {
      get;
    }
  }
}
