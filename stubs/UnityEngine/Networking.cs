// Stand-in for the Unity engine's web requests (not Unity's code): real HTTP through HttpClient.
// The certificate handler decides on the server's certificate; no server, or a refused
// certificate, is a network error.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class CertificateHandler
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
        internal bool Validate(byte[] certificateData) => ValidateCertificate(certificateData);
    }

    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        internal byte[] data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => this.data = data;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        public override bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest
    {
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public string url { get; }
        public string method { get; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        /// <summary>
        /// This value is stored but never read, so requests are never sent chunked, unlike Unity.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public void SetRequestHeader(string name, string value) => _headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest() =>
            new UnityWebRequestAsyncOperation {task = Task.Run(Send)};

        private async Task Send()
        {
            var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
                    certificateHandler != null
                        ? certificateHandler.Validate(cert.GetRawCertData())
                        : errors == System.Net.Security.SslPolicyErrors.None
            };
            try
            {
                // A fixed 10-second timeout applies here, whereas Unity's default timeout of 0
                // means no timeout.
                using (var client = new HttpClient(handler) {Timeout = TimeSpan.FromSeconds(10)})
                {
                    var request = new HttpRequestMessage(new HttpMethod(method), url);
                    if (uploadHandler != null) request.Content = new ByteArrayContent(uploadHandler.data);
                    foreach (var h in _headers)
                        if (h.Key == "Content-Type" && request.Content != null)
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                        else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    var response = await client.SendAsync(request);
                    responseCode = (long) response.StatusCode;
                    var body = await response.Content.ReadAsStringAsync();
                    if (downloadHandler != null) downloadHandler.text = body;
                    if (isHttpError) error = "HTTP/1.1 " + responseCode;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = (e.InnerException ?? e).Message;
            }
        }
    }
}
