using System;

namespace POPconAdmin.POPconServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="POPconServiceReference.IWCFServiceP")]
    public interface IWCFServiceP {

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/LoadConfig", ReplyAction="http://tempuri.org/IWCFServiceP/LoadConfigResponse")]
        POPconAdmin.POPconServiceReference.POPconConfiguration LoadConfig();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/LoadConfig", ReplyAction="http://tempuri.org/IWCFServiceP/LoadConfigResponse")]
        System.Threading.Tasks.Task<POPconAdmin.POPconServiceReference.POPconConfiguration> LoadConfigAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/SaveConfig", ReplyAction="http://tempuri.org/IWCFServiceP/SaveConfigResponse")]
        void SaveConfig(POPconAdmin.POPconServiceReference.POPconConfiguration config);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/SaveConfig", ReplyAction="http://tempuri.org/IWCFServiceP/SaveConfigResponse")]
        System.Threading.Tasks.Task SaveConfigAsync(POPconAdmin.POPconServiceReference.POPconConfiguration config);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/getNextLogLine", ReplyAction="http://tempuri.org/IWCFServiceP/getNextLogLineResponse")]
        string getNextLogLine();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/getNextLogLine", ReplyAction="http://tempuri.org/IWCFServiceP/getNextLogLineResponse")]
        System.Threading.Tasks.Task<string> getNextLogLineAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/Reconnect_to_log", ReplyAction="http://tempuri.org/IWCFServiceP/Reconnect_to_logResponse")]
        void Reconnect_to_log();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/Reconnect_to_log", ReplyAction="http://tempuri.org/IWCFServiceP/Reconnect_to_logResponse")]
        System.Threading.Tasks.Task Reconnect_to_logAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/getVersion", ReplyAction="http://tempuri.org/IWCFServiceP/getVersionResponse")]
        string getVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/getVersion", ReplyAction="http://tempuri.org/IWCFServiceP/getVersionResponse")]
        System.Threading.Tasks.Task<string> getVersionAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/getCountMessages_already_downloaded", ReplyAction="http://tempuri.org/IWCFServiceP/getCountMessages_already_downloadedResponse")]
        int getCountMessages_already_downloaded(string AccountID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/getCountMessages_already_downloaded", ReplyAction="http://tempuri.org/IWCFServiceP/getCountMessages_already_downloadedResponse")]
        System.Threading.Tasks.Task<int> getCountMessages_already_downloadedAsync(string AccountID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/getMessage_already_downloaded", ReplyAction="http://tempuri.org/IWCFServiceP/getMessage_already_downloadedResponse")]
        POPconAdmin.POPconServiceReference.cMessage_already_downloaded getMessage_already_downloaded(string AccountID, int msgnum);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/getMessage_already_downloaded", ReplyAction="http://tempuri.org/IWCFServiceP/getMessage_already_downloadedResponse")]
        System.Threading.Tasks.Task<POPconAdmin.POPconServiceReference.cMessage_already_downloaded> getMessage_already_downloadedAsync(string AccountID, int msgnum);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/redownload_Message_already_downloaded", ReplyAction="http://tempuri.org/IWCFServiceP/redownload_Message_already_downloadedResponse")]
        void redownload_Message_already_downloaded(string AccountID, string UID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/redownload_Message_already_downloaded", ReplyAction="http://tempuri.org/IWCFServiceP/redownload_Message_already_downloadedResponse")]
        System.Threading.Tasks.Task redownload_Message_already_downloadedAsync(string AccountID, string UID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/TriggerAll", ReplyAction="http://tempuri.org/IWCFServiceP/TriggerAllResponse")]
        void TriggerAll();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/TriggerAll", ReplyAction="http://tempuri.org/IWCFServiceP/TriggerAllResponse")]
        System.Threading.Tasks.Task TriggerAllAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/Trigger", ReplyAction="http://tempuri.org/IWCFServiceP/TriggerResponse")]
        void Trigger(string AccountID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/Trigger", ReplyAction="http://tempuri.org/IWCFServiceP/TriggerResponse")]
        System.Threading.Tasks.Task TriggerAsync(string AccountID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/get_av_version", ReplyAction="http://tempuri.org/IWCFServiceP/get_av_versionResponse")]
        string get_av_version();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWCFServiceP/get_av_version", ReplyAction="http://tempuri.org/IWCFServiceP/get_av_versionResponse")]
        System.Threading.Tasks.Task<string> get_av_versionAsync();
    }
}
