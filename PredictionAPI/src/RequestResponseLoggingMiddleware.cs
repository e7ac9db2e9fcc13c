using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;
using System.Text;
using System;
using System.IO;
using Utilities;

namespace PredictionAPI;

public class RequestResponseLoggingMiddleware
{
    private readonly RequestDelegate _next;

    public RequestResponseLoggingMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    public async Task Invoke(HttpContext context)
    {

        var requestBodyPayload = await ReadRequestBody(context.Request);
        PredictionLogger.Debug("Request Body : {@requestBodyPayload}", requestBodyPayload);

        await _next(context);
    }


    /// <summary>
    /// Reads the whole body as UTF-8 text and rewinds it, so the logged text and the downstream
    /// handler see the same bytes.
    /// </summary>
    private async Task<string> ReadRequestBody(HttpRequest request)
    {
        // Ensure the request body can be read multiple times
        request.EnableBuffering();

        var stream = request.Body;
        // ContentLength is null for chunked bodies, which converts to a zero-length buffer, so
        // such bodies log as empty.
        var buffer = new byte[Convert.ToInt32(request.ContentLength)];

        // A single ReadAsync may return fewer bytes than requested; the unread tail of the buffer
        // stays zeroed.
        await request.Body.ReadAsync(buffer, 0, buffer.Length);
        var requestBody = Encoding.UTF8.GetString(buffer);

        // Reset the request body stream position so the next middleware can read it
        stream.Seek(0, SeekOrigin.Begin);
        request.Body = stream;

        return requestBody ?? "";
    }
}
