/*
 * Decides whether the signed-in user is activated for the cloud EM service and, when not, drives
 * discovery, mailbox enrollment and user activation through WRestCloudEMConnector. IsUserActivated
 * is the entry point: it discovers BaseURL, falls back to enrolling the mailbox when discovery
 * gives none, and otherwise starts activation on a worker task. Enrollment and activation each
 * post a job and poll its status at doubling intervals, waiting on s_SignalStopEvent, which
 * SignalCloseEvent sets to end a wait early. All state sits in static fields shared across those
 * threads, and Reset returns it to the unqueried state.
 */
namespace teldeRa
{
    using daldaTia.IWInterfaces;
    using daldaTia.iwObjects;
    using daldaTia.Utilities;
    using daldaTia.Work.iwRestCloudEM;
    using daldaTia.Work.iwRestCloudEM.WRestResponseContracts;
    using pelveVioEMMCommon;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class CloudEMHelper
    {
        /// <summary>
        /// Auto-reset, so each Set releases a single pending wait in a polling loop and then
        /// resets.
        /// </summary>
        static private AutoResetEvent s_SignalStopEvent = new AutoResetEvent(false);
        private static string _sDiscoveryURL = ConfigFileReader.CloudEM_BaseURL;
        /// <summary>
        /// Once set, IsUserActivated returns the cached _bUserActivated instead of calling the
        /// server again.
        /// </summary>
        protected static bool _bInitialized = false;
        protected static bool _bActivateUserInitiated = false;
        /// <summary>
        /// Job returned by the activation POST; IsActivateJobCompleted reads its query under
        /// _oLock.
        /// </summary>
        protected static JobPostResponseData _oActivateJob = null;
        protected static bool _bActivateJobCompleted = false;
        private static string _sCustomerID = string.Empty;
        protected static bool _bUserActivated = false;
        protected static bool _bEnrollMailboxInitiated = false;
        private static bool _bEnrollMailboxCompleted = false;
        /// <summary>
        /// Bound for the one-second wait loops: iLoop starts at 1 and iLoop++ &lt; 10 passes nine
        /// times, so a caller blocks at most about nine seconds.
        /// </summary>
        private const int POST_CALL_TIMEOUT = 10;
        /// <summary>
        /// Status value from GetJobStatus that marks a finished job.
        /// </summary>
        private const int JOB_COMPLETED = 200;
        protected static UserStatusData _oUserOptionsData = null;

        private static readonly object _oLock = new object();

        protected static string BaseURL { get; set; }
        
        protected static string MailboxID { get; set; }

        protected static string EnrollmentURL { get; set; }

        /// <summary>
        /// Clearing BaseURL and _bInitialized makes the next IsUserActivated rediscover and
        /// re-query. The config handler is detached only when user data is set, because
        /// IsUserActivatedInternal attaches it just before that data is first stored.
        /// </summary>
        public static void Reset()
        {
            _bInitialized = false;
            _sDiscoveryURL = ConfigFileReader.CloudEM_BaseURL;
            BaseURL = string.Empty;
            EnrollmentURL = string.Empty;

            _bActivateUserInitiated = false;
            _bActivateJobCompleted = false;
            _bUserActivated = false;
            _bEnrollMailboxInitiated = false;
            _bEnrollMailboxCompleted = false;

            if (null != _oUserOptionsData)
            {
                ConfigFileReader.OnConfigChange -= ConfigFileReader_OnConfigChange;
                _oUserOptionsData = null;
            }

            lock (_oLock)
                _oActivateJob = null;
        }

        /// <summary>
        /// True once the activation POST has returned or an enrollment job was accepted, even if
        /// neither job has finished.
        /// </summary>
        public static bool IsUserActivateInitiated()
        {
            return _bActivateUserInitiated || _bEnrollMailboxInitiated;
        }

        /// <summary>
        /// Returns true when the user is activated, activation was posted, or enrollment is under
        /// way, so true alone does not mean activated. If no BaseURL is found and enrollment isn't
        /// accepted within the wait, it marks itself initialized and returns false, and later calls
        /// return the cached status until Reset.
        /// </summary>
        public static bool IsUserActivated()
        {
            try
            {
                if (!ConfigFileReader.CheckForCloudEMEnabled)
                {
                    Preferences.CloudEM.UserActivated = false;
                    Log.Info("CheckForCloudEMEnabled is set to false in the config file");
                    return false;
                }

                if (_bInitialized || _bEnrollMailboxInitiated)
                {
                    Log.Debug("Called IsUserActivated previously. The status = " + _bUserActivated, 0);

                    return _bUserActivated;
                }

                string strToken = ConnectionMgr.GetToken();
                if (string.IsNullOrEmpty(strToken))
                    return false;

                string sMailboxID = GlobalFunctions.GetPrimaryMailboxId();
                if (string.IsNullOrWhiteSpace(sMailboxID))
                {
                    WProdCloudLog.Error("CloudEMHelper::IsUserActivated - MailboxID is null", true);
                    return false;
                }
                MailboxID = sMailboxID;
                if(string.IsNullOrEmpty(BaseURL))
                {
                    BaseURL = GetBaseURL(strToken, sMailboxID);
                    // If enrollment is accepted, the method carries on with BaseURL possibly still
                    // empty; activation is then left to the enrollment task once its job
                    // completes.
                    if (string.IsNullOrEmpty(BaseURL) && !TryToEnrollUserMailbox(strToken, sMailboxID))
                    {
                        Log.Info("IsUserActivated - unable to get BaseURL from CloudEM server");
                        _bInitialized = true;
                        return _bEnrollMailboxInitiated;
                    }
                }
                    
                if (!string.IsNullOrEmpty(BaseURL))
                {
                    TryToActivateUser();
                }

                _bInitialized = true;
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.TSClientFailure, oEx, "IsUserActivated");
            }

            // Example: not activated, no activation posted, enrollment accepted gives true; not
            // activated with nothing initiated gives false.
            return !_bUserActivated && !_bActivateUserInitiated ? _bEnrollMailboxInitiated : true;
        }

