// Stand-in for Unity's WWW and WWWForm: not Unity. Real HTTP through HttpClient; requests for the reader's web server
// (https://reader.evratia.example/...) go to Settings.ServerUrl on this machine, path and query kept.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddField(string name, int value) => AddField(name, value.ToString());
    }

    public class WWW : IDisposable
    {
        const string Server = "https://reader.evratia.example";
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        byte[] data = new byte[0];

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            if (url.StartsWith(Server)) url = Settings.ServerUrl.TrimEnd('/') + url.Substring(Server.Length);
            task = Fetch(url, form);
        }

        async Task Fetch(string url, WWWForm form)
        {
            try
            {
                using var response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                data = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        internal void Wait() => task.Wait();

        public bool isDone => task.IsCompleted;
        public string error { get; private set; }
        public byte[] bytes => data;
        public string text => Encoding.UTF8.GetString(data);

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(8, 8);
                t.LoadImage(data);
                return t;
            }
        }

        public void Dispose() { }
    }
}
