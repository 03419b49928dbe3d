namespace Agent.DL
{
    /// <summary>
    /// Result of a data-layer call: ReturnCode 0 with an empty message, unless ScriptStore.Save
    /// failed to write a script (ReturnCode 1 and the last error).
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