        /// <summary>
        /// Only when the user isn't activated does it start ActivateCloudEMUser on a worker task.
        /// It then blocks up to about nine seconds until the activation POST is flagged as sent,
        /// while the longer job polling continues on the worker.
        /// </summary>
        protected static void TryToActivateUser()
        {
            Log.TraceEnter();
            try
            {
                _bUserActivated = IsUserActivatedInternal();

                if (!_bUserActivated)
                {
                    Task.Factory.StartNew(() =>
                    {
                        ActivateCloudEMUser();
                    });
                    int iLoop = 1;
                    while (iLoop++ < POST_CALL_TIMEOUT && !_bActivateUserInitiated)
                        Thread.Sleep(1000);
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.TSClientFailure, exc, "TryToActivateUser");
            }
            Log.TraceExit();
        }

        /// <summary>
        /// A null Activated value counts as not activated. When activated, the method stores the
        /// preference and applies the server options.
        /// </summary>
        protected static bool IsUserActivatedInternal()
        {
            bool bActivated = false;
            try
            {
                string strGraphAuthToken = GlobalFunctions.GetGraphAuthToken();
                string strToken = ConnectionMgr.GetToken();
                UserStatusData oResult = WRestCloudEMConnector.CreateInstance(BaseURL, strGraphAuthToken).GetUsers(strToken);
                if (null != oResult)
                {
                    if (oResult.Activated != null)
                        bActivated = (bool)oResult.Activated;
                }

                if (bActivated)
                {
                    Log.Info(string.Format("UserActivated - {0}", bActivated));

                    Preferences.CloudEM.UserActivated = bActivated;

                    // The handler is attached only before options are first stored;
                    // UpdateConfigOptions then sets _oUserOptionsData, so later calls don't attach
                    // it again.
                    if (null == _oUserOptionsData)
                        ConfigFileReader.OnConfigChange += ConfigFileReader_OnConfigChange;

                    UpdateConfigOptions(oResult);
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.TSClientFailure, exc, "IsUserActivatedInternal");
            }
            return bActivated;
        }

