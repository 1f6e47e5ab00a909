/*
 * Drives one job's requests to a web service through an ompServiceCtrl instance and turns its
 * string replies into results for the UI. CreateService creates and initialises the control for
 * the job number given to the constructor. Login yields the session ID that SendJobStart,
 * SendJobData, SendJobEnd, SendJobCancel and Logout take, and ReleaseService ends use of the
 * control. ConvertReturn splits each reply into a TRUE, FALSE or WAIT outcome plus detail text,
 * which usually lands in ErrInfo. After login, logout and each job request, ShowMessageIfNecessary
 * shows the service's latest message unless PrevMessage.txt shows it was just seen; that file is
 * shared across processes under a named mutex, and dialogs are capped by StdUtil's semaphores.
 */
#region


using System;
using System.IO;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using ompMonitorUI.Module;

using ompServiceCtrl;

using xUtility;

#endregion
namespace ompMonitorUI
{
    public class WebServerAccess
    {
        /// <summary>
        /// Outcome of a service reply, decided by ConvertReturn from the reply's leading word.
        /// wsrUnknown means the reply started with none of TRUE, FALSE or WAIT.
        /// </summary>
        public enum wsRelsultID
        {
            wsrTrue,
            wsrFalse,
            wsrWait,
            wsrUnknown
        }

        /// <summary>
        /// Created by CreateService. Each request method checks it for null and fails when it is
        /// missing; IsPriorityMFPSuccess does not check.
        /// </summary>
        private ompServiceCtrl.ompServiceCtrl m_webSvcCtrl = null;
        /// <summary>
        /// When true, every public request returns success without calling the service or showing
        /// dialogs, and Login also returns a fixed session ID.
        /// </summary>
        private bool m_bDbgFlag = false;
        /// <summary>
        /// Job number handed to the service control by CreateService, right after port
        /// initialisation.
        /// </summary>
        private uint m_unJobNo = 0;
        /// <summary>
        /// Holds the detail text of the latest reply that carried one. It is not cleared by replies
        /// without detail, so it can hold text from an earlier call. A successful Login puts its
        /// detail into the session ID instead.
        /// </summary>
        public string ErrInfo
        {
            get { return m_sServiceErrInfo; }
            set { m_sServiceErrInfo = value; }
        }
        private string m_sServiceErrInfo = string.Empty;

        /// <summary>
        /// Reply prefixes, matched after the reply is upper-cased, so "true:..." also counts as
        /// TRUE.
        /// </summary>
        public const string STR_RETURNVALUE_TRUE = "TRUE";
        public const string STR_RETURNVALUE_FALSE = "FALSE";
        public const string STR_RETURNVALUE_WAIT = "WAIT";

        /// <summary>
        /// Stored under StdUtil.GetUserDataPath. It holds the last recorded message text followed
        /// directly by its job ID.
        /// </summary>
        private const string STR_PREVMESSAGE_FILE = "PrevMessage.txt";
        private string prevMessage = string.Empty;
        private string prevMessageID = string.Empty;

        /// <summary>
        /// The mutex name is system-wide, so all processes using PrevMessage.txt take turns. A wait
        /// longer than MUTEX_PREVMESSAGE_WAIT milliseconds is abandoned.
        /// </summary>
        private const string STR_MUTEX_PREVMESSAGE = "MUTEX_PREVMESSAGE_SUPE1_100831";
        private const int MUTEX_PREVMESSAGE_WAIT = 1500;

