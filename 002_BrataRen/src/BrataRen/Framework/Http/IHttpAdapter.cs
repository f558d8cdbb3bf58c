namespace BrataRen.Framework.Http
{
    public enum HttpError
    {
        None,
        Client
    }

    /// <summary>
    /// Gets the response text, or the error text with the kind of error.
    /// </summary>
    public delegate void HttpResponseHandler(string response, HttpError error);

    public interface IHttpAdapter
    {
        void Get(string url, HttpResponseHandler callback);

        void Post(string url, byte[] payload, HttpResponseHandler callback);
    }
}
