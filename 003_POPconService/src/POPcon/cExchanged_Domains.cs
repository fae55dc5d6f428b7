namespace POPcon
{
    /// <summary>Recipients at OldDomain are delivered to the same name at NewDomain.</summary>
    public class cExchanged_Domains
    {
        public string OldDomain = "";
        public string NewDomain = "";
    }
}