        /// <summary>
        /// Waits up to about nine seconds for the enrollment task to finish or flag its job as
        /// accepted, then returns that flag. Because the task's polling lasts minutes, it usually
        /// keeps running after this returns.
        /// </summary>
        protected static bool TryToEnrollUserMailbox(string strToken, string sMailboxID)
        {
            try
            {
                Task<bool> task = Task.Factory.StartNew<bool>(() =>
                {
                    return EnrollUserMailbox(strToken, sMailboxID);
                });
                int iLoop = 1;
                while (!task.IsCompleted && iLoop++ < POST_CALL_TIMEOUT && !_bEnrollMailboxInitiated)
                    Thread.Sleep(1000);
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.TSClientFailure, exc, "TryToEnrollUserMailbox");
            }
            return _bEnrollMailboxInitiated;
        }

        /// <summary>
        /// Needs EnrollmentURL, which only GetBaseURL sets from the discovery response; an empty
        /// token or mailbox ID is fetched again. After the job completes, it retries discovery and
        /// starts activation.
        /// </summary>
        protected static bool EnrollUserMailbox(string strToken, string sMailboxID)
        {
            try
            {
                Log.TraceEnter();
                _bEnrollMailboxInitiated = false;

                if (string.IsNullOrEmpty(EnrollmentURL))
                {
                    Log.TraceExit("EnrollmentURL is empty");
                    return false;
                }

                if (string.IsNullOrEmpty(strToken))
                    strToken = ConnectionMgr.GetToken();
                if (string.IsNullOrEmpty(sMailboxID))
                    sMailboxID = GlobalFunctions.GetPrimaryMailboxId();
                string sUserID = ConnectionMgr.CurrentServer?.LoginUser?.user_id;
                string strGraphAuthToken = GlobalFunctions.GetGraphAuthToken();
                JobPostResponseData oResult = WRestCloudEMConnector.CreateInstance(EnrollmentURL, strGraphAuthToken).EnrollUserMailbox(strToken, sUserID, sMailboxID);

                _bEnrollMailboxInitiated = (null != oResult && null != oResult.JobId);

                // The wait doubles each round, 10, 20, 40, 80, 160, 320 and 640 seconds over the
                // seven rounds iLoop++ < 8 allows, so polling lasts about 21 minutes at most.
                const int POST_CALL_INTERVAL = 10000;
                const int POST_CALL_MAX = 8;
                int iLoop = 1;
                int iTimeInterval = POST_CALL_INTERVAL;
                WaitHandle[] oWaitHandles = new WaitHandle[1] { s_SignalStopEvent};
                while (_bEnrollMailboxInitiated && iLoop++ < POST_CALL_MAX)
                {
                    int eventOccur = WaitHandleWaitAny(oWaitHandles, iTimeInterval);

                    if (JOB_COMPLETED == GetJobStatus(oResult.JobQuery))
                    {
                        _bEnrollMailboxCompleted = true;
                        break;
                    }
                    else
                        iTimeInterval += iTimeInterval;
                }
                if (_bEnrollMailboxCompleted)
                {
                    // _bEnrollMailboxCompleted is already true here, so GetBaseURL gets past its
                    // enrollment-pending check.
                    BaseURL = GetBaseURL(strToken, sMailboxID);

                    if (!string.IsNullOrEmpty(BaseURL))
                        TryToActivateUser();
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.TSClientFailure, exc, "EnrollUserMailbox");
                _bActivateUserInitiated = false;
            }
            Log.TraceExit();
            return _bEnrollMailboxInitiated;
        }

        /// <summary>
        /// Copies server options into ConfigFileReader. An empty suffix or firm ID leaves the local
        /// value, and only the first element of each old-value array is used. Keeping oResult lets
        /// the config-change handler apply it again.
        /// </summary>
        protected static void UpdateConfigOptions(UserStatusData oResult)
        {
            try
            {
                Log.TraceEnter();

                if (null == oResult)
                {
                    Log.Error("UpdateConfigOptions - User Data is Empty");
                    Log.TraceExit();
                    return;
                }

                _oUserOptionsData = oResult;

                string sFolderSuffix = oResult.Options?.LinkedFolderSuffix;
                if (!string.IsNullOrEmpty(sFolderSuffix))
                {
                    Log.Info("UpdateConfigOptions - FolderSuffix is updated from Server - " + sFolderSuffix);
                    ConfigFileReader.FolderSuffix = sFolderSuffix;
                }

                string sFirmId = oResult.Options?.FirmId;
                if(!string.IsNullOrEmpty(sFirmId))
                    ConfigFileReader.FirmID = sFirmId;
                string[] sOldFirmIds = oResult.Options?.OldFirmIds;
                if (sOldFirmIds != null && sOldFirmIds.Length > 0)
                    ConfigFileReader.OldFirmID = sOldFirmIds[0];

                string[] sOldFolderSuffix = oResult.Options?.OldLinkedFolderSuffixes;
                if (sOldFolderSuffix != null && sOldFolderSuffix.Length > 0)
                    ConfigFileReader.FolderSuffix_Old = sOldFolderSuffix[0];

                ConfigFileReader.UpdateDatabaseMappings(oResult.Options?.DatabaseAliases, true);
            }
            catch(Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.TSClientFailure, oEx, "UpdateConfigOptions");
            }
            Log.TraceExit();
        }

        /// <summary>
        /// Runs when the config file changes and reapplies the last server options so they override
        /// the reloaded local values; it does nothing until options have been stored.
        /// </summary>
        private static void ConfigFileReader_OnConfigChange()
        {
            try
            {
                Log.Info("imEMM.Config file has changed, so update the server options...");
                if (null == _oUserOptionsData)
                    return;

                UpdateConfigOptions(_oUserOptionsData);
            }
            catch(Exception exc)
            {
                Log.Warn("Ignore exception", exc);
            }
        }

        /// <summary>
        /// Returns the cached BaseURL without a call when one is set, and an empty string while
        /// enrollment is still running. It never assigns BaseURL itself; callers do. As side
        /// effects it sets _sDiscoveryURL, which GetJobStatus uses, and EnrollmentURL.
        /// </summary>
        public static string GetBaseURL(string strToken, string sMailboxID)
        {
            string strURL = "";
            try
            {
                if (!string.IsNullOrEmpty(BaseURL))
                    return BaseURL;

                if(_bEnrollMailboxInitiated && !_bEnrollMailboxCompleted)
                {
                    Log.Info("GetBaseURL - EnrollMailbox is Initiated, please wait...");
                    return "";
                }

                if (string.IsNullOrEmpty(strToken))
                    strToken = ConnectionMgr.GetToken();
                _sCustomerID = ConnectionMgr.CurrentServer?.CustomerID;
                if (string.IsNullOrEmpty(sMailboxID))
                    sMailboxID = GlobalFunctions.GetPrimaryMailboxId();

                if (string.IsNullOrWhiteSpace(sMailboxID))
                {
                    WProdCloudLog.Error("CloudEMHelper::GetBaseURL - MailboxID is null", true);
                    return "";
                }

                _sDiscoveryURL = ConfigFileReader.CloudEM_BaseURL;
                if (string.IsNullOrEmpty(_sDiscoveryURL))
                    _sDiscoveryURL = ConnectionMgr.CurrentServer?.Url ?? string.Empty;
                // Normalizes to exactly one trailing slash: "a/b//" and "a/b" both become "a/b/".
                _sDiscoveryURL = _sDiscoveryURL.TrimEnd('/') + '/';

                var resp = WRestCloudEMConnector.CreateInstance(_sDiscoveryURL, "").GetDiscoveryAPI(strToken, _sCustomerID, sMailboxID);
                if (null != resp)
                {
                    if (null != resp.Versions && resp.Versions.Length > 0)
                    {
                        // Only the first advertised version is used. EnrollmentURL is set even
                        // when its URL is empty, and that is what lets IsUserActivated fall back
                        // to enrollment after discovery gives no BaseURL.
                        strURL = resp.Versions[0].URL;
                        if (!string.IsNullOrEmpty(strURL))
                            strURL = _sDiscoveryURL + strURL;
                        EnrollmentURL = _sDiscoveryURL + resp.Versions[0].SelfEnrollmentEndPoint;
                    }
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.TSClientFailure, exc, "GetBaseURL");
            }
            return strURL;
        }

        /// <summary>
        /// Posts activation, then polls the job at waits of 5, 10, 20, 40, 80, 160 and 320 seconds,
        /// about 10.5 minutes in all. Polling stops early on the stop signal or on job completion,
        /// and linked folders are loaded only when completion ended it and the user is activated.
        /// </summary>
        public static void ActivateCloudEMUser()
        {
            Log.TraceEnter();
            try
            {
                // Don't try second time if already tried
                if (_bActivateUserInitiated)
                    return ;

                // ActivateUser is async void and returns at its first await, so polling can start
                // before the POST finishes; until _oActivateJob is set, IsActivateJobCompleted
                // finds no job query and reports false.
                ActivateUser();

                const int POST_CALL_INTERVAL = 5000;
                const int POST_CALL_MAX = 8;
                int iLoop = 1;
                int iTimeInterval = POST_CALL_INTERVAL;
                int eventOccur = -1;
                WaitHandle[] oWaitHandles = new WaitHandle[1] { s_SignalStopEvent };
                while (iLoop++ < POST_CALL_MAX)
                {
                    eventOccur = WaitHandleWaitAny(oWaitHandles, iTimeInterval);
                    if (0 == eventOccur || IsActivateJobCompleted())
                        break;
                    else
                        iTimeInterval += iTimeInterval;
                }

                // WaitAny returns 0 only for the stop signal and WaitHandle.WaitTimeout otherwise,
                // so a loop ended by job completion passes the first test.
                if (0 != eventOccur && _bActivateJobCompleted && _bUserActivated)
                {
                    Log.Info("ActivateCloudEMUser - Call GetAllLinkedFoldersAsync for painting..." + _bUserActivated.ToString());
                    LinkedFoldersAsync.GetAllLinkedFoldersAsync();
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.TSClientFailure, exc, "ActivateCloudEMUser");
                _bActivateUserInitiated = false;
            }
            Log.Info("ActivateCloudEMUser - UserActivate Status = " + _bUserActivated);
            Log.TraceExit();
        }

        private static int WaitHandleWaitAny(WaitHandle[] oWaitHandles, int lWaitInterval)
        {
            return WaitHandle.WaitAny(oWaitHandles, lWaitInterval);
        }

        /// <summary>
        /// Detaches the config handler under the same condition Reset uses, then releases one
        /// pending poll wait.
        /// </summary>
        public static void SignalCloseEvent()
        {
            try
            {
                if(null != _oUserOptionsData)
                    ConfigFileReader.OnConfigChange -= ConfigFileReader_OnConfigChange;

                s_SignalStopEvent?.Set();
            }
            catch(Exception exc)
            {
                Log.Warn("Ignore exeption", exc);
            }
        }

        /// <summary>
        /// Without a token it returns before posting, leaving _bActivateUserInitiated false. The
        /// flag turns true only after the POST returns without an exception, which is what
        /// TryToActivateUser's wait loop watches.
        /// </summary>
        protected async static void ActivateUser()
        {
            try
            {
                
                string sGraphAuthToken = GlobalFunctions.GetGraphAuthToken();
                IWCloudEMConnector oConnector = WRestCloudEMConnector.CreateInstance(BaseURL, sGraphAuthToken);
                string strToken = ConnectionMgr.GetToken();
                if (string.IsNullOrEmpty(strToken))
                    return;
                await Task.Run(() =>
                {
                    _oActivateJob = oConnector.ActivateUser(strToken);
                });

                _bActivateUserInitiated = true;
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.TSClientFailure, exc, "ActivateUser");
            }
        }

        /// <summary>
        /// Latches: once the job reports completion, later calls return true without a server call.
        /// Completion also clears the job and re-queries activation, which refreshes the server
        /// options.
        /// </summary>
        public static bool IsActivateJobCompleted()
        {
            bool bCompleted = false;
            if (_bActivateJobCompleted)
                return true;
            try
            {
                string sJobQuery = string.Empty;
                lock (_oLock)
                    sJobQuery = _oActivateJob?.JobQuery;

                if (JOB_COMPLETED == GetJobStatus(sJobQuery))
                {
                    Log.Info("Activate Job completed");

                    _bActivateJobCompleted = true;
                    bCompleted = true;
                    _oActivateJob = null;

                    _bUserActivated = IsUserActivatedInternal();
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.TSClientFailure, exc, "IsActivateJobCompleted");
            }
            return bCompleted;
        }

        /// <summary>
        /// Returns 0 for an empty query or on any exception, so neither ever matches JOB_COMPLETED.
        /// </summary>
        public static int GetJobStatus(string sJobQuery)
        {
            int nStatus = 0;
            try
            {
              if (!string.IsNullOrEmpty(sJobQuery))
              {
                 string strToken = ConnectionMgr.GetToken();
                 nStatus = WRestCloudEMConnector.CreateInstance(_sDiscoveryURL, "").GetJobStatus(strToken, sJobQuery);
              }
           }
           catch (Exception exc)
           {
                 WProdCloudLog.PublishException(ExceptionType.TSClientFailure, exc, "LinkedFoldersForCloudEM::GetJobStatus");
           }
            return nStatus;
        }
    }
}
