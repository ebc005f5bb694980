namespace BestHTTP
{
    /// <summary>
    /// HTTP request methods.
    /// </summary>
    public enum HTTPMethods : byte { Get, Head, Post, Put, Delete, Patch, Merge };
}
