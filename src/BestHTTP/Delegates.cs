/*
 * Callback signatures used by the HTTP request and connection code for download and upload
 * progress, header enumeration, request completion, the step before headers are sent, redirection
 * and connection recycling.
 */
using System;
using System.Collections.Generic;

namespace BestHTTP
{
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    public delegate void OnHeaderEnumerationDelegate(string header, List<string> values);

    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnBeforeHeaderSendDelegate(HTTPRequest req);

    /// <summary>
    /// Unlike the other delegates, this one returns a bool, so a handler's result goes back to
    /// whoever invokes it with the redirect target.
    /// </summary>
    public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);

    /// <summary>
    /// Internal, so only code in this assembly can use this recycling callback.
    /// </summary>
    internal delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);
}