        /// <summary>
        /// Codes given to UtilErr.SetLastError, one per exception type caught in SendJobData and
        /// ConvertReturn. ERR_ID_CM_WEBSERSVC_ERR covers everything else.
        /// </summary>
        private const uint ERR_ID_CM_WEBSERSVC_ERR = 199;
        private const uint ERR_ID_CM_WEBSERSVC_ERR_ARGUMENTNULL = 103;
        private const uint ERR_ID_CM_WEBSERSVC_ERR_ARGUMENT = 104;
        private const uint ERR_ID_CM_WEBSERSVC_ERR_RANK = 116;
        private const uint ERR_ID_CM_WEBSERSVC_ERR_ARGUMENTOUTOFRANGE = 117;
        private const uint ERR_ID_CM_WEBSERSVC_ERR_INVALIDCAST = 120;
        private const uint ERR_ID_CM_WEBSERSVC_ERR_ARRAYTYPEMISMATCH = 123;

        /// <summary>
        /// ジョブ番号により、ジョブのステータス表示の対象となるジョブを決定し、WebServerAccessクラスを生成
        /// </summary>
        /// <param name="JobNo">ステータス表示対象となるジョブのジョブ番号</param>
        public WebServerAccess(uint JobNo)
        {
            // Only stores the job number; no service control exists until CreateService runs.
            this.m_unJobNo = JobNo;
        }

