/*
 * Relays one incoming request, from either ASP.NET or HttpListener, to another URL through an
 * HttpWebRequest and streams the reply back, using asynchronous Begin/End calls throughout.
 * BeginDispatch starts the chain. When the method has a body, it is pumped chunk by chunk into the
 * upstream request. The upstream response is then pumped chunk by chunk into the outgoing
 * response, and the final empty read sets DoneHandle. Failures caught in the callbacks, and
 * timeouts, go through Close, which records DispatchException, relays any upstream error reply,
 * closes the streams and sets DoneHandle. A caller blocks in WaitAndEnsureSuccess, which rethrows
 * the recorded failure.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public class RequestDispatcher : IDisposable
    {
        public RequestDispatcher(HttpRequest request, HttpResponse response, string path)
        {
            // The default of 300000 ms (five minutes) bounds each pending asynchronous step that
            // TimeoutHandler watches. It is read at each Register call, so a change applies only
            // to steps started afterwards.
            TimeoutMilliseconds = 5 * 60 * 1000;
            // The upstream request is built up front; every chunk is later pulled from Request and
            // written into NewRequest's request stream.
            NewRequest = CreateRequest(request, path);
            DoneHandle = new ManualResetEvent(false);
            Request = new HttpRequestWrapper(request);
            Response = new HttpResponseWrapper(response);
            // Buffers are 8192 bytes, so each read or write step moves at most that many bytes.
            // The property can be replaced before BeginDispatch to change this.
            BufferManager = new DefaultBufferManager(8192);
        }

        /// <summary>
        /// Same setup as the ASP.NET constructor, for an HttpListener request and response.
        /// </summary>
        public RequestDispatcher(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            TimeoutMilliseconds = 5 * 60 * 1000;
            NewRequest = CreateRequest(request, path);
            DoneHandle = new ManualResetEvent(false);
            Request = new HttpListenerRequestWrapper(request);
            Response = new HttpListenerResponseWrapper(response);
            BufferManager = new DefaultBufferManager(8192);
        }

        /// <summary>
        /// Chunk buffers come from here and go back through Free once the write that used them
        /// completes.
        /// </summary>
        public IBufferManager BufferManager { get; set; }

        public int TimeoutMilliseconds { get; set; }

        /// <summary>
        /// The upstream request. Its request stream is shared by the read loop and OnWrite and is
        /// guarded by _newRequestStreamEvent.
        /// </summary>
        private HttpWebRequest NewRequest { get; set; }

        /// <summary>
        /// Assigned only when OnGetResponse succeeds and null before then, which is why Close
        /// checks it.
        /// </summary>
        private HttpWebResponse NewResponse { get; set; }

        private IRequest Request { get; set; }

        private IResponse Response { get; set; }

        /// <summary>
        /// Set on success at the end of the response copy, and by InternalClose on failure;
        /// WaitAndEnsureSuccess blocks on it.
        /// </summary>
        private ManualResetEvent DoneHandle { get; set; }

        /// <summary>
        /// Non-null once Close has run. WaitAndEnsureSuccess reports it in preference to a timeout.
        /// </summary>
        private DispatchExceptionT DispatchException { get; set; }

        /// <summary>
        /// Runs an optional action and swallows any exception. It is used for cleanup steps that
        /// can fail because the object is already closed or was never opened.
        /// </summary>
        private static void Mute(Action action)
        {
            try
            {
                action?.Invoke();
            } catch {}
        }

        /// <summary>
        /// Blocks until the upstream request stream is free. The event starts signaled and, being
        /// auto-reset, admits one holder at a time until FreeNewRequestStream is called.
        /// </summary>
        public void LockNewRequestStream()
        {
            _newRequestStreamEvent.WaitOne();
        }

        public void FreeNewRequestStream()
        {
            _newRequestStreamEvent.Set();
        }

        /// <summary>
        /// Same gate for the upstream response stream. It is held from BeginRead to EndRead, so
        /// each read finishes before the next one begins.
        /// </summary>
        public void LockNewResponseStream()
        {
            _newResponseStreamEvent.WaitOne();
        }

        public void FreeNewResponseStream()
        {
            _newResponseStreamEvent.Set();
        }

        /// <summary>
        /// The failure is recorded first so that WaitAndEnsureSuccess finds it once DoneHandle is
        /// set at the end.
        /// </summary>
        private void Close(Exception e)
        {
            DispatchException = new DispatchExceptionT(e, this);

            // This is an exact type match, so a subclass of WebException is not relayed. When the
            // upstream server answered with an error, its status and body are copied to the client
            // instead of being dropped.
            if (e.GetType() == typeof(WebException))
            {
                var exception = (WebException)e;
                if (exception.Response != null)
                {
                    Mute(() => {
                        ReturnWebException(exception.Response);
                        exception.Response.Close();
                    });
                }
            }

            // Each close is muted, so one failing step on a stream that was never opened or is
            // already closed doesn't stop the rest.
            Mute(() => NewRequest.GetRequestStream().Close());
            if (NewResponse != null)
                Mute(() => NewResponse.Close());
            Mute(() => Request.Close());
            Mute(() => Response.Close());

            // Runs last, so DoneHandle is set only after all cleanup has been attempted.
            InternalClose();
        }

        /// <summary>
        /// Copies an upstream error reply to the client: the status only when it is an HTTP reply,
        /// then the content type, UTF-8 encoding and the body in BufferManager-sized chunks, and
        /// finally closes the outgoing response.
        /// </summary>
        private void ReturnWebException(WebResponse webResponse)
        {
            var httpResponse = webResponse as HttpWebResponse;
            if (httpResponse != null)
                Response.StatusCode = (int)httpResponse.StatusCode;
            Response.ContentType = webResponse.ContentType;
            Response.ContentEncoding = Encoding.UTF8;
            var buffer = BufferManager.Allocate();
            try
            {
                var stream = webResponse.GetResponseStream();
                // With no body, the headers set above are all the client receives.
                if (stream == null)
                    return;

                using (stream)
                {
                    while (true)
                    {
                        var count = stream.Read(buffer, 0, buffer.Length);
                        if (count < 1)
                            break;

                        Response.Stream.Write(buffer, 0, count);
                    }
                    Response.Close();
                }
            }
            finally
            {
                BufferManager.Free(buffer);
            }
        }


        /// <summary>
        /// Releases the wait handles. InternalClose closes only the stream gates and keeps
        /// DoneHandle open, so WaitAndEnsureSuccess can still wait on it.
        /// </summary>
        public void Dispose()
        {
            _newRequestStreamEvent.Close();
            _newResponseStreamEvent.Close();
            DoneHandle.Close();
        }

        /// <summary>
        /// Closing the gates makes any later Lock call throw ObjectDisposedException rather than
        /// wait; setting DoneHandle wakes the waiter.
        /// </summary>
        private void InternalClose()
        {
            _newRequestStreamEvent.Close();
            _newResponseStreamEvent.Close();
            DoneHandle.Set();
        }


        /// <summary>
        /// Both gates start signaled, so the first Lock call passes at once.
        /// </summary>
        private readonly AutoResetEvent _newRequestStreamEvent = new AutoResetEvent(true);
        private readonly AutoResetEvent _newResponseStreamEvent = new AutoResetEvent(true);

        /// <summary>
        /// Copies the method, length, content type, agent, first accepted type and headers of the
        /// incoming request onto a new upstream request aimed at path.
        /// </summary>
        private static HttpWebRequest CreateRequest(HttpRequest request, string path)
        {
            var result = (HttpWebRequest)WebRequest.Create(path);
            result.ContentLength = request.ContentLength;
            result.ContentType = request.ContentType;
            result.Method = request.RequestType;
            // Redirects are not followed, so a 3xx reply and its Location header reach the client
            // through OnGetResponse.
            result.AllowAutoRedirect = false;
            result.UseDefaultCredentials = true;
            result.UserAgent = request.UserAgent;
            // Referer is set to the upstream URI itself.
            result.Referer = result.RequestUri.ToString();
            if (request.AcceptTypes != null && request.AcceptTypes.Length > 0)
                result.MediaType = request.AcceptTypes[0];
            Helper.CopyHeaders(request.Headers, result.Headers);
            return result;
        }

        /// <summary>
        /// HttpListener counterpart of the method above; only the property names for length and
        /// method differ.
        /// </summary>
        private static HttpWebRequest CreateRequest(HttpListenerRequest request, string path)
        {
            var result = (HttpWebRequest)WebRequest.Create(path);
            result.ContentLength = request.ContentLength64;
            result.ContentType = request.ContentType;
            result.Method = request.HttpMethod;
            result.AllowAutoRedirect = false;
            result.UseDefaultCredentials = true;
            result.UserAgent = request.UserAgent;
            result.Referer = result.RequestUri.ToString();
            if (request.AcceptTypes != null && request.AcceptTypes.Length > 0)
                result.MediaType = request.AcceptTypes[0];
            Helper.CopyHeaders(request.Headers, result.Headers);
            return result;
        }

        /// <summary>
        /// Starts the chain without blocking. A method with a body goes through the request pump
        /// first; other methods ask for the response at once. Call WaitAndEnsureSuccess afterwards
        /// to wait for the end.
        /// </summary>
        public void BeginDispatch()
        {
            if (HttpMethod.MethodWithBody(NewRequest.Method))
                BeginReadRequest();
            else
                BeginGetResponse();
        }


        /// <summary>
        /// Waits up to timeout ms for DoneHandle. Example: with timeout 1000, the dispatch still
        /// running and no failure recorded, this throws a DispatchExceptionT wrapping a
        /// TimeoutException whose message ends "1000 ms". If a failure was recorded, even after the
        /// wait timed out, that failure is thrown instead; otherwise the method returns.
        /// </summary>
        public void WaitAndEnsureSuccess(int timeout)
        {
            if (!DoneHandle.WaitOne(timeout) && (DispatchException == null))
                throw new DispatchExceptionT(new TimeoutException("RequestDispatch exceeded time allotted of " + timeout + " ms"), this);

            if (DispatchException != null)
                throw DispatchException;
        }

        /// <summary>
        /// Starts one read of at most one buffer from the incoming body. The Request gate stays
        /// held until OnReadRequest has called EndRead, so reads never overlap.
        /// </summary>
        private void BeginReadRequest()
        {
            IAsyncResult asyncResult;
            var buffer = BufferManager.Allocate();

            try
            {
                Request.LockStream();
                asyncResult = Request.Stream.BeginRead(buffer, 0, buffer.Length, OnReadRequest, buffer);
            }
            catch (Exception e)
            {
                Close(e);
                return;
            }

            // If the read stays pending past TimeoutMilliseconds, the gate is freed and the
            // dispatcher is closed.
            TimeoutHandler.Register(this, asyncResult, () => Request.FreeStream(), "Request.Stream.BeginRead");
        }

        /// <summary>
        /// Completes one read. An empty read ends the body; otherwise the chunk is written upstream
        /// and the next read is started.
        /// </summary>
        private void OnReadRequest(IAsyncResult asyncResult)
        {
            var buffer = (byte[])asyncResult.AsyncState;
            int count;
            IAsyncResult asyncWrite;

            try
            {
                count = Request.Stream.EndRead(asyncResult);
                Request.FreeStream();
            }
            catch (Exception e)
            {
                Request.FreeStream();
                Close(e);
                return;
            }

            // End of the incoming body. Taking the upstream stream gate waits for any write still
            // pending in OnWrite; closing the upstream stream then completes the body.
            if (count < 1)
            {
                try
                {
                    BufferManager.Free(buffer);
                    Mute(Request.Close);
                    LockNewRequestStream();
                    NewRequest.GetRequestStream().Close();
                    FreeNewRequestStream();
                }
                catch (Exception e)
                {
                    FreeNewRequestStream();
                    Close(e);
                    return;
                }

                // The upstream response can be requested only after the body is complete.
                BeginGetResponse();
                return;
            }

            try
            {
                // The gate taken here is freed in OnWrite, so the next chunk's write waits until
                // this one has completed, keeping the chunks in order.
                LockNewRequestStream();
                asyncWrite = NewRequest.GetRequestStream().BeginWrite(buffer, 0, count, OnWrite, buffer);
            }
            catch (Exception e)
            {
                FreeNewRequestStream();
                Close(e);
                return;
            }

            // The next read starts while this write is still pending, so input and output overlap.
            BeginReadRequest();
            TimeoutHandler.Register(this, asyncWrite, FreeNewRequestStream, "NewRequest.GetRequestStream().BeginWrite");
        }

        /// <summary>
        /// Finishes an upstream write, opens the gate for the next write and returns the buffer.
        /// </summary>
        private void OnWrite(IAsyncResult asyncResult)
        {
            var buffer = (byte[])asyncResult.AsyncState;

            try
            {
                NewRequest.GetRequestStream().EndWrite(asyncResult);
                FreeNewRequestStream();
                BufferManager.Free(buffer);
            }
            catch (Exception e)
            {
                FreeNewRequestStream();
                Close(e);
            }
        }

        private void BeginGetResponse()
        {
            IAsyncResult asyncResult;

            try
            {
                asyncResult = NewRequest.BeginGetResponse(OnGetResponse, null);
            }
            catch (Exception e)
            {
                Close(e);
                return;
            }

            // No cleanup action is given because no gate is held while waiting for the response.
            TimeoutHandler.Register(this, asyncResult, null, "NewRequest.BeginGetResponse");
        }

        /// <summary>
        /// Error statuses surface from EndGetResponse as a WebException and reach the client
        /// through Close and ReturnWebException. On success, the status, Location, content type and
        /// UTF-8 encoding are copied before the body pump starts.
        /// </summary>
        private void OnGetResponse(IAsyncResult asyncResult)
        {
            try
            {
                NewResponse = (HttpWebResponse)NewRequest.EndGetResponse(asyncResult);
            }
            catch (Exception e)
            {
                Close(e);
                return;
            }

            Response.StatusCode = (int)NewResponse.StatusCode;
            var location = NewResponse.Headers[HttpResponseHeader.Location];
            if (location != null)
                Response.RedirectLocation = location;
            Response.ContentType = NewResponse.ContentType;
            Response.ContentEncoding = Encoding.UTF8;
            BeginReadResponse();
        }

        /// <summary>
        /// Response pump, following the same pattern as the request pump. The upstream response
        /// stream gate is held from BeginRead until OnReadResponse.
        /// </summary>
        private void BeginReadResponse()
        {
            IAsyncResult asyncResult;
            var buffer = BufferManager.Allocate();

            try
            {
                LockNewResponseStream();
                var stream = NewResponse.GetResponseStream();
                // A missing stream is turned into an exception so that it takes the common failure
                // path.
                if (stream != null)
                    asyncResult = stream.BeginRead(buffer, 0, buffer.Length, OnReadResponse, buffer);
                else
                    throw new NullReferenceException("NewResponse.GetResponseStream during BeginReadResponse");
            }
            catch (Exception e)
            {
                BufferManager.Free(buffer);
                FreeNewResponseStream();
                Close(e);
                return;
            }

            TimeoutHandler.Register(this, asyncResult, null, "NewResponse.GetResponseStream().BeginRead");
        }

        private void OnReadResponse(IAsyncResult asyncResult)
        {
            var buffer = (byte[])asyncResult.AsyncState;
            int count;
            IAsyncResult asyncWrite;

            try
            {
                var stream = NewResponse.GetResponseStream();
                if (stream != null)
                    count = stream.EndRead(asyncResult);
                else
                    throw new NullReferenceException("NewResponse.GetResponseStream during OnReadResponse");
                FreeNewResponseStream();
            }
            catch (Exception e)
            {
                BufferManager.Free(buffer);
                FreeNewResponseStream();
                Close(e);
                return;
            }

            // End of the upstream body. Taking the Response gate waits for the last pending client
            // write; both sides are then closed and DoneHandle is set without recording a failure,
            // which WaitAndEnsureSuccess treats as success.
            if (count < 1)
            {
                Response.LockStream();
                Mute(() =>
                {
                    Response.Close();
                    NewResponse.Close();
                });
                DoneHandle.Set();
                BufferManager.Free(buffer);
                return;
            }

            try
            {
                // Held until OnWriteResponse, so client writes complete in order.
                Response.LockStream();
                asyncWrite = Response.Stream.BeginWrite(buffer, 0, count, OnWriteResponse, buffer);
            }
            catch (Exception e)
            {
                Response.FreeStream();
                Close(e);
                BufferManager.Free(buffer);
                return;
            }

            // The next upstream read overlaps this client write.
            BeginReadResponse();
            TimeoutHandler.Register(this, asyncWrite, () => Response.FreeStream(), "Response.Stream.BeginWrite");
        }

        private void OnWriteResponse(IAsyncResult asyncResult)
        {
            var buffer = (byte[])asyncResult.AsyncState;

            try
            {
                Response.Stream.EndWrite(asyncResult);
                Response.FreeStream();
                BufferManager.Free(buffer);
            }
            catch (Exception e)
            {
                Close(e);
            }
        }

        /// <summary>
        /// Adapts an ASP.NET request to IRequest. Its own event starts signaled, so the first
        /// LockStream call passes at once.
        /// </summary>
        private class HttpRequestWrapper : IRequest
        {
            private readonly HttpRequest _request;
            private readonly AutoResetEvent _event = new AutoResetEvent(true);

            public HttpRequestWrapper(HttpRequest request)
            {
                _request = request;
            }

            public Stream Stream => _request.InputStream;

            /// <summary>
            /// The gate is closed before the stream, so later LockStream calls throw instead of
            /// waiting.
            /// </summary>
            public void Close()
            {
                _event.Close();
                _request.InputStream.Close();
            }

            public void LockStream()
            {
                _event.WaitOne();
            }

            public void FreeStream()
            {
                _event.Set();
            }
        }

        /// <summary>
        /// Same adapter for an HttpListener request.
        /// </summary>
        private class HttpListenerRequestWrapper : IRequest
        {
            private readonly HttpListenerRequest _request;
            private readonly AutoResetEvent _event = new AutoResetEvent(true);

            public HttpListenerRequestWrapper(HttpListenerRequest request)
            {
                _request = request;
            }

            public Stream Stream => _request.InputStream;

            public void Close()
            {
                _event.Close();
                _request.InputStream.Close();
            }

            public void LockStream()
            {
                _event.WaitOne();
            }

            public void FreeStream()
            {
                _event.Set();
            }
        }

        /// <summary>
        /// Write-only adapter over an ASP.NET response. Only setters are exposed because the
        /// dispatcher never reads these values back.
        /// </summary>
        private class HttpResponseWrapper : IResponse
        {
            private readonly HttpResponse _response;
            private readonly AutoResetEvent _event = new AutoResetEvent(true);

            public HttpResponseWrapper(HttpResponse response)
            {
                _response = response;
            }

            public int StatusCode
            {
                set => _response.StatusCode = value;
            }

            public string RedirectLocation
            {
                set => _response.RedirectLocation = value;
            }

            public string ContentType
            {
                set => _response.ContentType = value;
            }

            public Encoding ContentEncoding
            {
                set => _response.ContentEncoding = value;
            }

            public Stream Stream => _response.OutputStream;

            public void Close()
            {
                _event.Close();
                _response.OutputStream.Close();
            }

            public void LockStream()
            {
                _event.WaitOne();
            }

            public void FreeStream()
            {
                _event.Set();
            }
        }

        private class HttpListenerResponseWrapper : IResponse
        {
            private readonly HttpListenerResponse _response;
            private readonly AutoResetEvent _event = new AutoResetEvent(true);

            public HttpListenerResponseWrapper(HttpListenerResponse response)
            {
                _response = response;
            }

            public int StatusCode
            {
                set => _response.StatusCode = value;
            }

            public string RedirectLocation
            {
                set => _response.RedirectLocation = value;
            }

            public string ContentType
            {
                set => _response.ContentType = value;
            }

            public Encoding ContentEncoding
            {
                set => _response.ContentEncoding = value;
            }

            public Stream Stream => _response.OutputStream;

            /// <summary>
            /// Besides the output stream, this closes the HttpListenerResponse itself, which sends
            /// it and ends the exchange.
            /// </summary>
            public void Close()
            {
                _event.Close();
                _response.OutputStream.Close();
                _response.Close();
            }

            public void LockStream()
            {
                _event.WaitOne();
            }

            public void FreeStream()
            {
                _event.Set();
            }
        }

        /// <summary>
        /// Failure wrapper that carries the inner message and adds upstream request details to
        /// Data.
        /// </summary>
        private sealed class DispatchExceptionT : ApplicationException
        {
            public DispatchExceptionT(Exception inner, RequestDispatcher dispatcher) : base(inner.Message, inner)
            {
                // Gathering the details must not hide the original failure, so any error here is
                // dropped and Data may be only partly filled.
                try
                {
                    Data.Add("RequestAddress", dispatcher.NewRequest.Address.ToString());
                    Data.Add("RequestContentLenth", dispatcher.NewRequest.ContentLength.ToString(CultureInfo.InvariantCulture));
                    Data.Add("ContentType", dispatcher.NewRequest.ContentType);
                    Data.Add("Method", dispatcher.NewRequest.Method);
                    Data.Add("RequestUri", dispatcher.NewRequest.RequestUri.ToString());
                    Data.Add("Referer", dispatcher.NewRequest.Referer);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Hands out a fresh array each time. Free keeps nothing, leaving released arrays to the
        /// garbage collector.
        /// </summary>
        internal class DefaultBufferManager : IBufferManager
        {
            private readonly int _size;

            public DefaultBufferManager(int size)
            {
                _size = size;
            }

            public byte[] Allocate()
            {
                return new byte[_size];
            }

            public void Free(byte[] buffer)
            {
            }
        }

        /// <summary>
        /// Watches one pending asynchronous step per Register call and closes the dispatcher if the
        /// step does not finish in time.
        /// </summary>
        private static class TimeoutHandler
        {
            public static void Register(RequestDispatcher dispatcher, IAsyncResult result, Action action, string description)
            {
                // A step that completed synchronously has already run its callback, so there is
                // nothing to watch.
                if (result.CompletedSynchronously)
                    return;

                var state = new TimeoutState(dispatcher, action, description);
                // executeOnlyOnce is true, so OnTimeout runs once: either when the step completes
                // or when TimeoutMilliseconds elapses.
                state.Handle = ThreadPool.RegisterWaitForSingleObject(
                    result.AsyncWaitHandle,
                    OnTimeout,
                    state,
                    dispatcher.TimeoutMilliseconds,
                    true);
            }

            private static void OnTimeout(object param, bool timedout)
            {
                var state = (TimeoutState)param;
                // Handle can still be null if the callback runs before the assignment in Register,
                // hence the null check.
                state.Handle?.Unregister(null);
                
                // The step finished in time, so there is nothing to do.
                if (!timedout)
                    return;

                // Frees the gate that the stalled callback would have freed, then fails the
                // dispatch with the step's description as the message.
                Mute(state.Action);
                state.Dispatcher.Close(new TimeoutException(state.Description));
            }

            private class TimeoutState
            {
                public TimeoutState(RequestDispatcher dispatcher, Action action, string description)
                {
                    Dispatcher = dispatcher;
                    Action = action;
                    Description = description;
                }

                public RequestDispatcher Dispatcher { get; private set; }
                public Action Action { get; private set; }
                public string Description { get; private set; }
                public RegisteredWaitHandle Handle { get; set; }
            }
        }

        /// <summary>
        /// Source of chunk buffers. A zero-length array would make every read return 0, which the
        /// pumps take as end of stream.
        /// </summary>
        public interface IBufferManager
        {
            byte[] Allocate();
            void Free(byte[] buffer);
        }

        /// <summary>
        /// Incoming side. LockStream and FreeStream form a one-holder gate around reads from
        /// Stream.
        /// </summary>
        public interface IRequest
        {
            Stream Stream { get; }
            void Close();
            void LockStream();
            void FreeStream();
        }

        /// <summary>
        /// Outgoing side. Its properties are set-only.
        /// </summary>
        public interface IResponse
        {
            int StatusCode { set; }
            string RedirectLocation { set; }
            string ContentType { set; }
            Encoding ContentEncoding { set; }
            Stream Stream { get; }
            void Close();
            void LockStream();
            void FreeStream();
        }
    }
}
