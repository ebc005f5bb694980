/*
 * Sends HTTP requests and reports results through events. Get, Post and PostJson each start a
 * coroutine that waits on a WWW request, raises OnHttpRequest with the caller's id and then
 * disposes the request. PostJsonSSL instead sends JSON synchronously with HttpWebRequest, checks
 * the server certificate against one bundled in Resources, and raises OnHttpsRequest with the body
 * text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using UnityEngine;

public class WWWHelper : MonoBehaviour
{

	public delegate void HttpRequestDelegate(int id, WWW www);
	public event HttpRequestDelegate OnHttpRequest;

    public void Get(int id, string url)
    {
        WWW www = new WWW(url);
        StartCoroutine(WaitForRequest(id, www));
    }

    public void Post(int id, string url, IDictionary<string, string> data)
    {
        WWWForm form = new WWWForm();
        foreach (var post_arg in data)
        {
            form.AddField(post_arg.Key, post_arg.Value);
        }

        WWW wwwPost = new WWW(url, form);
        StartCoroutine(WaitForRequest(id, wwwPost));
    }

	public void PostJson(int id, string url, string json)
	{
		UTF8Encoding encoding = new UTF8Encoding();
		Dictionary<string, string> postHeader = new Dictionary<string, string>();
		postHeader.Add("Content-Type", "application/json; charset=utf-8");
		postHeader.Add("Accept", "application/json");
		WWW www = new WWW(url, encoding.GetBytes(json), postHeader);
		StartCoroutine(WaitForRequest(id, www));
	}

    /// <summary>
    /// Handlers run before Dispose, so they must read what they need from the WWW inside the event;
    /// failed requests arrive here too, and nothing is raised when no handler is attached.
    /// </summary>
    private IEnumerator WaitForRequest(int id, WWW www)
    {
        yield return www;

        if (OnHttpRequest != null)
		{
            OnHttpRequest(id, www);
        }

        www.Dispose();

    }


	public delegate void HttpsRequestDelegate(int id, string response);
	public event HttpsRequestDelegate OnHttpsRequest;

	private static RemoteCertificateValidationCallback sk = null;

	/// <summary>
	/// Blocks the calling thread until the full response is read; failures surface as exceptions
	/// from GetRequestStream or GetResponse rather than through the event.
	/// </summary>
	public void PostJsonSSL(int id, string url, string json)
    {
        HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
        httpWebRequest.Method = "POST";

        // The same bundled certificate is attached as a client certificate and used as the pinned
        // root below.
        TextAsset asset = Resources.Load<TextAsset>("Cert/root-ca2");
        X509Certificate2 cert = new X509Certificate2(asset.bytes);
        httpWebRequest.ClientCertificates.Add(cert);

		// The callback is process-wide and replaced on every call. It accepts a clean validation
		// outright and rejects a missing certificate or host-name mismatch. Otherwise it rebuilds
		// the chain with the bundled certificate in the extra store, unknown roots allowed and no
		// revocation check, and accepts only if the chain's root has the bundled certificate's
		// thumbprint.
		ServicePointManager.ServerCertificateValidationCallback = (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) =>
		{
			if (sslPolicyErrors == SslPolicyErrors.None) return true;
			if (certificate == null || (sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0) return false;

			X509Chain bundledChain = new X509Chain();
			bundledChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			bundledChain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
			bundledChain.ChainPolicy.ExtraStore.Add(cert);
			if (!bundledChain.Build(new X509Certificate2(certificate))) return false;

			X509Certificate2 chainRoot = bundledChain.ChainElements[bundledChain.ChainElements.Count - 1].Certificate;
			return chainRoot.Thumbprint == cert.Thumbprint;
		};
        
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] sendData = encoding.GetBytes(json);

        httpWebRequest.ContentType = "application/json; charset=utf-8";
        httpWebRequest.Accept = "application/json";
        // Content length is the UTF-8 byte count, which differs from json.Length for non-ASCII
        // text.
        httpWebRequest.ContentLength = sendData.Length;

        // 요청 보내기        
        Stream requestStream = httpWebRequest.GetRequestStream();
        requestStream.Write(sendData, 0, sendData.Length);
        requestStream.Close();

        // 응답 받기
        WebResponse response = httpWebRequest.GetResponse();
		if(response != null)
		{
			Stream responseStream = response.GetResponseStream();
			using(StreamReader rdr = new StreamReader(responseStream))
			{
				responseStream.Flush();
				string resultString = rdr.ReadToEnd();

				if (OnHttpsRequest != null)
				{
					OnHttpsRequest(id, resultString);
				}
			}
				
			responseStream.Close();
			response.Close();
		}
  
    }
}
