namespace Agent.DL
{
    /// <summary>
    /// Result of a data-layer call; every path shown returns the default, ReturnCode 0 with an
    /// empty message.
    /// </summary>
    public class DLResponse
    {
        /// <summary>
        /// 0: success
        /// </summary>
        public int ReturnCode { get; set; }
        public string Message { get; set; }

        public DLResponse()
        {
            ReturnCode = 0;
            Message = "";
        }
    }
}
