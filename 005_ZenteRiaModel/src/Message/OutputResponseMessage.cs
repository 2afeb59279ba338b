namespace ZenteRia.Model.Message
{
    /// <summary>
    /// Base for replies to a client request, carrying the request ID, request type and source.
    /// </summary>
    public abstract class OutPutResponseMessage : OutPutMessageBase
    {
        /// <summary>
        /// Ri is written between these tags so the client can match the reply to its request.
        /// </summary>
        protected string RequestIDStart = @"<RequestID>";
        protected string RequestIDEnd = @"</RequestID>";
        public int Ri { get; set; }

        public string SourceName = @"<Source>";
        public string SourceNameEnd = @"</Source>";

        public string requestType { get; set; }
    }
}
