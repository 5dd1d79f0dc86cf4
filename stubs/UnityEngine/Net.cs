// Stand-in for the Unity engine's WWW (a real HTTP request through HttpClient) and for its Android
// bridge. Behind AndroidJavaClass and AndroidJavaObject are the Android activity, its ads,
// analytics, rating and sign-in, none of which is here: each call is written to the log as
// "[android] name(args)"; checkInternetConnection answers true, and getFacebookID answers as the
// native side would, with an empty id (no account is signed in here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static int _pending;
        private readonly Task _task;
        private byte[] _bytes;

        public WWW(string url) : this(url, null, null)
        {
        }

        /// <summary>A POST of postData with the given headers, or a GET where there is no data.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Interlocked.Increment(ref _pending);
            _task = Send(url, postData, headers);
        }

        internal static int Pending { get { return _pending; } }

        public bool isDone { get { return _task.IsCompleted; } }

        public string error { get; private set; }

        public string text { get; private set; }

        public Texture2D texture { get { return Texture2D.FromPng(_bytes, "texture") ?? new Texture2D(8, 8); } }

        private async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                foreach (var header in headers ?? new Dictionary<string, string>())
                {
                    if (header.Key == "Content-Type") request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                    else request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                var response = await Client.SendAsync(request);
                _bytes = await response.Content.ReadAsByteArrayAsync();
                text = System.Text.Encoding.UTF8.GetString(_bytes);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                Interlocked.Decrement(ref _pending);
            }
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            return (T)(object)new AndroidJavaObject(fieldName);
        }

        public void Call(string methodName, params object[] args)
        {
            Log(methodName, args);
            if (methodName != "getFacebookID") return;
            var popup = GameObject.Find("LeaderboardPopup");
            if (popup != null) popup.SendMessage("ReturnFacebookIDFromNative", "");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Log(methodName, args);
            return methodName == "checkInternetConnection" ? (T)(object)true : default(T);
        }

        private static void Log(string methodName, object[] args)
        {
            Debug.Log("[android] " + methodName + "(" + string.Join(", ", args.Select(a => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture))) + ")");
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
