namespace POPconAdmin.POPconServiceReference
{
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class WCFServicePClient : System.ServiceModel.ClientBase<IWCFServiceP>, IWCFServiceP
    {
        public WCFServicePClient()
        {
        }

        public WCFServicePClient(string endpointConfigurationName) : base(endpointConfigurationName)
        {
        }

        public WCFServicePClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
        }

        public WCFServicePClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
        }

        public WCFServicePClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public POPconConfiguration LoadConfig()
        {
            return Channel.LoadConfig();
        }

        public System.Threading.Tasks.Task<POPconConfiguration> LoadConfigAsync()
        {
            return Channel.LoadConfigAsync();
        }

        public void SaveConfig(POPconConfiguration config)
        {
            Channel.SaveConfig(config);
        }

        public System.Threading.Tasks.Task SaveConfigAsync(POPconConfiguration config)
        {
            return Channel.SaveConfigAsync(config);
        }

        public string getNextLogLine()
        {
            return Channel.getNextLogLine();
        }

        public System.Threading.Tasks.Task<string> getNextLogLineAsync()
        {
            return Channel.getNextLogLineAsync();
        }

        public void Reconnect_to_log()
        {
            Channel.Reconnect_to_log();
        }

        public System.Threading.Tasks.Task Reconnect_to_logAsync()
        {
            return Channel.Reconnect_to_logAsync();
        }

        public string getVersion()
        {
            return Channel.getVersion();
        }

        public System.Threading.Tasks.Task<string> getVersionAsync()
        {
            return Channel.getVersionAsync();
        }

        public int getCountMessages_already_downloaded(string AccountID)
        {
            return Channel.getCountMessages_already_downloaded(AccountID);
        }

        public System.Threading.Tasks.Task<int> getCountMessages_already_downloadedAsync(string AccountID)
        {
            return Channel.getCountMessages_already_downloadedAsync(AccountID);
        }

        public cMessage_already_downloaded getMessage_already_downloaded(string AccountID, int msgnum)
        {
            return Channel.getMessage_already_downloaded(AccountID, msgnum);
        }

        public System.Threading.Tasks.Task<cMessage_already_downloaded> getMessage_already_downloadedAsync(string AccountID, int msgnum)
        {
            return Channel.getMessage_already_downloadedAsync(AccountID, msgnum);
        }

        public void redownload_Message_already_downloaded(string AccountID, string UID)
        {
            Channel.redownload_Message_already_downloaded(AccountID, UID);
        }

        public System.Threading.Tasks.Task redownload_Message_already_downloadedAsync(string AccountID, string UID)
        {
            return Channel.redownload_Message_already_downloadedAsync(AccountID, UID);
        }

        public void TriggerAll()
        {
            Channel.TriggerAll();
        }

        public System.Threading.Tasks.Task TriggerAllAsync()
        {
            return Channel.TriggerAllAsync();
        }

        public void Trigger(string AccountID)
        {
            Channel.Trigger(AccountID);
        }

        public System.Threading.Tasks.Task TriggerAsync(string AccountID)
        {
            return Channel.TriggerAsync(AccountID);
        }

        public string get_av_version()
        {
            return Channel.get_av_version();
        }

        public System.Threading.Tasks.Task<string> get_av_versionAsync()
        {
            return Channel.get_av_versionAsync();
        }
    }
}
