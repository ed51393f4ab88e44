// Replaces the UnityHTTP library's Request and Response (namespace HTTP): a small real HTTP client
// on System.Net.Http. Send runs the request in the background; the caller polls isDone, state and
// exception, or passes a callback that gets the response.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
    /// <summary>
    /// One HTTP request and, once it has finished, its response or the exception that stopped it.
    /// </summary>
    public class Request
    {
        /// <summary>
        /// Waiting until sent, Reading while under way, Finished when a response has arrived.
        /// </summary>
        public enum RequestState
        {
            Waiting,
            Reading,
            Finished
        }

        private static readonly HttpClient sClient = new HttpClient();

        public Response response;
        public Exception exception;
        public volatile RequestState state = RequestState.Waiting;
        public volatile bool isDone;

        protected string mMethod;
        protected string mUri;
        protected WWWForm mForm;

        public Request(string method, string uri)
        {
            mMethod = method;
            mUri = uri;
        }

        /// <summary>
        /// A POST of the form's fields and files.
        /// </summary>
        public Request(string uri, WWWForm form)
            : this("POST", uri)
        {
            mForm = form;
        }

        public void Send()
        {
            Send(null);
        }

        /// <summary>
        /// Sends the request in the background; the callback, on that thread, gets the response
        /// if one arrives.
        /// </summary>
        public void Send(Action<Response> callback)
        {
            state = RequestState.Reading;
            Task.Run(() => Run(callback));
        }

        protected async Task Run(Action<Response> callback)
        {
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(mMethod), mUri))
                {
                    if (mForm != null)
                    {
                        message.Content = new ByteArrayContent(mForm.data);
                        foreach (var header in mForm.headers)
                        {
                            message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    using (HttpResponseMessage reply = await sClient.SendAsync(message))
                    {
                        response = new Response((int)reply.StatusCode, await reply.Content.ReadAsByteArrayAsync());
                    }
                }
                state = RequestState.Finished;
            }
            catch (Exception e)
            {
                exception = e;
            }
            isDone = true;
            if (response != null && callback != null)
            {
                callback(response);
            }
        }
    }

    /// <summary>
    /// The status and body of an HTTP reply.
    /// </summary>
    public class Response
    {
        public int status;

        protected byte[] mBytes;

        public Response(int status, byte[] bytes)
        {
            this.status = status;
            mBytes = bytes;
        }

        public byte[] Bytes
        {
            get { return mBytes; }
        }

        /// <summary>
        /// The body read as UTF-8.
        /// </summary>
        public string Text
        {
            get { return Encoding.UTF8.GetString(mBytes); }
        }
    }
}