        /// <summary>
        /// 印刷サーバーのWebServiceを初期化し、他のメソッドを動作可能な状態にします。
        /// </summary>
        /// <param name="sServerName1">接続先印刷サーバー　1台目のサーバー名</param>
        /// <param name="PortNo1">接続先印刷サーバー　1台目のポートNo</param>
        /// <param name="sServerName2">接続先印刷サーバー　2台目のサーバー名</param>
        /// <param name="PortNo2">接続先印刷サーバー　2台目のポートNo</param>
        /// <returns></returns>
        public bool CreateService( string sServerName1, int PortNo1, string sServerName2, int PortNo2 )
        {
            if (m_bDbgFlag) { return true; }
            try
            {
                 //WebService制御生成
                m_webSvcCtrl = new ompServiceCtrl.ompServiceCtrl();
                if (m_webSvcCtrl != null)
                {
                    string sReturn = string.Empty;
                    sReturn = m_webSvcCtrl.PortInitialize( sServerName1, PortNo1, sServerName2, PortNo2 );
                    // The job number is set whatever PortInitialize returned.
                    m_webSvcCtrl.SetJobNo(m_unJobNo);
                    wsRelsultID wsrID = wsRelsultID.wsrUnknown;
                    string s1stStr = string.Empty;
                    string s2edStr = string.Empty;
                    // A parsed reply returns true only for TRUE, so WAIT counts as failure here.
                    // Log suffix (1) marks a parsed non-TRUE reply; (2) marks an unparsed reply,
                    // which falls through to false.
                    if ( ConvertReturn( sReturn, ref wsrID, ref s1stStr, ref s2edStr ) == true )
                    {
                        if ( s2edStr.Length > 0 )
                        {
                            m_sServiceErrInfo = s2edStr;
                        }
                        if (wsrID != wsRelsultID.wsrTrue)
                        {
                            Sp1LogManage.WriteLog("CreateService:PortInitialize-(1):", string.Empty, sReturn);
                        }
                        return ( wsrID == wsRelsultID.wsrTrue? true: false );
                    }
                    else
                    {
                        Sp1LogManage.WriteLog("CreateService:PortInitialize-(2):", string.Empty, sReturn);
                    }
                }
            }
            catch ( Exception ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR );
                // Any exception records ERR_ID_CM_WEBSERSVC_ERR, logs it with the message, and
                // returns false.
                Sp1LogManage.WriteLog("CreateService:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            return false;
        }

        /// <summary>
        /// WebServiceの使用を終了します。
        /// </summary>
        /// <returns></returns>
        public bool ReleaseService()
        {
            if ( m_bDbgFlag )
            {
                return true;
            }
            try
            {
                // When CreateService never created the control there is nothing to release, and
                // the method returns false.
                if ( m_webSvcCtrl != null )
                {
                    string sReturn = string.Empty;
                    sReturn = m_webSvcCtrl.UnInitialize();
                    wsRelsultID wsrID = wsRelsultID.wsrUnknown;
                    string s1stStr = string.Empty;
                    string s2edStr = string.Empty;
                    if ( ConvertReturn( sReturn, ref wsrID, ref s1stStr, ref s2edStr ) == true )
                    {
                        if ( s2edStr.Length > 0 )
                        {
                            m_sServiceErrInfo = s2edStr;
                        }
                        if (wsrID != wsRelsultID.wsrTrue)
                        {
                            Sp1LogManage.WriteLog("ReleaseService:UnInitialize-(1):", string.Empty, sReturn);
                        }
                        return ( wsrID == wsRelsultID.wsrTrue? true: false );
                    }
                    else
                    {
                        Sp1LogManage.WriteLog("ReleaseService:UnInitialize-(2):", string.Empty, sReturn);
                    }
                }
            }
            catch ( Exception ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR );
                Sp1LogManage.WriteLog("ReleaseService:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            return false;
        }

        /// <summary>
        /// P下DB接続ポートへのログイン要求を行います。
        /// </summary>
        /// <param name="sSessID"></param>
        /// <returns></returns>
        public bool Login( ref string sSessID, bool bRetry )
        {
            if ( m_bDbgFlag )
            {
                sSessID = "IDYYYYMMDDhhmmss-99999999";
                return true;
            }
            try
            {
                wsRelsultID wsrID = wsRelsultID.wsrUnknown;
                if ( m_webSvcCtrl == null ) return false;

                string sReturn = string.Empty;
                sReturn = m_webSvcCtrl.Opm_ReqPortLogin( 0 );
                // Passing bRetry forces the dialog even when the same message and job ID were
                // recorded last time; every other request uses the non-forced form.
                ShowMessageIfNecessary(bRetry);
                string s1stStr = string.Empty;
                string s2edStr = string.Empty;
                if ( ConvertReturn( sReturn, ref wsrID, ref s1stStr, ref s2edStr ) == true )
                {
                    // The session ID is cleared on any parsed reply and set only on TRUE, from the
                    // text after "TRUE" and one separator character; e.g. "TRUE:ABC1" gives
                    // "ABC1". On FALSE or WAIT that text goes to ErrInfo instead.
                    sSessID = string.Empty;
                    if ( wsrID == wsRelsultID.wsrTrue )
                    {
                        sSessID = s2edStr;
                    }
                    else if ( s2edStr.Length > 0 )
                    {
                        m_sServiceErrInfo = s2edStr;
                    }
                    if (wsrID != wsRelsultID.wsrTrue)
                    {
                        Sp1LogManage.WriteLog("Login:Opm_ReqPortLogin-(1):", sSessID, sReturn);
                    }
                    return ( wsrID == wsRelsultID.wsrTrue? true: false );
                }
                else
                {
                    // On an unparsed reply, sSessID keeps whatever value the caller passed in.
                    Sp1LogManage.WriteLog("Login:Opm_ReqPortLogin-(2):", sSessID, sReturn);
                }
            }
            catch ( Exception ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR );
                Sp1LogManage.WriteLog("Login:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            return false;
        }

        /// <summary>
        /// P下DB接続ポートへログアウト要求を行います。
        /// </summary>
        /// <returns></returns>
        public bool Logout( string sSessID )
        {
            if ( m_bDbgFlag )
            {
                return true;
            }
            try
            {
                if ( m_webSvcCtrl == null ) return false;

                string sReturn = string.Empty;
                sReturn = m_webSvcCtrl.Opm_ReqPortLogout( sSessID );
                // The service's message is checked before the reply is parsed, so a dialog can
                // appear even when this request fails.
                ShowMessageIfNecessary();
                wsRelsultID wsrID = wsRelsultID.wsrUnknown;
                string s1stStr = string.Empty;
                string s2edStr = string.Empty;
                if ( ConvertReturn( sReturn, ref wsrID, ref s1stStr, ref s2edStr ) == true )
                {
                    if ( s2edStr.Length > 0 )
                    {
                        m_sServiceErrInfo = s2edStr;
                    }
                    if (wsrID != wsRelsultID.wsrTrue)
                    {
                        Sp1LogManage.WriteLog("Logout:Opm_ReqPortLogout-(1):", sSessID, sReturn);
                    }
                    return ( wsrID == wsRelsultID.wsrTrue? true: false );
                }
                else
                {
                    Sp1LogManage.WriteLog("Logout:Opm_ReqPortLogout-(2):", sSessID, sReturn);
                }
            }
            catch ( Exception ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR );
                Sp1LogManage.WriteLog("Logout:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            return false;
        }

        /// <summary>
        /// OPトランスポートに対して指定したジョブのステータスを監視開始を要求します、
        /// OPトランスポートによりステータス変化時にWiseエージェントにコールバックイベントが発行されます。
        /// </summary>
        /// <param name="sServerName">データホスト名</param>
        /// <param name="PortNo">ポートNo</param>
        /// <returns></returns>
        public wsRelsultID SendJobStart( string sSessID, string sServerName, int PortNo )
        {
            if ( m_bDbgFlag )
            {
                return wsRelsultID.wsrTrue;
            }
            try
            {
                // Unlike the bool methods, this returns the outcome itself, so callers can see
                // wsrWait. A missing control or an unparsed reply gives wsrUnknown; an exception
                // gives wsrFalse.
                wsRelsultID wsrID = wsRelsultID.wsrUnknown;
                if ( m_webSvcCtrl == null ) return wsrID;

                string sReturn = string.Empty;
                sReturn = m_webSvcCtrl.Opm_ReqSendJobStart( sSessID, sServerName, PortNo );
                ShowMessageIfNecessary();
                string s1stStr = string.Empty;
                string s2edStr = string.Empty;
                if ( ConvertReturn( sReturn, ref wsrID, ref s1stStr, ref s2edStr ) == true )
                {
                    if ( s2edStr.Length > 0 )
                    {
                        m_sServiceErrInfo = s2edStr;
                    }
                    if (wsrID != wsRelsultID.wsrTrue)
                    {
                        // The failure log has no (1)/(2) suffix, and an unparsed reply is not
                        // logged here.
                        Sp1LogManage.WriteLog("SendJobStart:Opm_ReqSendJobStart:", sSessID, sReturn);
                    }
                }
                return wsrID;
            }
            catch ( Exception ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR );
                Sp1LogManage.WriteLog("SendJobStart:", UtilErr.GetLastError().ToString(), ex.Message);
                return wsRelsultID.wsrFalse;
            }
        }

        /// <summary>
        /// OPトランスポートに対してジョブに添付するデータファイルを要求します。
        /// </summary>
        /// <param name="sSessID"></param>
        /// <param name="nDataSize">バイナリデータサイズ</param>
        /// <param name="arData">バイナリデータ</param>
        /// <returns></returns>
        public bool SendJobData( string sSessID, int nIndex, long nDataSize, ref byte[] arData )
        {
            if ( m_bDbgFlag )
            {
                return true;
            }
            try
            {
                if ( m_webSvcCtrl == null ) return false;

                string sReturn = string.Empty;
                // Copies the first nDataSize bytes into an array of exactly that size, so the
                // caller's buffer may be larger; e.g. a 4096-byte buffer with nDataSize 1000 sends
                // 1000 bytes. An nDataSize larger than arData makes Array.Copy throw
                // ArgumentException, which is caught below.
                byte [] data = new byte[nDataSize];
                Array.Copy( arData, 0, data, 0, (int)( nDataSize ) );
                sReturn = m_webSvcCtrl.Opm_ReqSendJobData( sSessID, nIndex, data, data.Length );
                ShowMessageIfNecessary();
                wsRelsultID wsrID = wsRelsultID.wsrUnknown;
                string s1stStr = string.Empty;
                string s2edStr = string.Empty;
                if ( ConvertReturn( sReturn, ref wsrID, ref s1stStr, ref s2edStr ) == true )
                {
                    if ( s2edStr.Length > 0 )
                    {
                        m_sServiceErrInfo = s2edStr;
                    }
                    if (wsrID != wsRelsultID.wsrTrue)
                    {
                        Sp1LogManage.WriteLog("SendJobData:Opm_ReqSendJobData-(1):", sSessID, sReturn);
                    }
                    return ( wsrID == wsRelsultID.wsrTrue? true: false );
                }
                else
                {
                    Sp1LogManage.WriteLog("SendJobData:Opm_ReqSendJobData-(2):", sSessID, sReturn);
                }
            }
            catch ( ArgumentNullException ex )
            {
                // The catches run most specific first. ArgumentNullException and
                // ArgumentOutOfRangeException derive from ArgumentException, so they must stay
                // above its catch to keep their own codes.
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR_ARGUMENTNULL );
                Sp1LogManage.WriteLog("SendJobData:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            catch ( ArrayTypeMismatchException ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR_ARRAYTYPEMISMATCH );
                Sp1LogManage.WriteLog("SendJobData:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            catch ( RankException ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR_RANK );
                Sp1LogManage.WriteLog("SendJobData:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            catch ( InvalidCastException ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR_INVALIDCAST );
                Sp1LogManage.WriteLog("SendJobData:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            catch ( ArgumentOutOfRangeException ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR_ARGUMENTOUTOFRANGE );
                Sp1LogManage.WriteLog("SendJobData:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            catch ( ArgumentException ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR_ARGUMENT );
                Sp1LogManage.WriteLog("SendJobData:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            catch ( Exception ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR );
                Sp1LogManage.WriteLog("SendJobData:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            return false;
        }
        
        /// <summary>
        /// OPトランスポートに対してジョブの終了を要求します。
        /// </summary>
        /// <param name="sSessID">セッションID</param>
        /// <param name="sDocName">文書名</param>
        /// <param name="nTotalPage">総ページ数</param>
        /// <returns></returns>
        public bool SendJobEnd( string sSessID, string sDocName, int nTotalPage )
        {
            if ( m_bDbgFlag )
            {
                return true;
            }
            try
            {
                if ( m_webSvcCtrl == null ) return false;

                string sReturn = string.Empty;
                sReturn = m_webSvcCtrl.Opm_ReqSendJobEnd( sSessID, sDocName, nTotalPage );
                ShowMessageIfNecessary();
                wsRelsultID wsrID = wsRelsultID.wsrUnknown;
                string s1stStr = string.Empty;
                string s2edStr = string.Empty;
                if ( ConvertReturn( sReturn, ref wsrID, ref s1stStr, ref s2edStr ) == true )
                {
                    if ( s2edStr.Length > 0 )
                    {
                        m_sServiceErrInfo = s2edStr;
                    }
                    if (wsrID != wsRelsultID.wsrTrue)
                    {
                        Sp1LogManage.WriteLog("SendJobEnd:Opm_ReqSendJobEnd-(1):", sSessID, sReturn);
                    }
                    return ( wsrID == wsRelsultID.wsrTrue? true: false );
                }
                else
                {
                    Sp1LogManage.WriteLog("SendJobEnd:Opm_ReqSendJobEnd-(2):", sSessID, sReturn);
                }
            }
            catch ( Exception ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR );
                Sp1LogManage.WriteLog("SendJobEnd:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            return false;
        }

        /// <summary>
        /// OPトランスポートへジョブキャンセルを要求する
        /// </summary>
        /// <param name="sSessID">セッションID</param>
        /// <returns>true:要求完了　false:失敗</returns>
        public bool SendJobCancel(string sSessID)
        {
            if (m_bDbgFlag)
            {
                return true;
            }

            try
            {
                if (m_webSvcCtrl == null)
                {
                    return false;
                }

                string sReturn = string.Empty;

                sReturn = m_webSvcCtrl.Opm_ReqSendJobCancel(sSessID);

                ShowMessageIfNecessary();

                wsRelsultID wsrID = wsRelsultID.wsrUnknown;
                string s1stStr = string.Empty;
                string s2edStr = string.Empty;

                if (ConvertReturn(sReturn, ref wsrID, ref s1stStr, ref s2edStr) == true)
                {
                    if (s2edStr.Length > 0)
                    {
                        m_sServiceErrInfo = s2edStr;
                    }

                    if (wsrID != wsRelsultID.wsrTrue)
                    {
                        // These log labels use the service call name with no method prefix.
                        Sp1LogManage.WriteLog("Opm_ReqSendJobCancel-(1):", sSessID, sReturn);
                    }

                    return (wsrID == wsRelsultID.wsrTrue ? true : false);
                }
                else
                {
                    Sp1LogManage.WriteLog("Opm_ReqSendJobCancel-(2):", sSessID, sReturn);
                }
            }
            catch (Exception ex)
            {
                UtilErr.SetLastError(ERR_ID_CM_WEBSERSVC_ERR);
                Sp1LogManage.WriteLog("SendJobCancel:", UtilErr.GetLastError().ToString(), ex.Message);
            }

            return false;
        }

        public bool IsPriorityMFPSuccess()
        {
            // CreateService must have run first, because this delegates without a null check.
            return this.m_webSvcCtrl.IsPriorityMFPSuccess();
        }

        private void ShowMessageIfNecessary()
        {
            this.ShowMessageIfNecessary(false);
        }

        /// <summary>
        /// レジストリのロケールが「ja」の場合OPトランスポートのJa結果を表示する。
        /// レジストリのロケールがjaでない場合はOPトランスポートから発行されたEn結果を
        /// 表示する（OPトランスポートの不具合仕様に対応するため）
        /// </summary>
        /// <param name="isForceDisp">前回と同じ結果でMessageBoxを表示するかどうか</param>
        private void ShowMessageIfNecessary(bool isForceDisp)
        {
            // Reads the result the control kept from the latest request. Every caller has already
            // checked m_webSvcCtrl for null.
            ompServiceCtrl.OpmSpoolResultNotifierInfo resultInfo = m_webSvcCtrl.GetLastResult();

            //スレッド言語をレジストリのロケールに変更
            Program.SetLoaclCulture();

            if (resultInfo.IsExistedMessage() == false)
            {
                return;
            }

            // Picks the text for the registry language setting, which is an empty string when the
            // key or value is missing.
            string message = resultInfo.GetMessage(StdUtil.GetRegistryValueLanguage());
            string messageID = resultInfo.JobID;

            //今回受取った結果が前回と同じであればメッセージを表示しない
            if (this.IsRecievdMessage(message, messageID) == true && isForceDisp == false) return;

            // The record is rewritten before the empty check, so even an empty message replaces
            // the previous one. It is also saved before the dialog opens, so a check made while
            // the dialog is up already sees it as received.
            this.WriteRecievedMessage(message, messageID);

            if (string.IsNullOrEmpty(message) == false)
            {
                // Info and Warning dialogs are capped by the shared semaphores and may be skipped
                // silently. Any other type, including null, gets a plain box that is always shown.
                switch (resultInfo.MessageType)
                {
                    case "Info":
                        WebServerAccess.ShowInfoMessage(message);
                        break;

                    case "Warning":
                        WebServerAccess.ShowWarningMessage(message);
                        break;

                    default:
                        this.ShowNormalMessage(message);
                        break;
                }
            }
        }

        /// <summary>
        /// 「情報」ダイアログを表示する。
        /// 表示個数の制限があり、規定個数以上表示される場合は表示されない。
        /// </summary>
        /// <param name="message">ダイアログに表示するメッセージ</param>
        public static void ShowInfoMessage(string message)
        {
            // The limit is read from user settings on every call; zero or a negative value turns
            // info dialogs off entirely.
            UserCustomInfo userCustomInfo = new UserCustomInfo(StdUtil.GetUserDataPath());
            int maxInfoMessageBoxNum = userCustomInfo.GetMaxInfoMessageBoxNum();

            if (maxInfoMessageBoxNum <= 0) return;

            Semaphore semaphore = StdUtil.GetInfoMessageBoxSemaphoreObject(maxInfoMessageBoxNum);
            if (semaphore == null) return;

            // With a zero timeout, when every slot is held by an open dialog in any process, the
            // message is dropped rather than queued.
            if (semaphore.WaitOne(0, false) == true)
            {
                try
                {
                    MessageBox.Show(message, Properties.Resources.App_TitleName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    // The slot is returned only after the user closes the modal box, so the count
                    // tracks dialogs still on screen.
                    semaphore.Release();
                }
            }
        }

        /// <summary>
        /// 「警告」ダイアログを表示する。
        /// 表示個数の制限があり、規定個数以上表示される場合は表示されない。
        /// </summary>
        /// <param name="message">ダイアログに表示するメッセージ</param>
        public static void ShowWarningMessage(string message)
        {
            UserCustomInfo userCustomInfo = new UserCustomInfo(StdUtil.GetUserDataPath());
            int maxWarningMessageBoxNum = userCustomInfo.GetMaxWarningMessageBoxNum();

            // Same scheme as ShowInfoMessage, but with its own limit and semaphore, so warnings
            // never use up info slots.
            if (maxWarningMessageBoxNum <= 0) return;

            Semaphore semaphore = StdUtil.GetWarningMessageBoxSemaphoreObject(maxWarningMessageBoxNum);
            if (semaphore == null) return;

            if (semaphore.WaitOne(0, false) == true)
            {
                try
                {
                    MessageBox.Show(message, Properties.Resources.App_TitleName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    semaphore.Release();
                }
            }
        }

        /// <summary>
        /// メッセージをアイコンなしのダイアログで表示する
        /// </summary>
        /// <param name="message">ダイアログに表示するメッセージ</param>
        private void ShowNormalMessage(string message)
        {
            // No semaphore limits this box, and it blocks until closed.
            MessageBox.Show(message, Properties.Resources.App_TitleName, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// 前回受取った結果かどうかを判定する
        /// </summary>
        /// <param name="message">確認するメッセージ</param>
        /// <returns>true:前回受取った結果　false:前回と異なる結果</returns>
        private bool IsRecievdMessage(string message,string messageID)
        {
            bool result = false;
            bool owned = false;

            // Not owned at creation; ownership comes from WaitOne below, whether or not this call
            // creates the mutex.
            Mutex mutex = new Mutex(false, STR_MUTEX_PREVMESSAGE);
            if (mutex == null)
            {
                return false;
            }

            try
            {
                //Mutex処理開始
                owned = mutex.WaitOne(MUTEX_PREVMESSAGE_WAIT, false);
                if (owned == false)
                {
                    //1.5秒以内に取得できない場合は前回と異なる結果として扱う
                    return false;
                }

                // A missing or unreadable file throws; the empty catch swallows it and the message
                // counts as new.
                string path = Path.Combine(StdUtil.GetUserDataPath(), STR_PREVMESSAGE_FILE);
                using (StreamReader sr = new StreamReader(path, Encoding.UTF8))
                {
                    string previousMessage = sr.ReadToEnd();
                    // Exact comparison against the saved text; e.g. message "Done" with job ID
                    // "J7" matches a file holding "DoneJ7".
                    if (previousMessage == message+messageID)
                    {
                        result = true;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Released only when WaitOne took it; a timed-out wait owns nothing.
                if (owned)
                {
                    mutex.ReleaseMutex();
                }
                mutex.Close();
            }

            return result;
        }

        /// <summary>
        /// 前回受取ったメッセージを保存する
        /// </summary>
        /// <param name="message">書き込むメッセージ</param>
        private void WriteRecievedMessage(string message,string messageID)
        {
            bool owned = false;
            // Uses the same mutex as IsRecievdMessage, so reads and writes of PrevMessage.txt in
            // this class do not overlap.
            Mutex mutex = new Mutex(false, STR_MUTEX_PREVMESSAGE);
            if (mutex == null)
            {
                return;
            }

            try
            {
                //Mutex処理開始
                owned = mutex.WaitOne(MUTEX_PREVMESSAGE_WAIT, false);
                if (owned == false)
                {
                    // On timeout the record is left unchanged, so this message is not recognised
                    // as a repeat next time.
                    return;
                }

                string path = Path.Combine(StdUtil.GetUserDataPath(), STR_PREVMESSAGE_FILE);
                // The file is overwritten, not appended to, so it holds only the latest pair.
                // Write errors are swallowed by the empty catch.
                using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8))
                {
                    sw.Write(message+messageID);
                }
            }
            catch
            {
            }
            finally
            {
                if (owned)
                {
                    mutex.ReleaseMutex();
                }
                mutex.Close();
            }
        }

        private bool ConvertReturn( string sReturn, ref wsRelsultID wsrID, ref string s1stStr, ref string s2edStr )
        {
            try
            {
                // Resets the outcome. s1stStr and s2edStr keep the caller's values when the reply
                // has no detail, which is why callers pass them in empty.
                wsrID = wsRelsultID.wsrUnknown;
                string s = sReturn.ToUpper();
                // The prefix is tested on the upper-cased copy, but detail is cut from the
                // original and keeps its case. For example, "False:Timeout" gives wsrFalse,
                // "False" and "Timeout". The one character after the word is skipped, so "TRUE" or
                // "TRUE:" alone leaves s2edStr unchanged.
                if ( s.IndexOf( STR_RETURNVALUE_TRUE ) == 0 )
                {
                    s1stStr = sReturn.Substring( 0, 4 );
                    wsrID = wsRelsultID.wsrTrue;
                    if ( sReturn.Length > 5 )
                    {
                        s = sReturn;
                        s2edStr = s.Remove( 0, 5 );
                    }
                }
                else if ( s.IndexOf( STR_RETURNVALUE_FALSE ) == 0 )
                {
                    s1stStr = sReturn.Substring( 0, 5 );
                    wsrID = wsRelsultID.wsrFalse;
                    if ( sReturn.Length > 6 )
                    {
                        s = sReturn;
                        s2edStr = s.Remove( 0, 6 );
                    }
                }
                else if ( s.IndexOf( STR_RETURNVALUE_WAIT ) == 0 )
                {
                    s1stStr = sReturn.Substring( 0, 4 );
                    wsrID = wsRelsultID.wsrWait;
                    if ( sReturn.Length > 5 )
                    {
                        s = sReturn;
                        s2edStr = s.Remove( 0, 5 );
                    }
                }

                // A reply that starts with none of the three words, including an empty string,
                // returns false. A null reply throws and is caught below as a general error.
                if ( wsrID == wsRelsultID.wsrUnknown )
                {
                    return false;
                }

                return true;
            }
            catch ( ArgumentOutOfRangeException ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR_ARGUMENTOUTOFRANGE );
                Sp1LogManage.WriteLog("ConvertReturn:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            catch ( Exception ex )
            {
                UtilErr.SetLastError( ERR_ID_CM_WEBSERSVC_ERR );
                Sp1LogManage.WriteLog("ConvertReturn:", UtilErr.GetLastError().ToString(), ex.Message);
            }
            return false;
        }
    }
}
