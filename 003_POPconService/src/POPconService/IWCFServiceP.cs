/*
 * Declares the WCF operations the admin window can call: getting and replacing the whole
 * POPconConfiguration, reading the log, looking at and downloading again messages per account,
 * starting polls, and asking versions. Each operation is marked OperationContract, so only these
 * members cross the service boundary.
 */
using System.ServiceModel;
using POPcon;

namespace POPconService
{
    /// <summary>
    /// The admin interface the settings window calls (its proxy is POPconServiceReference in the
    /// admin program); PService implements it.
    /// </summary>
    [ServiceContract]
    public interface IWCFServiceP
    {
        [OperationContract]
        POPconConfiguration LoadConfig();

        /// <summary>
        /// The whole configuration object is sent in one call, not as single settings.
        /// </summary>
        [OperationContract]
        void SaveConfig(POPconConfiguration config);

        [OperationContract]
        string getNextLogLine();

        [OperationContract]
        void Reconnect_to_log();

        [OperationContract]
        string getVersion();

        [OperationContract]
        int getCountMessages_already_downloaded(string AccountID);

        [OperationContract]
        cMessage_already_downloaded getMessage_already_downloaded(string AccountID, int msgnum);

        [OperationContract]
        void redownload_Message_already_downloaded(string AccountID, string UID);

        [OperationContract]
        void TriggerAll();

        [OperationContract]
        void Trigger(string AccountID);

        [OperationContract]
        string get_av_version();
    }
}
