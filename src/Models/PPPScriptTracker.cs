namespace Agent.Models
{
    /// <summary>
    /// A row of PPP's SCRIPT_TRACKING table.
    /// </summary>
    public class PPPScriptTracker
    {
        public int ScriptNumber { get; set; }
    }
}
