/*
 * Sends a print job over a plain TCP connection to one of two multifunction devices and reports
 * how each step ended. PortInitialize first probes the primary device with a timed connect, then
 * the secondary device, and records which one answered. Opm_ReqSendJobStart opens the job
 * connection and Opm_ReqSendJobData writes the chunks to it. Opm_ReqSendJobEnd then waits briefly
 * for a read error before it closes everything; Opm_ReqSendJobCancel closes early instead. The job
 * steps report through PostprocessingByResult, which either sends a binary-serialized result on a
 * new thread to a configured announce host or keeps it for GetLastResult. SetAnnounceMachineInfo
 * and SetJobNo feed that report, so they belong before the job steps.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.InteropServices;

using Draviria.UMP.OMP.Util;

namespace ompServiceCtrl
{
    /// <summary>
    /// Instance fields carry one job's connection, stream, chosen device and job number from call
    /// to call. A job's calls therefore go to the same instance, in order.
    /// </summary>
    public class ompServiceCtrl
    {
        /// <summary>
        /// 警告メッセージ種別文字列
        /// </summary>
        private const string MESSAGE_TYPE_WARNING = "Warning";
        /// <summary>
        /// 情報メッセージ種別文字列
        /// </summary>
        private const string MESSAGE_TYPE_INFO = "Info";

        /// <summary>
        /// プリント処理メッセージリソースID(1台目の複合機で印刷)
        /// </summary>
        private const string MESSAGE_SEND_PRI_SUCCESS = "NotifyMsg_Pri_Success";
        /// <summary>
        /// プリント処理メッセージリソースID(2台目の複合機で印刷)
        /// </summary>
        private const string MESSAGE_SEND_SEC_SUCCESS = "NotifyMsg_Sec_Success";

        /// <summary>
        /// プリント処理メッセージリソースID(Job送信エラー)
        /// </summary>
        private const string MESSAGE_SEND_JOBERROR = "Notify_JobSend_Error";

        /// <summary>
        /// Value stored in m_Conn_Success_dest when the probe of the primary device succeeds. It is
        /// compared as a string by IsPriorityMFPSuccess and by Opm_ReqSendJobEnd.
        /// </summary>
        private const string CONN_SUCCESS_DEST_PRI = "1";
        /// <summary>
        /// Value stored when only the secondary device answered the probe.
        /// </summary>
        private const string CONN_SUCCESS_DEST_SEC = "2";

        /// <summary>
        /// Milliseconds that ConnectOpen waits for the connect callback before it treats the device
        /// as unreachable.
        /// </summary>
        private const int m_Timeout = 4000;

        protected const int AUTHEN_WAITTIME = 5 * 1000;
        protected const int AUTHEN_RETRYCOUNT = 5 + 1;

        /// <summary>
        /// TCPクライアント変数
        /// </summary>
        private System.Net.Sockets.TcpClient m_objTCPClient;

        /// <summary>
        /// ネットワークストリーム
        /// </summary>
        private System.Net.Sockets.NetworkStream m_objNetworkStream;

        /// <summary>
        /// Set only when no announce host is configured; it stays null until the first such result.
        /// </summary>
        private OpmSpoolResultNotifierInfo lastSpoolResult = null;
        private int announceMachinePort;
        /// <summary>
        /// Joined with the machine name to form the job number sent with every result.
        /// </summary>
        private uint jobNo;

        // セッションID（スレッドセーフにする為staticで定義）
        private static long m_lSessionID = 0;
        /// <summary>
        /// Shared by all instances, so the counter increment and the ID formatting in GetSessionID
        /// happen as one step.
        /// </summary>
        private static object m_locker = new object();

        // 印刷実行完了したMFPを切り分けるために使用
        private string m_Conn_Success_dest = null;

        /// <summary>
        /// Signalled by beginReadCallBack and reset at the start of Opm_ReqSendJobEnd, which waits
        /// on it.
        /// </summary>
        private ManualResetEvent beginReadEvent = new ManualResetEvent(false);
        // beginReadCallBack で切断を検知したら false
        private bool beginReadConnected = true;

        /// <summary>
        /// Empty means results are stored locally rather than announced; SetAnnounceMachineInfo
        /// changes it.
        /// </summary>
        private string announceMachine = string.Empty;
        /// <summary>
        /// Number of retries after the first failed announce. With the check cnt &gt; 3, a result
        /// is attempted at most four times.
        /// </summary>
        private int announceRetryCnt = 3;
        /// <summary>
        /// Milliseconds used as SendTimeout on the announce socket. It limits writes only, not the
        /// connect.
        /// </summary>
        private int announceTimeout = 10000;

        /// <summary>
        /// Returned as is by IsErrorJobDelete; no code here changes it from true.
        /// </summary>
        private bool isErrorJobDelete = true;

        public ompServiceCtrl()
        {
            // Configures the LogManage logger that WriteLog relies on, before anything is logged.
            LogManage.IsOwn = true;
            LogManage.DeleteLogFileDay = 10;
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     複合機とのポート接続を作成する</summary>
        /// <param name="sServerName1">
        ///     サーバ名(1台目)</param>
        /// <param name="nPortNo1">
        ///     ポート番号(1台目)</param>
        /// <param name="sServerName2">
        ///     サーバ名(2台目)</param>
        /// <param name="nPortNo2">
        ///     ポート番号(2台目)</param>
        /// <returns>実行結果</returns>
        /// ------------------------------------------------------------------------------
        public string PortInitialize(string sServerName1, int nPortNo1, string sServerName2, int nPortNo2)
        {
            bool bServ1PortOpen = false;
            bool bServ2PortOpen = false;

            // Cleared first so that a destination from an earlier job cannot carry over. It stays
            // null when both devices fail.
            this.m_Conn_Success_dest = null;

            try
            {
                // Open main/priority mfp
                try
                {
                    // ConnectOpen only checks that the device is reachable and then closes the
                    // probe socket. The job connection itself is opened later by
                    // Opm_ReqSendJobStart.
                    ConnectOpen(sServerName1, nPortNo1);
                    bServ1PortOpen = true;
                }
                catch (SocketException)
                {
                    // ConnectOpen turns every failure into a SocketException, so this catch covers
                    // timeouts, refusals and unknown hosts alike.
                    bServ1PortOpen = false;
                }
                if (bServ1PortOpen)
                {
                    this.m_Conn_Success_dest = CONN_SUCCESS_DEST_PRI;
                }
                else
                {
                    // Open sub/secondary mfp
                    if (!string.IsNullOrEmpty(sServerName2))
                    {
                        try
                        {
                            ConnectOpen(sServerName2, nPortNo2);
                            bServ2PortOpen = true;
                        }
                        catch (SocketException)
                        {
                            bServ2PortOpen = false;
                        }
                        if (bServ2PortOpen)
                        {
                            this.m_Conn_Success_dest = CONN_SUCCESS_DEST_SEC;
                        }
                    }
                }

                // When neither device answers, a warning carrying the job-error message is
                // reported, and the plain "False" string is returned.
                if (!bServ1PortOpen && !bServ2PortOpen)   // 2台ともにConnect失敗の場合
                {
                    OpmSpoolResult spoolResult = new OpmSpoolResult();
                    spoolResult.result = false.ToString();
                    spoolResult.aryMessage = this.MakeLanguagesStringArray(MESSAGE_SEND_JOBERROR);
                    spoolResult.messageType = MESSAGE_TYPE_WARNING;
                    this.PostprocessingByResult(spoolResult);
                    return spoolResult.result;
                }

                // Success returns "True" without calling PostprocessingByResult, so nothing is
                // announced or stored for a successful probe.
                return true.ToString();
            }
            //通信エラー
            catch (Exception e)
            {
                OpmSpoolResult spoolResult = new OpmSpoolResult();
                spoolResult.result = false.ToString() + ":" + e.Message + "(Client)";
                spoolResult.aryMessage = this.MakeLanguagesStringArray(MESSAGE_SEND_JOBERROR);
                spoolResult.messageType = MESSAGE_TYPE_WARNING;
                this.PostprocessingByResult(spoolResult);
                return spoolResult.result;
            }
            //例外
            finally
            {
            }
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        /// メッセージ通知先情報を設定する
        /// </summary>
        /// ------------------------------------------------------------------------------
        public void SetAnnounceMachineInfo(string sMachineName, int nPort)
        {
            this.announceMachine = sMachineName;
            // Removes a leading double backslash, so "\\host" becomes "host", a name the TCP
            // client can resolve. sMachineName must not be null.
            if (this.announceMachine.StartsWith(@"\\"))
            {
                this.announceMachine = this.announceMachine.Substring(2);
            }
            this.announceMachinePort = nPort;
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        /// ジョブ番号を設定する
        /// </summary>
        /// ------------------------------------------------------------------------------
        public void SetJobNo(uint spoolJobNo)
        {
            // Example: machine name PC01 with job 42 is reported as "PC01-42".
            this.jobNo = spoolJobNo;
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     クラスの初期化</summary>
        /// <returns>実行結果</returns>
        /// ------------------------------------------------------------------------------
        public string UnInitialize()
        {
            // 例外処理
            try
            {
                // Only drops the references and does not close them. Closing is done by
                // Opm_ReqPortLogout, Opm_ReqSendJobEnd and Opm_ReqSendJobCancel.
                this.m_objTCPClient = null;
                this.m_objNetworkStream = null;

                return true.ToString();
            }
            catch (Exception e)
            {
                return false.ToString() + ":" + e.Message + "(Client)";
            }
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     複合機への印刷ジョブ実行前処理</summary>
        /// <param name="nMode">
        ///     通信モード</param>
        /// <returns>
        ///     セッションID</returns>
        /// ------------------------------------------------------------------------------
        public string Opm_ReqPortLogin(int nMode)
        {
            // 例外処理
            try
            {
                OpmSpoolResult spoolResult = new OpmSpoolResult();
                // The result is "True:" followed by the session ID from GetSessionID, and it is
                // reported like any other step.
                spoolResult.result = this.GetSessionID();
                
                PostprocessingByResult(spoolResult);
                return spoolResult.result;

            }
            catch (Exception e)
            {
                // GetSessionID logs and rethrows, so its failures are reported here as a job-send
                // warning.
                OpmSpoolResult spoolResult = new OpmSpoolResult();
                spoolResult.result = false.ToString() + ":" + e.Message + "(Client)";
                spoolResult.aryMessage = this.MakeLanguagesStringArray(MESSAGE_SEND_JOBERROR);
                spoolResult.messageType = MESSAGE_TYPE_WARNING;

                PostprocessingByResult(spoolResult);
                return spoolResult.result;
            }
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     複合機への印刷ジョブ実行終了処理</summary>
        /// <param name="sSessionID">
        ///     セッションID</param>
        /// <returns>
        ///     実行結果</returns>
        /// ------------------------------------------------------------------------------
        public string Opm_ReqPortLogout(string sSessionID)
        {
            // 例外処理
            try
            {
                // Clientからの接続Socketを閉じる
                try
                {
                    // Closes the stream before the client that owns it. Either may be null if the
                    // job never reached Start or Data.
                    if (this.m_objNetworkStream != null)
                    {
                        this.m_objNetworkStream.Close();
                    }
                    if (this.m_objTCPClient != null)
                    {
                        this.m_objTCPClient.Close();
                    }
                }
                catch (Exception e)
                {
                    OpmSpoolResult spoolResult = new OpmSpoolResult();
                    // This failure string also carries the stack trace, unlike the other steps.
                    spoolResult.result = false.ToString() + ":" + "[OpmWebService-Error]Message=" + e.Message + ",StackTrace=" + e.StackTrace + "(Client)";
                    spoolResult.aryMessage = this.MakeLanguagesStringArray(MESSAGE_SEND_JOBERROR);
                    spoolResult.messageType = MESSAGE_TYPE_WARNING;

                    PostprocessingByResult(spoolResult);
                    return spoolResult.result;
                }

                // The success result has no message, and its message type keeps OpmSpoolResult's
                // default.
                OpmSpoolResult spoolResultOK = new OpmSpoolResult();
                spoolResultOK.result = true.ToString();

                PostprocessingByResult(spoolResultOK);
                return spoolResultOK.result;
            }
            catch (Exception e)
            {
                // Failures raised while reporting are returned directly without
                // PostprocessingByResult, so they are neither announced nor stored.
                return false.ToString() + ":" + "[Opm_ReqPortLogout-Exception]:Message=" + e.Message + ",StackTrace=" + e.StackTrace;
            }
            finally
            {
            }
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     印刷ジョブ送信</summary>
        /// <param name="sSessionID">
        ///     セッションID</param>
        /// <param name="sServerName">
        ///     サーバ名</param>
        /// <param name="nPortNo">
        ///     ポート番号</param>
        /// <returns>
        ///     実行結果</returns>
        /// ------------------------------------------------------------------------------
        public string Opm_ReqSendJobStart(string sSessionID, string sServerName, int nPortNo)
        {

            // 例外処理
            try
            {
                // An existing client is reused. A new one connects to the given server straight
                // away, and that connect is not bounded by m_Timeout.
                if (this.m_objTCPClient == null)
                {

                    // This constructor connects at once and throws SocketException if it cannot.
                    // The catch below reports that as a job-send warning.
                    this.m_objTCPClient = new System.Net.Sockets.TcpClient(sServerName, nPortNo);
                }
                OpmSpoolResult spoolResult = new OpmSpoolResult();
                spoolResult.result = true.ToString();

                PostprocessingByResult(spoolResult);
                return spoolResult.result;
            }
            catch (Exception e)
            {
                OpmSpoolResult spoolResult = new OpmSpoolResult();
                spoolResult.result = false.ToString() + ":" + e.Message + "(Client)";
                spoolResult.aryMessage = this.MakeLanguagesStringArray(MESSAGE_SEND_JOBERROR);
                spoolResult.messageType = MESSAGE_TYPE_WARNING;

                PostprocessingByResult(spoolResult);
                return spoolResult.result;
            }
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     印刷ジョブ送信結果確認</summary>
        /// <param name="sSessionID">
        ///     セッションID</param>
        /// <param name="nIndex">
        ///     スタートアドレス</param>
        /// <param name="arStmData">
        ///     印刷ジョブデータ</param>
        /// <param name="nSize">
        ///     送信サイズ</param>
        /// <returns>
        ///     実行結果</returns>
        /// ------------------------------------------------------------------------------
        public string Opm_ReqSendJobData(string sSessionID, int nIndex, byte[] arStmData, int nSize)
        {
            // 例外処理
            try
            {
                // Needs the client created by Opm_ReqSendJobStart; without it the call throws and
                // the failure is reported. The stream is kept so that Opm_ReqSendJobEnd and the
                // close paths can close it.
                this.m_objNetworkStream = this.m_objTCPClient.GetStream();

                // Writes bytes 0 to nSize-1 of arStmData. If nSize is larger than the array, Write
                // throws and the chunk is reported as failed.
                this.m_objNetworkStream.Write(arStmData, 0, nSize);
                this.m_objNetworkStream.Flush();

                OpmSpoolResult spoolResult = new OpmSpoolResult();
                spoolResult.result = true.ToString();

                PostprocessingByResult(spoolResult);
                return spoolResult.result;
            }
            catch (Exception e)
            {
                OpmSpoolResult spoolResult = new OpmSpoolResult();
                spoolResult.result = false.ToString() + ":" + e.Message + "(Client)";
                spoolResult.aryMessage = this.MakeLanguagesStringArray(MESSAGE_SEND_JOBERROR);
                spoolResult.messageType = MESSAGE_TYPE_WARNING;

                PostprocessingByResult(spoolResult);
                return spoolResult.result;

            }
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     印刷ジョブ送信確認(最終データ確認)</summary>
        /// <param name="sSessionID">
        ///     セッションID</param>
        /// <param name="sDocumentName">
        ///     ドキュメント名</param>
        /// <param name="nTotalPage">
        ///     総ページ数</param>
        /// <returns>
        ///     実行結果</returns>
        /// ------------------------------------------------------------------------------
        public string Opm_ReqSendJobEnd(string sSessionID, string sDocumentName, int nTotalPage)
        {
            // 例外処理
            try
            {
                this.WriteLog("Opm_ReqSendJobEnd");

                // Milliseconds allowed for the pending read to finish before the job is treated as
                // delivered.
                int timeout = 1000;
                // Both are reset before each read so that a disconnect flag or signal from an
                // earlier job cannot leak into this one.
                this.beginReadConnected = true;
                this.beginReadEvent.Reset();

                byte[] result = new byte[1024];
                // The bytes read are discarded. The read only shows whether the device connection
                // fails. The stream is passed as state so the callback can end the read on it. If
                // nothing happens within the timeout, the wait returns and the job counts as
                // successful.
                this.m_objNetworkStream.BeginRead(result, 0, result.Length, new AsyncCallback(this.beginReadCallBack), this.m_objNetworkStream);
                this.beginReadEvent.WaitOne(timeout);

                // Only an exception from EndRead clears this flag. A read that completes normally,
                // including one returning 0 bytes, leaves it true.
                if (!this.beginReadConnected)
                {   // 切断検知
                    this.WriteLog(sSessionID + ":Opm_ReqSendJobEnd Connection Disconnected!");
                    // The thrown exception sends control to the catch below, which reports a
                    // job-send warning.
                    throw new Exception();                   
                }

                // Clientからの接続Socketを閉じる
                if (this.m_objNetworkStream != null)
                {
                    // Closing while the read is still pending makes the callback's EndRead throw
                    // ObjectDisposedException, which the callback ignores. The fields are nulled
                    // so the next Opm_ReqSendJobStart creates a new client.
                    this.m_objNetworkStream.Close();
                    this.m_objNetworkStream = null;
                }
                if (this.m_objTCPClient != null)
                {
                    this.m_objTCPClient.Close();
                    this.m_objTCPClient = null;
                }
                OpmSpoolResult spoolResult = new OpmSpoolResult();
                spoolResult.result = true.ToString();

                // Any value other than "1", including "2" and null when PortInitialize did not
                // succeed, selects the secondary-device success message.
                if (this.m_Conn_Success_dest == CONN_SUCCESS_DEST_PRI)
                {
                    spoolResult.aryMessage = this.MakeLanguagesStringArray(MESSAGE_SEND_PRI_SUCCESS);
                }
                else
                {
                    spoolResult.aryMessage = this.MakeLanguagesStringArray(MESSAGE_SEND_SEC_SUCCESS);
                }
                spoolResult.messageType = MESSAGE_TYPE_INFO;
                PostprocessingByResult(spoolResult);
                return spoolResult.result;
            }
            catch (Exception e)
            {
                // Logs the exception type, message, stack trace and any inner message before
                // reporting the failure.
                this.WriteLog(string.Format("Opm_ReqSendJobEnd caught {0} exception", e.GetType().ToString()));
                this.WriteLog(e.Message);
                this.WriteLog(e.StackTrace);
                if (e.InnerException != null)
                {
                    this.WriteLog(e.InnerException.Message);
                }

                OpmSpoolResult spoolResult = new OpmSpoolResult();
                spoolResult.result = false.ToString() + ":" + e.Message + "(Client)";
                spoolResult.aryMessage = this.MakeLanguagesStringArray(MESSAGE_SEND_JOBERROR);
                spoolResult.messageType = MESSAGE_TYPE_WARNING;

                PostprocessingByResult(spoolResult);
                return spoolResult.result;
            }

        }

        #region DocumentNameValidation
        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     印刷データの入力</summary>
        /// <param name="sDocumentName">
        ///     ドキュメント名</param>
        /// <returns>
        ///     true  :OK
        ///     false :NG</returns>
        /// ------------------------------------------------------------------------------
        public bool IsValidDocumentName(string sDocumentName)
        {
            // Logs the name together with its UTF-16LE bytes, for example "A" appears as 41-00.
            // sDocumentName must not be null.
            this.WriteLog(string.Format("check document name '{0}'({1})", sDocumentName, BitConverter.ToString(Encoding.Unicode.GetBytes(sDocumentName))));

            // IndexOfAny gives the first position of any listed character, or -1 when the name
            // contains none of them.
            int index = sDocumentName.IndexOfAny(xmlNotParsableCharcters);
            if (index == -1)
            {
                this.WriteLog("not contain invalid character");
                return true;
            }
            else
            {
                this.WriteLog("contain invalid character");
                return false;
            }
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        /// change invalid character to valid character
        /// </summary>
        /// <param name="sBeforeConvertDocumentNameString">ドキュメント名(変換前)</param>
        /// <returns>ドキュメント名(変換後)</returns>
        /// ------------------------------------------------------------------------------
        public string ConvertValidDocumentName(string sBeforeConvertDocumentNameString)
        {
            string afterConvertDocumentNameString = "";

            // Each listed character is dropped, not replaced. For example, "a" + (char)0x01 + "b"
            // becomes "ab".
            foreach (char ch in sBeforeConvertDocumentNameString)
            {
                bool flg = false;
                foreach (char xmlNotParsableCharcter in this.xmlNotParsableCharcters)
                {
                    if (ch == xmlNotParsableCharcter)
                    {
                        flg = true;
                        break;
                    }
                }
                // Only characters absent from the list are appended. Tab, line feed and carriage
                // return are not listed, so they are kept.
                if (flg == false)
                {
                    afterConvertDocumentNameString += ch;
                }
            }

            this.WriteLog(string.Format("converted to '{0}'({1})", afterConvertDocumentNameString, BitConverter.ToString(Encoding.Unicode.GetBytes(afterConvertDocumentNameString))));

            return afterConvertDocumentNameString;
        }

        /// <summary>
        /// Holds the control characters below 0x20 other than tab, line feed and carriage return,
        /// plus U+FFFE and U+FFFF. XML 1.0 does not allow any of these in a document.
        /// </summary>
        readonly char[] xmlNotParsableCharcters = new char[] 
        {            
            // unicode 16bit fixed value ( http://www.w3.org/TR/2008/REC-xml-20081126/#charsets )
            (char)0x0000, (char)0x0001, (char)0x0002, (char)0x0003, (char)0x0004, (char)0x0005, (char)0x0006, (char)0x0007,(char)0x0008, (char)0x000B, (char)0x000C, (char)0x000E, (char)0x000F,
            (char)0x0010, (char)0x0011, (char)0x0012, (char)0x0013, (char)0x0014, (char)0x0015, (char)0x0016, (char)0x0017,(char)0x0018, (char)0x0019, (char)0x001A, (char)0x001B, (char)0x001C, (char)0x001D, (char)0x001E, (char)0x001F,
            (char)0xFFFE, (char)0xFFFF, 
        };
        #endregion
        #region implicit cancel

        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     印刷ジョブキャンセル</summary>
        /// <param name="sSessionID">
        ///     セッションID</param>
        /// <returns>
        ///     実行結果</returns>
        /// ------------------------------------------------------------------------------
        public string Opm_ReqSendJobCancel(string sSessionID)
        {
            // 例外処理
            try
            {
                // Clientからの接続Socketを閉じる
                this.WriteLog("Opm_ReqSendJobCancel");

                // Closes whatever the job has opened. Cancelling before Start or Data finds null
                // fields and still reports success.
                if (this.m_objNetworkStream != null)
                {
                    this.m_objNetworkStream.Close();
                }

                if (this.m_objTCPClient != null)
                {
                    this.m_objTCPClient.Close();
                }
                
                OpmSpoolResult spoolResult = new OpmSpoolResult();
                spoolResult.result = true.ToString();
                PostprocessingByResult(spoolResult);
                return spoolResult.result;
            }
            catch (Exception e)
            {
                OpmSpoolResult spoolResult = new OpmSpoolResult();
                spoolResult.result = false.ToString() + ":" + e.Message + "(Client)";
                spoolResult.aryMessage = this.MakeLanguagesStringArray(MESSAGE_SEND_JOBERROR);
                spoolResult.messageType = MESSAGE_TYPE_WARNING;

                PostprocessingByResult(spoolResult);
                return spoolResult.result;
            }
        }
        #endregion

        /// ------------------------------------------------------------------------------
        /// <summary>
        /// 結果を取得する。
        /// </summary>
        /// <returns></returns>
        /// ------------------------------------------------------------------------------
        public OpmSpoolResultNotifierInfo GetLastResult()
        {
            // Updated only when no announce host is set. Before any result it returns null.
            return this.lastSpoolResult;
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        /// 印刷ジョブ削除フラグを返却する
        /// </summary>
        /// <returns></returns>
        /// ------------------------------------------------------------------------------
        public bool IsErrorJobDelete()
        {
            return this.isErrorJobDelete;
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        /// プライオリティ宛先の成功判定
        /// </summary>
        /// <returns></returns>
        /// ------------------------------------------------------------------------------
        public bool IsPriorityMFPSuccess()
        {
            // True only when the most recent PortInitialize reached the primary device.
            if (this.m_Conn_Success_dest == CONN_SUCCESS_DEST_PRI)
            {
                return true;
            }
            return false;
        }

        #region Certificate
        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     コールバック処理（証明書の検証を行うために必要）</summary>
        /// <param name="sender">
        ///     Objectクラス</param>
        /// <param name="certificate">
        ///     X509Certificateクラス</param>
        /// <param name="chainSsl">
        ///     X509Chainクラス</param>
        /// <param name="sslPolicyErrors">
        ///     SslPolicyErrorsクラス</param>
        /// <returns>
        ///     true 、エラーなし</returns>
        /// ------------------------------------------------------------------------------
        private static bool CertificateValidationCallback(object sender,
                                                          System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                                                          System.Security.Cryptography.X509Certificates.X509Chain chainSsl,
                                                          SslPolicyErrors sslPolicyErrors)
        {
            // A certificate is accepted only when the chain and name checks report no SSL policy
            // errors.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        #endregion

        private void PostprocessingByResult(OpmSpoolResult spoolResult)
        {
            // Example: machine PC01 with job number 7 gives "PC01-7".
            string responseJobNo = string.Format("{0}-{1}", System.Environment.MachineName, this.jobNo);
            OpmSpoolResultNotifierInfo info = new OpmSpoolResultNotifierInfo(spoolResult.result, spoolResult.messageType, spoolResult.aryMessage, responseJobNo);

            // With an announce host set, the result is sent and lastSpoolResult is left unchanged.
            // Only an empty message type stops the send; a null type does not equal string.Empty,
            // so that result is still sent.
            if (this.announceMachine != string.Empty)
            {
                if (spoolResult.messageType != string.Empty)
                {
                    AnnounceSpoolResult(info);
                }
            }
            else
            {
                // Without an announce host, every result overwrites the previous one, whatever its
                // message type.
                this.lastSpoolResult = info;
            }
        }

        private void AnnounceSpoolResult(OpmSpoolResultNotifierInfo info)
        {
            // Each result gets its own thread and the caller returns at once. Several
            // announcements can therefore run together and arrive in any order.
            Thread announceThread = new Thread(AnnounceSpoolResultThread);
            announceThread.Start(info);
        }

        private void AnnounceSpoolResultThread(Object objNotifyInfo)
        {
            try
            {
                OpmSpoolResultNotifierInfo info = (OpmSpoolResultNotifierInfo)objNotifyInfo;
                // The result is serialized once, and the same bytes are reused on every retry.
                byte[] data = Object2Binary(info);
                this.WriteLog(string.Format("{0}: Main-Start\r\n", DateTime.Now.ToShortTimeString()));

                int cnt = 0;
                // Each attempt connects, writes all the bytes and breaks on success. There is no
                // pause between attempts.
                while (true)
                {
                    this.WriteLog(string.Format("{0}: Start\r\n", DateTime.Now.ToShortTimeString()));
                    this.WriteLog(string.Format("{0}: Machine:{1}, Port:{2}\r\n", DateTime.Now.ToShortTimeString(), this.announceMachine, this.announceMachinePort));
                    System.Net.Sockets.TcpClient client = null;
                    try{
                        client = new System.Net.Sockets.TcpClient(this.announceMachine, this.announceMachinePort);
                        client.SendTimeout = this.announceTimeout;
                        System.Net.Sockets.NetworkStream ns = client.GetStream();
                        ns.Write(data, 0, data.Length);
                        this.WriteLog(string.Format("{0}: Success\r\n", DateTime.Now.ToShortTimeString()));
                        break;
                    }catch (Exception e){
                        this.WriteLog(string.Format("{0}: Error:{1}\r\n", DateTime.Now.ToShortTimeString(), e.Message));
                        cnt++;
                        // Trace: failures raise cnt to 1, 2 and 3 and the loop continues; the
                        // fourth failure makes cnt 4, which is more than 3, so the loop ends.
                        if (cnt > this.announceRetryCnt)
                        {
                            // The rethrow is absorbed by the empty outer catch, so a final failure
                            // appears only in the log.
                            throw;
                        }
                    }finally{
                        WriteLog(string.Format("{0}: Finally\r\n", DateTime.Now.ToShortTimeString()));
                        // The client is closed whether or not the write succeeded.
                        if (client != null)
                        {
                            // Runs on every attempt, including the successful one, because break
                            // also passes through finally.
                            client.Close();
                        }
                    }
                }
            }catch{
            }
        }

        private byte[] Object2Binary(Object obj)
        {
            System.IO.MemoryStream ms = null;
            byte[] buffer = null;
            try
            {
                ms = new System.IO.MemoryStream();
                // BinaryFormatter needs the object's type to be marked serializable, and the
                // receiver must deserialize it with a matching type.
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                // バイナリフォーマッタでシリアル化　
                bf.Serialize(ms, obj);

                // Serializeしたデータを用意しておいたバッファに格納する　
                buffer = ms.ToArray();
            }
            finally
            {
                ms.Close();
            }
            
            return buffer;
        }

        private string[] MakeLanguagesStringArray(string messageID)
        {
            int languageCnt = 0;
            try
            {
                // The number of languages comes from a resource string. If it cannot be parsed,
                // the exception is logged and null is returned, so the result carries no messages.
                languageCnt = int.Parse(Resource.ompServiceCtrl.NotifyMessage_Lang_Count);
            }
            catch (Exception e)
            {
                this.WriteLog(e.Message);
                this.WriteLog(e.StackTrace);
                return null;
            }
            // A count of zero or less also yields null rather than an empty array.
            if (languageCnt <= 0)
            {
                return null;
            }
            string[] messages = new string[languageCnt];
            for (int i = 0; i < languageCnt; i++)
            {
                // Names are numbered from 01. For example, "Notify_JobSend_Error" with i = 0
                // becomes "Notify_JobSend_Error_01". ResourceManager.GetString returns null for a
                // missing name, leaving a null entry.
                string messageName = string.Format("{0}_{1:D2}", messageID, (i + 1));
                messages[i] = Resource.ompServiceCtrl.ResourceManager.GetString(messageName);
            }
            return messages;
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     OG Informationログ記録処理 </summary>
        /// <param name="data">
        ///     出力文言</param>
        /// ------------------------------------------------------------------------------
        private void WriteLog(string data)
        {
            // Every log line in this class passes through here as an info entry.
            LogManage.WriteInfoLog(0, data);
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     セッションID取得</summary>
        /// <returns>セッションID</returns>
        /// ------------------------------------------------------------------------------
        private string GetSessionID()
        {
            string sSessionID;
            DateTime tCurrent;

            // 例外処理
            try
            {
                sSessionID = "";

                // The counter is static, so the lock makes each read and increment one step across
                // all instances. Two calls in the same millisecond still get different suffixes.
                lock (m_locker)
                {
                    sSessionID = "";
                    tCurrent = new DateTime();
                    tCurrent = DateTime.Now;
                    sSessionID = string.Format("{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2}{6:d3}",
                                               tCurrent.Year, tCurrent.Month, tCurrent.Day, tCurrent.Hour, tCurrent.Minute, tCurrent.Second, tCurrent.Millisecond);
                    // The ID is "ID", then year (4 digits), month, day, hour, minute and second (2
                    // each), millisecond (3), a hyphen and the counter. Counter 7 gives the suffix
                    // -00000007.
                    sSessionID = "ID" + sSessionID + "-" + string.Format("{0:d8}", m_lSessionID);
                    m_lSessionID++;
                }
                // The "True:" prefix matches the result format of the other steps.
                return true.ToString() + ":" + sSessionID;
            }
            catch (Exception e)
            {
                this.WriteLog("GetSessionID [Exception]: Message = " + e.Message + ", StackTrace = " + e.StackTrace);
                // エラー処理を行わず、Throwのみ行う
                throw;
            }
        }

        #region changePortInitializeSequence
        /// <summary>
        /// サーバ接続
        /// </summary>
        /// <param name="sServerName">ホスト名orIPアドレス</param>
        /// <param name="iPortNo">ポート番号</param>
        private void ConnectOpen(string sServerName, int iPortNo)
        {
            // A fresh event per call lets the connect callback wake only this wait.
            ManualResetEvent reset = new ManualResetEvent(false);
            reset.Reset();
            TcpClient client = null;
            try
            {
                try
                {
                    // IPアドレスの書式をチェック
                    IPAddress ipaddress;
                    // An IP literal gets a client of the matching address family, so IPv6
                    // addresses connect too. A host name uses the default client.
                    if (IPAddress.TryParse(sServerName, out ipaddress))
                    {
                        // inter-Netwooks決め打ちではなく、IPアドレスからきめる
                        client = new TcpClient(ipaddress.AddressFamily);
                        client.BeginConnect(ipaddress, iPortNo, ConnectCallback, reset);
                    }
                    else
                    {
                        client = new TcpClient();
                        client.BeginConnect(sServerName, iPortNo, ConnectCallback, reset);
                    }

                    // A timeout after 4000 ms counts as failure. The event is also set when the
                    // connect fails, so success is checked separately below.
                    if (!reset.WaitOne(m_Timeout))
                    {
                        throw new SocketException();
                    }
                }
                catch (Exception)
                {
                    // Every failure becomes a SocketException, which is the only exception type
                    // PortInitialize catches for the probe.
                    throw new SocketException();
                }

                // The callback fires on success and on failure alike, so the socket's Connected
                // state decides the result.
                if (!client.Client.Connected)
                {
                    throw new SocketException();
                }
            }
            finally
            {
                if (client != null)
                {
                    // The probe socket is always closed, whether or not the connect succeeded.
                    client.Close();
                    client = null;
                }
            }
        }
        private void ConnectCallback(IAsyncResult result)
        {
            // Only signals the waiting ConnectOpen; the connect result is read from the socket
            // there.
            ManualResetEvent reset = (ManualResetEvent)result.AsyncState;
            reset.Set();
        }

        /// <summary>
        /// NetworkStreamのEndRead呼び出し
        /// </summary>
        /// <param name="ar">BeginReadで渡された結果</param>
        private void beginReadCallBack(IAsyncResult ar)
        {
            try
            {
                // BeginRead に渡したストリーム(ジョブ終了後に閉じたものなら ObjectDisposedException)
                ((System.Net.Sockets.NetworkStream)ar.AsyncState).EndRead(ar);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception)
            {
                // Any other read error marks the connection as lost, which makes Opm_ReqSendJobEnd
                // report failure.
                this.beginReadConnected = false;
            }
            finally
            {
                // Set in finally so the wait in Opm_ReqSendJobEnd ends as soon as the read
                // finishes, whatever the outcome.
                beginReadEvent.Set();
            }
        }
        #endregion
    }
}
