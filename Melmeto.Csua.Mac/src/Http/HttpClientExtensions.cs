/*
 * Sends JSON requests over an HttpClient and turns the replies into typed objects. GetAsync and
 * PostAsync each build a request message, and SendRequestInternalAsync sends it; both the request
 * and the response are disposed of when the call ends. A success status is read as JSON through
 * one shared serializer. Any other status becomes an HttpStatusCodeException that carries the
 * error strings from the reply body, or a single descriptive string when the body is not JSON.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Melmeto.Csua.Mac.Http
{
  internal static class HttpClientExtensions
  {
    /// <summary>
    /// GETs the URI and reads the JSON reply as T; a non-success status throws HttpStatusCodeException.
    /// </summary>
    public static Task<T> GetAsync<T>(this HttpClient client, Uri uri, CancellationToken cancel)
      => GetInternalAsync<T>(uri, client, cancel);

    /// <summary>
    /// POSTs the content as JSON and reads the JSON reply as T; a non-success status throws
    /// HttpStatusCodeException.
    /// </summary>
    public static Task<T> PostAsync<T>(this HttpClient client, Uri uri, object content, CancellationToken cancel)
      => PostInternalAsync<T>(uri, content, client, cancel);

    /// <summary>
    /// One serializer with default settings, created once and shared by every conversion in this
    /// class.
    /// </summary>
    private static JsonSerializer Serializer
    {
      get;
    } = new JsonSerializer();

    private static async Task<T> DeserializeObjectFromResponseAsync<T>(HttpResponseMessage response, CancellationToken cancel)
    {
      using (Stream responseStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
      {
        using (StreamReader streamReader = new StreamReader(responseStream))
        using (JsonTextReader reader = new JsonTextReader(streamReader))
        {
          // The whole body is parsed into a JToken first and then converted to T, so an empty or
          // malformed body throws here instead of yielding a default value.
          JToken json = await JToken.ReadFromAsync(reader, cancel).ConfigureAwait(false);

          return json.ToObject<T>(Serializer);
        }
      }
    }

    private static async Task<T> GetInternalAsync<T>(Uri uri, HttpClient client, CancellationToken cancel)
    {
      using (HttpRequestMessage request = new HttpRequestMessage(method: HttpMethod.Get, requestUri: uri))
      {
        return await SendRequestInternalAsync<T>(client, request, cancel).ConfigureAwait(false);
      }
    }

    private static async Task<T> PostInternalAsync<T>(Uri uri, object content, HttpClient client, CancellationToken cancel)
    {
      using (HttpRequestMessage request = new HttpRequestMessage(method: HttpMethod.Post, requestUri: uri))
      {
        request.Content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");// CONTENT-TYPE header

        return await SendRequestInternalAsync<T>(client, request, cancel).ConfigureAwait(false);
      }
    }

    private static async Task<T> SendRequestInternalAsync<T>(HttpClient client, HttpRequestMessage request, CancellationToken cancel)
    {
      // ResponseContentRead returns only after the whole body is buffered, so the body is already
      // in memory when the result or the error details are read from it.
      using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancel)
                                                        .ConfigureAwait(false))
      {
        if (response.IsSuccessStatusCode)
        {
          return await DeserializeObjectFromResponseAsync<T>(response, cancel).ConfigureAwait(false);
        }

        IReadOnlyCollection<string> errors = await GetErrorsFromResponseAsync(response, cancel).ConfigureAwait(false);

        // The message carries the numeric status, for example 'Response status code is not
        // success: 404'. The enum value and the reason phrase go into their own properties.
        throw new HttpStatusCodeException(statusCode: response.StatusCode, reason: response.ReasonPhrase,
                                          $"Response status code is not success: {(int)response.StatusCode}", errors);
      }
    }

    private static async Task<IReadOnlyCollection<string>> GetErrorsFromResponseAsync(HttpResponseMessage response, CancellationToken cancel)
    {
      // Only the exact media type application/json is parsed. A type such as text/html, or a
      // missing Content-Type header, falls through to the message below, which then shows
      // 'text/html' or empty quotes.
      if (response.Content.Headers.ContentType?.MediaType == "application/json")
      {
        ErrorResponse errorResponse = await DeserializeObjectFromResponseAsync<ErrorResponse>(response, cancel).ConfigureAwait(false);

        return errorResponse.Errors;
      }

      return new[] { $"Cannot get error reason as response media type is '{response.Content.Headers.ContentType?.MediaType}'" };
    }

    private sealed class ErrorResponse
    {
      /// <summary>
      /// Json.NET fills this through the constructor, matching the errors parameter to the reply's
      /// property. A missing or null list becomes empty.
      /// </summary>
      public ErrorResponse(IReadOnlyCollection<string> errors)
      {
        Errors = errors ?? Array.Empty<string>();
      }

      public IReadOnlyCollection<string> Errors
      {
        get;
      }
    }
  }
}
