// Stand-in for Unity's WWW and WWWForm (Unity is not rebuilt): real requests in the background,
// HttpClient for http and the file itself for file:/// addresses.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        internal readonly Task task;
        private byte[] data = new byte[0];
        private string failure;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(() => Fetch(form));
            Host.downloads.Add(this);
        }

        public string url { get; }
        public bool isDone => task.IsCompleted;
        public byte[] bytes => isDone ? data : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        // Null on success, else the status, such as "404 Not Found", or what went wrong.
        public string error => isDone ? failure : null;

        private async Task Fetch(WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = url.Substring("file://".Length).Replace("%20", " ");
                    while (path.StartsWith("//"))
                        path = path.Substring(1);
                    data = await File.ReadAllBytesAsync(path);
                    return;
                }
                using (HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.content))
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        /// <summary>
        /// An empty body: the background request keeps running, whereas Unity's Dispose aborts a
        /// download still in progress.
        /// </summary>
        public void Dispose()
        {
        }

        // A space becomes '+'.
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
    }

    // Sent as multipart/form-data.
    public class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddField(string fieldName, string value) => content.Add(new StringContent(value), fieldName);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            ByteArrayContent part = new ByteArrayContent(contents);
            part.Headers.ContentType = new MediaTypeHeaderValue(mimeType);
            content.Add(part, fieldName, fileName);
        }
    }
}
