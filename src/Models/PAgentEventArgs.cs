using System;

namespace Agent.Models
{
    /// <summary>
    /// A progress message raised through ObjectStore.Updated.
    /// </summary>
    public class PAgentEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
