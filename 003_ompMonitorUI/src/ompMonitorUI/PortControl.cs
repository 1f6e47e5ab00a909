/*
 * Forwards job data that arrives on a named pipe to a web service session in chunks, then ends the
 * job with an end or cancel notice once a trailer block that starts with a break key has arrived.
 * CreatePipe takes two named mutexes, reads user settings, logs in through WebServerAccess, starts
 * the pipe server and, unless authentication was cancelled, sends a job start notice and releases
 * the Ready mutex. The pipe server then calls OnRecvMonitor for each block. It buffers up to
 * MAX_JOBDATA_SIZE bytes, uses CheckBreakKey to split payload from the trailer, and uses
 * ConvDataInfo to read the trailer's fields. ClosePipe releases any mutex still held, stops the
 * pipe, sends a cancel if no end or cancel notice has gone out, logs out and releases the service.
 * The buffer, its read size, the search position, the session id and the flags live in fields
 * shared by all of these calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using weltarel.Michigan.Jlc.Pipe;

using System.Windows.Forms;


namespace ompMonitorUI {
    /// <summary>
    /// An instance serves one session at a time: CreatePipe sets m_sSessionID, m_nTransCount and
    /// the flags, OnRecvMonitor advances them per block, and ClosePipe reads them to decide which
    /// closing notices to send.
    /// </summary>
    internal class PortControl {
    	/// <summary>
    	/// Result of ConvDataInfo; it stays NON_JUDG until the first trailer field equals
    	/// DATA_END_EOF or DATA_END_CANCEL.
    	/// </summary>
    	private enum ompEndType{
    		NON_JUDG = -1,
    		END_DOC = 0,
    		CANCEL_DOC = 1,
    	}
    	/// <summary>
    	/// Return of CheckBreakKey: Unknown only after a caught exception, DataHalfway when the
    	/// valid data ends partway through a key match, DataContinue when no key was found, DataEnd
    	/// when the whole key was found.
    	/// </summary>
    	private enum ompBreakState {
    		Unknown = -2,
    		DataHalfway = -1,
    		DataContinue = 0,
    		DataEnd = 1,
    	}
    	private enum ompState {
    		DataHalfway = -1,
    		DataContinue = 0,
    		DataEnd = 1,
    	}
    	//WebServer接続制御
    	protected byte[] m_aBreakKey = new byte[]{0x40,0x40,0xd,(byte)'S',(byte)'p',(byte)'1',(byte)'_',(byte)'M',(byte)'P',(byte)'M',(byte)'_',(byte)'P',(byte)'o',(byte)'r',(byte)'t',0xA,0x40,0x40};
    	/// <summary>
    	/// 128 * 1024 = 131072 bytes of payload at most per buffer; m_aJobData is allocated one
    	/// byte larger.
    	/// </summary>
    	protected const long MAX_JOBDATA_SIZE = (128 * 1024);
    	/// <summary>
    	/// Default pause in milliseconds between SendJobStart attempts, used when the extended
    	/// settings give no AuthenWaitTime.
    	/// </summary>
    	protected const int AUTHEN_WAITTIME  = 5000;         //認証リトライ間隔
    	/// <summary>
    	/// Default number of SendJobStart attempts, used when the extended settings give no
    	/// AuthenRetryCount.
    	/// </summary>
    	protected const int AUTHEN_RETRYCOUNT = 6;           //認証リトライ回数
    	/// <summary>
    	/// Compared with the first tab-separated trailer field, after any zero byte right before
    	/// the tab has been dropped.
    	/// </summary>
    	protected const string DATA_END_EOF = "EOF";         //終了データ　EOF（正常）
    	protected const string DATA_END_CANCEL = "CANCEL";   //終了データ　CANCEL（中止）
        /// <summary>
        /// Created in CreatePipe for the given job number and used for every service call: create,
        /// login, start, data, end, cancel, logout and release.
        /// </summary>
        private WebServerAccess m_NetworkAccess = null;      //WebServer制御クラス（pt-inter.dll）
    	private PipeServer m_PipeServer = null;              //パイプ制御クラス（pt-pipe.dll）
    	/// <summary>
    	/// Allocated on the first received block and kept afterwards; ClosePipe resets the counters
    	/// that describe it but not the array itself.
    	/// </summary>
    	private byte[] m_aJobData = null;                    //取得データ
    	/// <summary>
    	/// Count of valid bytes at the start of m_aJobData; the capping in OnRecvMonitor keeps it
    	/// at or below MAX_JOBDATA_SIZE.
    	/// </summary>
    	private long m_nJobDataReadSize = 0;                 //伝文バッファ長（バイト）
    	/// <summary>
    	/// Offset from which CheckBreakKey resumes, so bytes already searched are not searched
    	/// again; it returns to 0 whenever a send moves the data.
    	/// </summary>
    	private long m_nSeachPosition = 0;                   //終了ブレークキー検索開始位置
        /// <summary>
        /// Filled by Login; while it is non-empty, ClosePipe sends a logout and possibly a cancel.
        /// </summary>
        private string m_sSessionID = String.Empty;          //セッション識別子
        /// <summary>
        /// True from a successful job start until an end notice, an abort, a send error or
        /// ClosePipe; the final notice in OnRecvMonitor is sent only while it is true.
        /// </summary>
        private bool   m_bProcessExecute = false;            //処理制御

        /// <summary>
        /// Named mutexes that other processes can wait on; this instance holds both from CreatePipe
        /// until they are released, Ready first on success and Cancel at close.
        /// </summary>
        private System.Threading.Mutex _mutexReady = null;
        private System.Threading.Mutex _mutexCancel = null;
        /// <summary>
        /// These flags let ClosePipe release only a mutex that is still held, because ReleaseMutex
        /// on a mutex the thread does not own throws ApplicationException.
        /// </summary>
        private bool m_bMutexReadyOwned = false;             //Ready用Mutexを所有中
        private bool m_bMutexCancelOwned = false;            //Cancel用Mutexを所有中

        /// <summary>
        /// Sequence number passed with each SendJobData; it is increased only after a successful
        /// send and reset to 0 when a job starts.
        /// </summary>
        private int m_nTransCount = 0;                       //送信カウント
    	//MFPルーティング用
    	private int    m_PortNo1 = 0;
    	private int    m_PortNo2 = 0;
    	/// <summary>
    	/// The address and port that CreateService actually reached, chosen by
    	/// IsPriorityMFPSuccess, and passed to SendJobStart.
    	/// </summary>
    	private int    m_ConnSuccessPortNO = 0;
    	private string m_ConnectionMFP1 = String.Empty;
    	private string m_ConnectionMFP2 = String.Empty;
    	private string m_ConnSuccessMFP = String.Empty;
    	//認証関係
    	private string m_sMutexReadyName        = String.Empty;					//認証結果のMutex名(Ready用)
    	private string m_sMutexCancelName       = String.Empty;					//認証結果のMutex名(Cancel用)
        /// <summary>
        /// Cleared before authentication; when it is set after login, CreatePipe skips the job
        /// start and releases both mutexes.
        /// </summary>
        private bool m_bAuthenCancel = false;                // ユーザーキャンセルフラグ
        /// <summary>
        /// Set by OnRecvMonitor once an end or cancel notice has been attempted, so ClosePipe does
        /// not send a second cancel.
        /// </summary>
        private bool m_bSendCompleted = false;               // 正常完了通知済みフラグ
        public bool AuthenCancel {
            get { return m_bAuthenCancel; }
        }
        /// <summary>
        /// Reports m_bProcessExecute, so it reads true only while a started job has not yet ended,
        /// aborted or failed.
        /// </summary>
        public bool Sendring
        {
            get { return m_bProcessExecute; }
        }

        //========================================================================
        //処理名: Create
        //機能　: パイプ接続（WebServer認証、Job通知）
        //引数　: パイプ名、Mutex名
        //戻り値: ture（成功）、false（失敗）
        //========================================================================
        public bool CreatePipe(string sPipeName, string sMutexReadyName, string sMutexCancelName, uint JobNo) {
            // Every exception ends with false and a cleared m_bProcessExecute; an
            // ApplicationException, such as one from a mutex call, is logged as 124, and any other
            // exception as 200.
            try {
                //FSSTOP後に、再開した時に、古いPipeServerが残っているため、解除を行う。
                if (m_PipeServer != null) {
                    // Stop runs before Dispose, and the field is cleared so that the checks below
                    // begin with no server referenced.
                    m_PipeServer.Stop();
                    m_PipeServer.Dispose();
                    m_PipeServer = null;
                }

                // Only empty strings are rejected here; a null name is not equal to String.Empty
                // and passes on to the calls below.
                if ((sPipeName == String.Empty) || (sMutexReadyName == String.Empty) || (sMutexCancelName == String.Empty)) {
                    UtilErr.SetLastError(201);
                    Sp1LogManage.WriteLog("Create:", UtilErr.GetLastError().ToString(), String.Empty);
                    return false;
                }

				// Receives from each Mutex constructor whether the mutex was newly created, which
				// decides whether this thread already owns it.
				bool createFlag = false;
				//Mutexを作成する時にアクセス権を指定する
				//Everyone全員に許可するアクセス権を作成する
                System.Security.Principal.SecurityIdentifier securityIdentifier =
										new System.Security.Principal.SecurityIdentifier(
											System.Security.Principal.WellKnownSidType.WorldSid, null);
				//SecurityIdentifierからNTAccountに変換する
				System.Security.Principal.NTAccount account = securityIdentifier.Translate(typeof(System.Security.Principal.NTAccount))
															as System.Security.Principal.NTAccount;
				//Mutexを作成する
				System.Security.AccessControl.MutexSecurity mutexSecurity = new System.Security.AccessControl.MutexSecurity();
				//すべてのアクセスを許可するルールを作成する
				System.Security.AccessControl.MutexAccessRule rule = new System.Security.AccessControl.MutexAccessRule(
										account.ToString(),System.Security.AccessControl.MutexRights.FullControl,
										System.Security.AccessControl.AccessControlType.Allow);
				//Mutexにアクセスルールを追加する
				mutexSecurity.AddAccessRule(rule);
				// Both mutexes are owned by this thread, with full control for Everyone, so waiters
				// in other sessions or processes block until authentication finishes. A mutex of the
				// same name that already exists is opened and then waited for.
				_mutexReady  = new Mutex(true, sMutexReadyName,  out createFlag, mutexSecurity);
				// When the named mutex already existed, the constructor grants no ownership, so
				// WaitOne blocks until the other holder releases it; after this step the thread
				// owns the mutex either way.
				if (!createFlag) {
					_mutexReady.WaitOne();
				}
				// The owned flag is set only once ownership is certain, so ClosePipe releases each
				// mutex exactly once.
				m_bMutexReadyOwned = true;
				_mutexCancel = new Mutex(true, sMutexCancelName, out createFlag, mutexSecurity);
				if (!createFlag) {
					_mutexCancel.WaitOne();
				}
				m_bMutexCancelOwned = true;

                //WebServer制御クラス作成
                m_NetworkAccess = new WebServerAccess(JobNo);
                if (m_NetworkAccess == null) {
                    UtilErr.SetLastError(202);

                    Sp1LogManage.WriteLog("Create:", UtilErr.GetLastError().ToString(), String.Empty);
                    return false;
                }
                //パイプサーバクラス作成
                m_PipeServer = new PipeServer();
                if (m_PipeServer == null) {
                    UtilErr.SetLastError(203);

                    Sp1LogManage.WriteLog("Create:", UtilErr.GetLastError().ToString(), String.Empty);
                    return false;
                }
                //パイプ作成
                PipeResult pipeResult = m_PipeServer.Create(sPipeName);
                // The pipe exists after Create but accepts no connection until Start; the handlers
                // are attached in between so no block arrives unobserved.
                if (!pipeResult.Result) {
                    UtilErr.SetLastError(204);

                    Sp1LogManage.WriteLog("Create:", UtilErr.GetLastError().ToString(), String.Empty);
                    return false;
                }
                //受信・アボートイベントハンドラ設定
                m_PipeServer.eventRecvCommand += new RecvEventHandler(OnRecvMonitor);
                m_PipeServer.eventAbortCommand += new AbortEventHandler(OnAbortMonitor);
                m_PipeServer.eventThreadLog += new ThreadLogEventHandler(OnLogEvent);

                // Cleared so that a session id from an earlier run cannot satisfy the check made
                // after Start.
                m_sSessionID = String.Empty;

                //WebServer認証
                m_bAuthenCancel = false;
                // AuthenticationProcess reads the settings, creates the service and logs in, which
                // fills m_sSessionID through its ref parameter.
                if (!AuthenticationProcess()) {
                    UtilErr.SetLastError(206);

                    Sp1LogManage.WriteLog("Create:", UtilErr.GetLastError().ToString(), String.Empty);
                    return false;
                }

                //パイプ接続待ち状態に移行
                pipeResult = m_PipeServer.Start();
                if (!pipeResult.Result) {
                    UtilErr.SetLastError(205);

                    Sp1LogManage.WriteLog("Create:", UtilErr.GetLastError().ToString(), String.Empty);
                    return false;
                }

                // AuthenticationProcess also returns true after it catches an exception, so a
                // missing session id without a user cancel is reported here as 207.
                if (!m_bAuthenCancel && (m_sSessionID == String.Empty)) {
                    UtilErr.SetLastError(207);

                    Sp1LogManage.WriteLog("Create:", UtilErr.GetLastError().ToString(), String.Empty);
                    return false;
                }

                //認証OKの場合、JOB制御実行
                if (!m_bAuthenCancel) {
                    Sp1LogManage.WriteLog("Create:", "", "Data Transfer Start");
                    // StartProcess repeats SendJobStart while the service answers wsrWait, up to
                    // the configured number of attempts.
                    if (!StartProcess(m_sSessionID)) {
                        UtilErr.SetLastError(208);

                        Sp1LogManage.WriteLog("Create:", UtilErr.GetLastError().ToString(), String.Empty);
                        return false;
                    }
                    //転送回数カウンタ
                    m_nTransCount = 0;
                    //処理フラグON
                    m_bProcessExecute = true;
                    //正常完了通知済みフラグ
                    m_bSendCompleted = false;

					// On success only Ready is released, and Cancel stays held until ClosePipe;
					// the cancel branch releases Cancel first and then Ready.
					_mutexReady.ReleaseMutex();
					m_bMutexReadyOwned = false;

                } else {
                    //Cancel通知用Mutex
					_mutexCancel.ReleaseMutex();
					m_bMutexCancelOwned = false;
					//Ready通知用Mutex
					_mutexReady.ReleaseMutex();
					m_bMutexReadyOwned = false;
                    Sp1LogManage.WriteLog("Create:", "", "Authentication Cancel");
                }

                // Logged for both the started and the cancelled outcome, with the pipe name and
                // the session id, which is empty after a cancel.
                Sp1LogManage.WriteLog("Create:", "PipeName=" + sPipeName + ",SessionID=" + m_sSessionID, "Authentication");
			}
			catch (ApplicationException ex) {
                m_bProcessExecute = false;

                UtilErr.SetLastError(124);
                Sp1LogManage.WriteLog("Create:", UtilErr.GetLastError().ToString(), ex.Message);
                return false;
			}
			catch (OutOfMemoryException ex) {
                m_bProcessExecute = false;

                UtilErr.SetLastError(200);
                Sp1LogManage.WriteLog("Create[OutOfMemoryException]:", UtilErr.GetLastError().ToString(), ex.Message);
                return false;
			}
			catch(Exception ex) {
                m_bProcessExecute = false;

                UtilErr.SetLastError(200);
                Sp1LogManage.WriteLog("Create[Exception]:", UtilErr.GetLastError().ToString(), ex.Message);
                return false;
			}

            // Also returned after a user cancel, when no job was started and both mutexes are
            // already free.
            return true;
		}

		//========================================================================
		//処理名: Close
		//機能　: パイプ切断（WebService終了、MetureMode終了）
		//引数　: -
		//戻り値: ture（成功）、false（失敗）
		//========================================================================
        public bool ClosePipe() {
            PipeResult pipeResult;

            // m_bProcessExecute is cleared first, so a block still being handled on the pipe
            // thread sends no end or cancel notice after this point.
            try {
                //処理フラグOFF
                m_bProcessExecute = false;

                //所有したままのMutexを解放する（Cancel、Readyの順）
                if (_mutexCancel != null) {
                    // Close runs whether or not the mutex was still owned; the handle and the
                    // field are dropped in both cases.
                    if (m_bMutexCancelOwned) {
                        _mutexCancel.ReleaseMutex();
                        m_bMutexCancelOwned = false;
                    }
                    _mutexCancel.Close();
                    _mutexCancel = null;
                }
                // Ready is handled after Cancel, in the same way, and is normally already released
                // by a successful CreatePipe.
                if (_mutexReady != null) {
                    if (m_bMutexReadyOwned) {
                        _mutexReady.ReleaseMutex();
                        m_bMutexReadyOwned = false;
                    }
                    _mutexReady.Close();
                    _mutexReady = null;
                }

                // If Stop fails, the method returns false here, before any cancel, logout or
                // release is sent to the service.
                if (m_PipeServer != null) {

                    Sp1LogManage.WriteLog("Close:", "PipeName=" + m_PipeServer.FullName + ",SessionID=" + m_sSessionID, "");

                    //パイプサーバ停止通知
                    pipeResult = m_PipeServer.Stop();
                    if (!pipeResult.Result) {
                        UtilErr.SetLastError(401);

                        Sp1LogManage.WriteLog("Close:", UtilErr.GetLastError().ToString(), String.Empty);
                        return false;
                    }

                    //パイプ解放
                    m_PipeServer.Dispose();
                    m_PipeServer = null;
                }

                //送信が中止の場合は、送信中止通知を行う
                if (m_sSessionID != String.Empty) {
                    if (!m_bSendCompleted) {
                        if (!m_NetworkAccess.SendJobCancel(m_sSessionID)) {
                            UtilErr.SetLastError(508);

                            Sp1LogManage.WriteLog("Service:", UtilErr.GetLastError().ToString(), String.Empty);
                        }
                    }
                    //ログアウト
                    if (!m_NetworkAccess.Logout(m_sSessionID)) {
                        UtilErr.SetLastError(504);

                        Sp1LogManage.WriteLog("Service:", UtilErr.GetLastError().ToString(), String.Empty);
                    }
                }
                //NetworkAccess解放
                if (!m_NetworkAccess.ReleaseService()) {
                    UtilErr.SetLastError(502);

                    Sp1LogManage.WriteLog("Service:", UtilErr.GetLastError().ToString(), String.Empty);
                }

                // Only the counters are reset; the bytes stay in the array and the next job
                // overwrites them from offset 0.
                if (m_aJobData != null) {
                    m_nJobDataReadSize = 0;
                    m_nSeachPosition = 0;
                }

                //成功
                return true;
            } catch (Exception ex) {
                // Any exception returns false, with the mutexes, the pipe and the session left as
                // far as the steps above had reached.
                UtilErr.SetLastError(199);
                Sp1LogManage.WriteLog("OnRecvMonitor:", UtilErr.GetLastError().ToString(), ex.Message);
                //失敗
                return false;
            }
        }

        //========================================================================
        //処理名: OnAbortMonitor
        //機能　: MeatureMode終了通知
        //引数　: sender				-	パイプクラス
        //戻り値: 
        //========================================================================
        public void OnAbortMonitor(object sender) {
            try {
				//通信終了通知されたら通信処理を終了する
				Sp1LogManage.WriteLog("OnAbortMonitor:", "(Call)", "Info");
                // Clearing the flag only suppresses the final notice; later blocks are still
                // buffered and sent by OnRecvMonitor.
                m_bProcessExecute = false;
            } catch (Exception ex) {
                Sp1LogManage.WriteLog("OnAbortMonitor:Exception:", "Message=" + ex.Message + ",StackTrace=" + ex.StackTrace, "Error");
            }
        }

        //========================================================================
        //処理名: OnLogEvent
        //機能　: Pipeの内部エラー通知（内部的な障害の場合のみ）
        //引数　: sender				-	パイプクラス
        //　　　　args.ErrCode			-	エラーコード
        //　　　　args.Message			-	エラー内容（英語）
        //戻り値: 
        //========================================================================
        public void OnLogEvent( object sender, ThreadLogEventArgs args ) {
            // Forwards the pipe server's internal error code and message to the log; nothing else
            // changes.
            Sp1LogManage.WriteLog("PipeLog:", args.ErrCode.ToString(), ":" + args.Message);
		}

        //========================================================================
        //処理名: OnRecvMonitor
        //機能　: Monitorからの受信（Pipeクラスのワーカースレッドから呼ばれる）
        //引数　: sender				-	パイプクラス
        //　　　　args.DataStream		-	受信データ
        //戻り値: 
        //========================================================================
        public void OnRecvMonitor( object sender, RecvEventArgs args ) {
            // Starts as the block length and is then capped to the room left below
            // MAX_JOBDATA_SIZE.
            long nBlockDataSize = 0;                 //取得データサイズ
            byte[] boTmpBuff = null;                 //伝文受信一時バッファ
            bool bSendError = false;                 //通信エラーフラグ

            try {
                //配列の作成
                if (m_aJobData == null) {
                    // One byte more than MAX_JOBDATA_SIZE; it is allocated once and reused for
                    // every later block and job.
                    m_aJobData = new byte[MAX_JOBDATA_SIZE + 1];
                }

                //パイプからの取得サイズ
                nBlockDataSize = args.DataStream.Length;

                //最大データサイズ
                if (nBlockDataSize + m_nJobDataReadSize > MAX_JOBDATA_SIZE) {
                    // Example: with 130000 bytes held and a 4000-byte block, only 1072 bytes fit,
                    // and the rest is appended after the next successful send.
                    nBlockDataSize = MAX_JOBDATA_SIZE - m_nJobDataReadSize;
                }

                //--------------------------
                //パイプから受信
                //--------------------------
                int nStreamSize = (int)args.DataStream.Length;
                int nStreamPos = 0;
                int nReadSize;
                boTmpBuff = new byte[nStreamSize];
                // Reads until the stream's Length bytes have been copied or Read returns 0;
                // nStreamPos ends as the number of bytes actually read.
                while (nStreamSize > 0) {
                    nReadSize = args.DataStream.Read(boTmpBuff, nStreamPos, nStreamSize);
                    if (nReadSize == 0) {
                        break;
                    }
                    nStreamPos += nReadSize;
                    nStreamSize -= nReadSize;
                }
                // After the copy the block lives only in boTmpBuff, and the stream is left empty
                // at position 0.
                args.DataStream.SetLength(0);                 //今回分のデータを消去
                args.DataStream.Position = 0;                 //ポインタを先頭に移動

                //受信件数なしも終了
                if (nStreamPos <= 0) {
                    return;
                }

                //--------------------------
                //データ追加
                //--------------------------
                if (nBlockDataSize >= nStreamPos) {
                    Array.Copy(boTmpBuff, 0, m_aJobData, m_nJobDataReadSize, nStreamPos);
                    m_nJobDataReadSize += nStreamPos;
                    nStreamPos = 0;
                } 
                else {
                    Array.Copy(boTmpBuff, 0, m_aJobData, m_nJobDataReadSize, nBlockDataSize);
                    m_nJobDataReadSize += nBlockDataSize;
                    // nStreamPos now counts the bytes of this block that did not fit under
                    // MAX_JOBDATA_SIZE. Those bytes start at offset nBlockDataSize in boTmpBuff and
                    // are appended after a successful send. For example, 131000 bytes held plus a
                    // 200-byte block gives nBlockDataSize 72 and a remainder of 128.
                    nStreamPos = nStreamPos - (int)nBlockDataSize;
                }

                //--------------------------
                //データ判定
                //--------------------------
                long nNowDataSize = 0;
                // nNowDataSize becomes the offset of a full or partial key, or the whole read size
                // when there is no key; the search resumes at m_nSeachPosition.
                ompBreakState nState = CheckBreakKey(ref m_aJobData, m_nJobDataReadSize, ref nNowDataSize, ref m_nSeachPosition);
                bool bSendResult = false;
                // Set when overflow bytes are appended after a send, which triggers a second key
                // check on the refilled buffer.
                bool bRemainData = false;                //受信データの残りを追加したか

                //バッファまたはファイルの終端（破棄データは終端の直前のデータと判定する）
                if (((nState == ompBreakState.DataHalfway) || (nState == ompBreakState.DataEnd)) && (nNowDataSize > 0)) {
                    //WebServer送信
                    bSendResult = m_NetworkAccess.SendJobData(m_sSessionID, m_nTransCount, nNowDataSize, ref m_aJobData);
                    // Only the nNowDataSize bytes before the key, or before a key prefix at the
                    // end of the data, are sent, so the trailer or the prefix stays buffered for
                    // later checks.
                    if (!bSendResult) {
                        bSendError = true;

                        UtilErr.SetLastError(506);
                        Sp1LogManage.WriteLog("Service:", UtilErr.GetLastError().ToString(), "State1");
                    } else {
                        //転送回数カウンタ
                        m_nTransCount++;
                        // Moves the unsent tail to the front and zeroes the source bytes. Example:
                        // 500 bytes held with the key at 300 leaves 200 bytes at offsets 0 to 199,
                        // with the key at offset 0 as ConvDataInfo requires.
                        long i;
                        for (i = 0; i < (m_nJobDataReadSize - nNowDataSize); i++) {
                            m_aJobData[i] = m_aJobData[i + nNowDataSize];
                            m_aJobData[i + nNowDataSize] = 0;
                        }
                        m_nSeachPosition = 0;
                        m_nJobDataReadSize -= nNowDataSize;

                        //受信データが余っていた場合は次送信分に追加する
                        if (nStreamPos > 0) {
                            Array.Copy(boTmpBuff, nBlockDataSize, m_aJobData, m_nJobDataReadSize, nStreamPos);
                            m_nJobDataReadSize += nStreamPos;
                            bRemainData = true;
                        }
                    }
                } 
                //サイズを超えたまたは次送信分があった時、送信
                else if ((m_nJobDataReadSize == MAX_JOBDATA_SIZE) || (nStreamPos > 0)) {
                    //WebServer送信
                    bSendResult = m_NetworkAccess.SendJobData(m_sSessionID, m_nTransCount, nNowDataSize, ref m_aJobData);
                    // This branch is reached when no payload comes before a key (DataContinue, a
                    // key or prefix at offset 0, or Unknown); it sends only when the buffer is
                    // full or overflow bytes are waiting, and with DataContinue nNowDataSize
                    // equals the whole read size.
                    if (!bSendResult) {
                        bSendError = true;

                        UtilErr.SetLastError(506);
                        Sp1LogManage.WriteLog("Service:", UtilErr.GetLastError().ToString(), "State2");
                    } else {
                        //転送回数カウンタ
                        m_nTransCount++;
                        // After DataContinue the search position is the read size minus 1, so this
                        // test is true and the search restarts at 0 in the emptied buffer.
                        if (m_nSeachPosition + 1 >= m_nJobDataReadSize) {
                            m_nSeachPosition = 0;
                        }
                        // The whole buffer counts as sent, so the read size drops to 0 and the
                        // remainder below is written from offset 0.
                        m_nJobDataReadSize = 0;
                        Array.Clear(m_aJobData, 0, (int)m_nJobDataReadSize);

                        //受信データが余っていた場合は次の送信分に追加する
                        if (nStreamPos > 0) {
                            Array.Copy(boTmpBuff, nBlockDataSize, m_aJobData, m_nJobDataReadSize, nStreamPos);
                            m_nJobDataReadSize += nStreamPos;
                            bRemainData = true;
                        }
                    }
                }

                //--------------------------
                //ジョブデータ、先にすると最後の転送データのみになってしまう
                //--------------------------
                if (bRemainData && !bSendError) {
                    nNowDataSize =0;
                    nState = CheckBreakKey(ref m_aJobData, m_nJobDataReadSize, ref nNowDataSize, ref m_nSeachPosition);
                    if ((nState == ompBreakState.DataEnd) && (nNowDataSize > 0)) {
                        bSendResult = m_NetworkAccess.SendJobData(m_sSessionID,
                                                            m_nTransCount, nNowDataSize, ref m_aJobData);
                        if (!bSendResult) {
                            bSendError = true;

                            UtilErr.SetLastError(506);
                            Sp1LogManage.WriteLog("Service:", UtilErr.GetLastError().ToString(), "State3");
                        } else {
                            //転送回数カウンタ
                            m_nTransCount++;
                            long i;
                            // This is the same shift as after the first send; it leaves the key at
                            // offset 0 and the read size equal to the trailer bytes still held.
                            for (i = 0; i < (m_nJobDataReadSize - nNowDataSize); i++) {
                                m_aJobData[i] = m_aJobData[i + nNowDataSize];
                                m_aJobData[i + nNowDataSize] = 0;
                            }
                            m_nSeachPosition = 0;
                            m_nJobDataReadSize -= nNowDataSize;
                        }
                    }
                } // bRemainData && !bSendError


                //--------------------------
                //終了なので最終通知
                //--------------------------
                if (!bSendError && (nState == ompBreakState.DataEnd) && m_bProcessExecute) {
                    // If ConvDataInfo finds the trailer incomplete, nothing is sent and the
                    // trailer stays buffered. The next block then finds the key at offset 0
                    // (DataEnd with nNowDataSize 0), skips the payload send unless the buffer is
                    // full, and tries again here.
                    ompEndType nEndType = ompEndType.NON_JUDG;		//[0:end 1:cancel]
                    int nPageCount = -1;
                    string sDocName = string.Empty;
					//終了を判定と終了情報を作成する
                    if (ConvDataInfo(ref m_aJobData, m_nJobDataReadSize, ref nEndType, ref nPageCount, ref sDocName)) {
                        bool bResult = false;
                        // END_DOC sends the document name and page count through SendJobEnd;
                        // CANCEL_DOC sends SendJobCancel.
                        if (nEndType == ompEndType.END_DOC) {
                            //送信終了通知
                            bResult = m_NetworkAccess.SendJobEnd(m_sSessionID, sDocName, nPageCount);
                            if (!bResult) {
                                UtilErr.SetLastError(507);
                                Sp1LogManage.WriteLog("Service:", UtilErr.GetLastError().ToString(), String.Empty);
                            }
                        } else {
                            //送信中止通知
                            bResult = m_NetworkAccess.SendJobCancel(m_sSessionID);
                            if (!bResult) {
                                UtilErr.SetLastError(508);
                                Sp1LogManage.WriteLog("Service:", UtilErr.GetLastError().ToString(), String.Empty);
                            }
                        }
                        //処理フラグOFF
                        m_bProcessExecute = false;
                        //正常完了通知済みフラグ
                        m_bSendCompleted = true;
                        // Completion is recorded even when the notice failed, so ClosePipe sends
                        // no further cancel; the failure takes the error path below.
                        if (!bResult) {
                            bSendError = true;
                        }
                    }
                }

                //--------------------------
                //エラー時は処理終了とログ出力
                //--------------------------
                if (bSendError) {
                    // A failed send stops the job: later blocks no longer reach the final notice,
                    // and 301 is logged.
                    m_bProcessExecute = false;

                    UtilErr.SetLastError(301);
                    Sp1LogManage.WriteLog("Recive:", UtilErr.GetLastError().ToString(), "SendError");
                }
            } 
            catch (System.ArgumentNullException aNullEx) {
                // Exceptions are only logged; the buffer, the counters and m_bProcessExecute stay
                // as the steps above left them.
                UtilErr.SetLastError(103);
                
                Sp1LogManage.WriteLog("OnRecvMonitor:", UtilErr.GetLastError().ToString(), aNullEx.Message);
			}
            catch (System.ArrayTypeMismatchException atmEx) {
                UtilErr.SetLastError(123);
                
                Sp1LogManage.WriteLog("OnRecvMonitor:", UtilErr.GetLastError().ToString(), atmEx.Message);
			}
            catch (System.RankException rEx) {
                    UtilErr.SetLastError(116);

                    Sp1LogManage.WriteLog("OnRecvMonitor:", UtilErr.GetLastError().ToString(), rEx.Message);
            }
            catch (InvalidCastException ivcEx) {
                UtilErr.SetLastError(120);

                Sp1LogManage.WriteLog("OnRecvMonitor:", UtilErr.GetLastError().ToString(), ivcEx.Message);
            }
            catch (System.ArgumentOutOfRangeException aoorEx) {
                UtilErr.SetLastError(117);

                Sp1LogManage.WriteLog("OnRecvMonitor:", UtilErr.GetLastError().ToString(), aoorEx.Message);
            }
		    catch (System.ArgumentException aEx) {
                UtilErr.SetLastError(104);

                Sp1LogManage.WriteLog("OnRecvMonitor:", UtilErr.GetLastError().ToString(), aEx.Message);
            }
            catch (Exception ex) {
                UtilErr.SetLastError(199);
                Sp1LogManage.WriteLog("OnRecvMonitor:", UtilErr.GetLastError().ToString(), ex.Message);
            }
        }

        //========================================================================   
        //処理名: CheckBreakKey
        //機能　: 文字列の終端を判定する
        //引数　: szBuff				-	チェック対象データ
        //　　　　nBuffSize				-	チェック対象データサイズ
        //　　　　nDataSize				-	ブレークキー判定対象のサイズ（判定文字列開始までのサイズ）
        //　　　　nSearchPos			-	ブレークキー判定を開始する位置	
        //戻り値: ブレークキー判定(-2：判定不可、－1：データ末尾でブレーク文字が途中まで一致(続く可能性あり)、0：ブレーク文字なし、1：ブレーク文字あり)
        //========================================================================
        private ompBreakState CheckBreakKey(ref byte[] szBuff, long nBuffSize, ref long nDataSize, ref long nSearchPos) {
            long nIndex = 0;           //検索位置
			long nBreakPos = 0;        //ブレーク文字位置
			bool findFlag = false;     //検索中のブレーク文字があるか？
            try {
                // Array.IndexOf searches up to the end of the whole array, not just the valid
                // data, so the loop condition also rejects any match at or beyond nBuffSize.
                nIndex = Array.IndexOf(szBuff, m_aBreakKey[0], (int)nSearchPos);
                while ((nIndex != -1) && (nIndex < nBuffSize)) {        //ブレーク文字が見つからないか、データバッファを超えるまでループ
                    findFlag = true;
					//ブレーク文字分ループして確認する
                    for (nBreakPos = 0; (nBreakPos < m_aBreakKey.Length) && ((nIndex + nBreakPos) < nBuffSize); nBreakPos++) {
                        if (szBuff[nIndex + nBreakPos] != m_aBreakKey[nBreakPos]) {
                            findFlag = false;
                            break;
                        }
                    }

                    //ここまて見つかったにもかかわらず、最後にいなければ次の検索、見つかったにもかかわらずBuffse内でだけデータが超えないこと
                    if (findFlag && (nBreakPos < m_aBreakKey.Length)) {
                        nDataSize = nIndex;
                        nSearchPos = nIndex;	//次の検索終端でもう一度判定する可能性あり
                        return ompBreakState.DataHalfway;	//文字列末尾（途中）
                    }

                    //見つかったと判断されたら
                    if (findFlag) {
                        nDataSize = nIndex;
                        nSearchPos = nIndex;
                        return ompBreakState.DataEnd;	//文字列末尾
                    } else {
                        // On a mismatch the search moves to the next occurrence of the key's first
                        // byte after this one.
                        nIndex = Array.IndexOf(szBuff, m_aBreakKey[0], (int)nIndex + 1);
                    }
                }

                // No key was found, so all data counts as payload. Searching resumes at the last
                // byte, which lets a key starting there still be found, or at 0 with empty data.
                nDataSize = nBuffSize;
                nSearchPos = (nDataSize > 0) ? nDataSize - 1 : 0;
                return ompBreakState.DataContinue;	//文字列末尾でなく途中
            } catch (System.ArgumentNullException aNullEx) {
                UtilErr.SetLastError(103);

                Sp1LogManage.WriteLog("CheckBreakKey:", UtilErr.GetLastError().ToString(), String.Empty);
            } catch (System.ArgumentOutOfRangeException aorEx) {
                UtilErr.SetLastError(117);

                Sp1LogManage.WriteLog("CheckBreakKey:", UtilErr.GetLastError().ToString(), String.Empty);
            } catch (System.RankException rEx) {
                UtilErr.SetLastError(116);

                Sp1LogManage.WriteLog("CheckBreakKey:", UtilErr.GetLastError().ToString(), String.Empty);
            } catch (System.Exception ex) {
                UtilErr.SetLastError(199);
                Sp1LogManage.WriteLog("CheckBreakKey:", UtilErr.GetLastError().ToString(), ex.Message);
            }

            // Returned only after a caught exception; nDataSize keeps the caller's value, which
            // OnRecvMonitor sets to 0 before calling, so the block falls into its second send
            // branch.
            return ompBreakState.Unknown;	//判定不可
        }

        //========================================================================
        //処理名: ConvDataInfo
        //機能　: 終了データから情報を取得する
        //引数　: arBuff				-	チェック対象データ
        //　　　　nBuffSize				-	チェック対象データサイズ
        //　　　　nEndType				-	終了状態（0：正常　1：キャンセル　-1：判定不可）
        //　　　　nPageCount			-	終了時に通知するページ数（nEndType:0のみ）
        //　　　　strDocName			-	終了時に通知するファイル名（nEndType:0のみ）
        //戻り値: true（成功）、false（失敗）
        //
        //データ仕様(09hで区切られている）
        //-- EOF	9	[Page Number]	9	【Document Name】
        //-- CANCEL	9
        //
        //========================================================================
        private bool ConvDataInfo(ref byte[] arBuff, long nBuffSize,
                        ref ompEndType nEndType, ref int nPageCount, ref string strDocName) {
            // The outputs are reset at the start, so on a false return the caller sees NON_JUDG,
            // -1 and an empty name.
            int nPos = 0;
            nEndType = ompEndType.NON_JUDG;
            nPageCount = -1;
            strDocName = String.Empty;

            try {
                //-------------------------------------------------
                //ブレークキーの一致確認
                //-------------------------------------------------
                for (nPos = 0; (nPos < m_aBreakKey.Length) && (nPos < nBuffSize); nPos++) {
                    if (arBuff[nPos] != m_aBreakKey[nPos]) {
                        return false;
                    }
                }
                //-------------------------------------------------
                //データ取得
                //-------------------------------------------------
                String strTemp = String.Empty;
                // nSepaLast marks where the current field starts; the first field begins right
                // after the key.
                int nSepaLast = m_aBreakKey.Length;

                // Tab bytes (0x09) end the fields. For a trailer of EOF, tab, 12, tab, name, tab,
                // the first tab gives END_DOC, the second gives page count 12 and the third gives
                // the name; CANCEL followed by a tab stops at the first field.
                for (nPos = m_aBreakKey.Length; nPos < nBuffSize; nPos++) {

                    //EOF or CANCEL
                    if ((arBuff[nPos] == 0x09) && (nEndType == ompEndType.NON_JUDG) && ((nPos - nSepaLast) > 0)) {
                        //取得データから抽出
                        strTemp = Encoding.UTF8.GetString(arBuff, nSepaLast, nPos - nSepaLast);
                        // A zero byte right before the tab is left out of the field, so EOF
                        // followed by a zero byte and a tab still matches DATA_END_EOF.
                        if( arBuff[nPos - 1] == 0){
                            strTemp = Encoding.UTF8.GetString(arBuff, nSepaLast, nPos - nSepaLast - 1);
                        }

                        //終了状態取得
                        if (strTemp == DATA_END_EOF) {
                            //終了
                            nEndType = ompEndType.END_DOC;
                        } else if (strTemp == DATA_END_CANCEL) {
                            //中止
                            nEndType = ompEndType.CANCEL_DOC;
                            break;
                        }

                        // An unknown first field leaves NON_JUDG and moves the field start past
                        // the tab, so the next field is tested as the end type.
                        nSepaLast = nPos + 1;
                    } else if ((arBuff[nPos] == 0x09) &&
                                (nEndType == ompEndType.END_DOC) && (nPageCount == -1)) {
                        //取得データから抽出
                        strTemp = Encoding.UTF8.GetString(arBuff, nSepaLast, nPos - nSepaLast);

                        //Page数
                        if (!int.TryParse(strTemp, out nPageCount)) {

                            for (int nIndex = nSepaLast + 1; nIndex < nPos; nIndex++) {
                                strTemp = Encoding.UTF8.GetString(arBuff, nIndex, nPos - nIndex);
                                if (int.TryParse(strTemp, out nPageCount)) {
                                    Sp1LogManage.WriteLog("ConvDataInfo:", "", "PageCount:" + strTemp);
                                    break;
                                } else {
                                    nPageCount = 0;
                                }
                            }
                        }

                        nSepaLast = nPos + 1;
                    } else if ((arBuff[nPos] == 0x09) &&
                                (nEndType == ompEndType.END_DOC) && (nPageCount >= 0)) {
                        //取得データから抽出
                        strTemp = Encoding.Unicode.GetString(arBuff, nSepaLast, nPos - nSepaLast);
                        // SPLからのジョブ情報が流れてくるようになり、omp削除対象
                        if (strTemp.StartsWith("omp", StringComparison.Ordinal))
                        {
                            strTemp = strTemp.Remove(0, 3);
                        }
                        strDocName = strTemp;

                        break;
                    }
                }

                //判定不可
                if ((nEndType == ompEndType.NON_JUDG) ||
                    ((nEndType == ompEndType.END_DOC) && (nPageCount == -1))) {
                    // A trailer with no end type yet, or with EOF but no page count, returns false
                    // so the caller waits for more data; an EOF trailer with a count but no third
                    // tab returns true with an empty name.
                    return false;
                }
            } catch (System.ArgumentOutOfRangeException aorEx) {
                UtilErr.SetLastError(117);

                Sp1LogManage.WriteLog("ConvDataInfo:", UtilErr.GetLastError().ToString(), aorEx.Message);
            } catch (System.Data.DeletedRowInaccessibleException driaEx) {
                UtilErr.SetLastError(118);

                Sp1LogManage.WriteLog("ConvDataInfo:", UtilErr.GetLastError().ToString(), driaEx.Message);
            } catch (System.InvalidOperationException ioEx) {
                UtilErr.SetLastError(119);

                Sp1LogManage.WriteLog("ConvDataInfo:", UtilErr.GetLastError().ToString(), ioEx.Message);
            } catch (System.InvalidCastException ieEx) {
                UtilErr.SetLastError(120);

                Sp1LogManage.WriteLog("ConvDataInfo:", UtilErr.GetLastError().ToString(), ieEx.Message);
            } catch (Exception ex) {
                UtilErr.SetLastError(199);
                Sp1LogManage.WriteLog("ConvDataInfo:", UtilErr.GetLastError().ToString(), ex.Message);
            }

            return true;
        }

        //========================================================================
        //処理名: AuthenticationProcess
        //機能　: 認証処理
        //引数　: -
        //戻り値: true（成功）、false（失敗）
        //========================================================================
        private bool AuthenticationProcess() {
            // Passed to Login as false.
            bool bValidCancel = false;
            string strFile;
            bool bResult;

            try {
                // The service object must already exist, because it is created in CreatePipe
                // before this method runs.
                if (m_NetworkAccess == null) {
                    UtilErr.SetLastError(212);

                    Sp1LogManage.WriteLog("AuthenticationProcess:",
                                            UtilErr.GetLastError().ToString(), "LoadSetting");

                    return false;
                }

                //ユーザ設定クラスの設定ファイル名生成
                strFile = StdUtil.GetUserDataPath();
                strFile = System.IO.Path.Combine(strFile, "UserSetting.xml");

                //設定読み込み
                if (!LoadSetting(strFile)) {
                    // Unlike the log entry, this warning is shown to the user and includes the
                    // error code string.
                    WebServerAccess.ShowWarningMessage(Properties.Resources.Common_Err_Message_NotSetting + StdUtil.GetErrCodeString());

                    Sp1LogManage.WriteLog("AuthenticationProcess:", UtilErr.GetLastError().ToString(), "LoadSetting");
                    return false;
                }

                // Only the first connection address is required; the second address and both ports
                // may be empty.
                if (String.IsNullOrEmpty(m_ConnectionMFP1)) {
                    UtilErr.SetLastError(209);
                    WebServerAccess.ShowWarningMessage(Properties.Resources.Common_Err_Message_NotSetting + StdUtil.GetErrCodeString());

                    Sp1LogManage.WriteLog("AuthenticationProcess:", UtilErr.GetLastError().ToString(), "m_ConnectionMFP1");
                    return false;
                }

                //WebService初期化
                if (!m_NetworkAccess.CreateService(m_ConnectionMFP1, m_PortNo1, m_ConnectionMFP2, m_PortNo2)) {
                    // CreateService receives both address and port pairs, and IsPriorityMFPSuccess
                    // then tells which pair it reached.
                    UtilErr.SetLastError(501);
                    WebServerAccess.ShowWarningMessage(Properties.Resources.Common_Err_Message_FailedMFPAccess + StdUtil.GetErrCodeString());

                    Sp1LogManage.WriteLog("AuthenticationProcess:Service:", UtilErr.GetLastError().ToString(),
                                                                m_NetworkAccess.ErrInfo);
                    return false;
                }
                //指定MFP接続エラー時に使用したMFPをメッセージ表示に利用する
                if (m_NetworkAccess.IsPriorityMFPSuccess()) {
                    // The reached address and port are kept so that StartProcess reports the one
                    // actually in use.
                    m_ConnSuccessMFP = m_ConnectionMFP1;
                    m_ConnSuccessPortNO = m_PortNo1;
                }else{
                    m_ConnSuccessMFP = m_ConnectionMFP2;
                    m_ConnSuccessPortNO = m_PortNo2;
                }

                // 初回認証試行
                bResult = false;
                // On success Login writes the session id into m_sSessionID through the ref
                // parameter.
                bResult = m_NetworkAccess.Login(ref m_sSessionID, bValidCancel);
                if (!bResult) {
                    UtilErr.SetLastError(503);
                    Sp1LogManage.WriteLog("AuthenticationProcess:Service:", UtilErr.GetLastError().ToString(),
                                                            m_NetworkAccess.ErrInfo);
                    return false;
                }
            } catch (ArgumentNullException aNullEx) {
                UtilErr.SetLastError(103);

                Sp1LogManage.WriteLog("AuthenticationProcess:", 
                                        UtilErr.GetLastError().ToString(), aNullEx.Message);
            } 
            catch (System.ArgumentException aEx) {
                UtilErr.SetLastError(104);

                Sp1LogManage.WriteLog("AuthenticationProcess:",
                                        UtilErr.GetLastError().ToString(), aEx.Message);
            }
            catch (System.Exception ex) {
                UtilErr.SetLastError(199);
                Sp1LogManage.WriteLog("AuthenticationProcess:", 
                                        UtilErr.GetLastError().ToString(), ex.Message);
            }
            // Reached both after a successful login and after any caught exception; CreatePipe
            // tells them apart by checking m_sSessionID.
            return true;
        }

        //========================================================================
        //処理名: StartProcess
        //機能　: 処理スタート通知
        //引数　: strSessionID			-	WebServiceから得たKey
        //戻り値: true（成功）、false（失敗）
        //========================================================================
        private bool StartProcess(string sSessionID) { 
            // Defaults of 6 attempts and 5000 ms, which the extended settings may replace below.
            int nRetry = AUTHEN_RETRYCOUNT;                      // リトライカウント
            int nWait = AUTHEN_WAITTIME;                         // リトライ間隔

            try {
                // An empty session id or a missing service gives false without any service call.
                if (( m_NetworkAccess == null) || (sSessionID == String.Empty)) {
                    return false;
                }

                //リトライ回数と間隔の取得
                if (StdUtil.GetUserDataPath() != String.Empty) {
                    if (!StdUtil.IsExtSetting()) {
                        StdUtil.CreateExtSetting(nWait.ToString(), nRetry.ToString());
                    } else {
                        string strWait = StdUtil.GetExtSetting("AuthenWaitTime");
                        string strRetry = StdUtil.GetExtSetting("AuthenRetryCount");
                        if (strWait != String.Empty) {
                            nWait = Int32.Parse(strWait);
                        }
                        if (strRetry != String.Empty) {
                            nRetry = Int32.Parse(strRetry);
                        }
                    }
                }

                WebServerAccess.wsRelsultID nResult = WebServerAccess.wsRelsultID.wsrUnknown;
                //----------------------------------
                //サービスへの送信開始通知をリトライ回数繰り返し
                //----------------------------------
                for (int i = 0; i < nRetry; i++) {
                    nResult = m_NetworkAccess.SendJobStart(sSessionID, m_ConnSuccessMFP, m_ConnSuccessPortNO);
                    if (nResult != WebServerAccess.wsRelsultID.wsrWait) {
                        break;      //リトライ終了（成功、失敗）
                    }
                    //時間待ち
                    DateTime dt_Now = System.DateTime.Now;
                    DateTime dt_Wait = dt_Now.AddMilliseconds(nWait );
                    do {
                        System.Windows.Forms.Application.DoEvents();
                    } while (System.DateTime.Now < dt_Wait);
                }

                //失敗時には通知コードをチェック
                if (nResult != WebServerAccess.wsRelsultID.wsrTrue) {
                    // Any result other than wsrTrue after the loop, including a wsrWait on the
                    // last attempt, is logged as 505 with the service's error text.
                    UtilErr.SetLastError(505);
                    Sp1LogManage.WriteLog("StartProcess:Service:", UtilErr.GetLastError().ToString(),
                                                                    m_NetworkAccess.ErrInfo);
                }

                return (nResult == WebServerAccess.wsRelsultID.wsrTrue);
            } catch (System.FormatException fsEx) {
                UtilErr.SetLastError(121);

                Sp1LogManage.WriteLog("StartProcess:", UtilErr.GetLastError().ToString(), fsEx.Message);
            } catch (System.ArgumentNullException aNullEx) {
                UtilErr.SetLastError(103);

                Sp1LogManage.WriteLog("StartProcess:", UtilErr.GetLastError().ToString(), aNullEx.Message);
            } catch (System.OverflowException ofEx) {
                UtilErr.SetLastError(122);

                Sp1LogManage.WriteLog("StartProcess:", UtilErr.GetLastError().ToString(), ofEx.Message);
            } catch (Exception ex) {
                UtilErr.SetLastError(199);
                Sp1LogManage.WriteLog("StartProcess:", UtilErr.GetLastError().ToString(), ex.Message);
            }

            return false;
        }

        //========================================================================
        //処理名: ShowAuthentication
        //機能　: 認証ダイアログ
        //引数　: sUserName				-	ユーザ名引数の参照
        //　　　　sPassword				-	パスワード引数の参照
        //　　　　bRetry				-	リトライダイアログ
        //戻り値: true（成功）、false（失敗）
        //========================================================================
        private bool ShowAuthentication(ref string sUserName, ref string sPassword, bool bRetry) {
            // The returned value is the dialog's AuthenCancel flag; the user name and password are
            // copied back only when that flag is false. In retry mode the dialog opens pre-filled,
            // and the dialog is disposed in every case.
            DlgAuthen dlgAuthen = new DlgAuthen();

            try {
                dlgAuthen.Retry = bRetry;
                if (bRetry) {
                    dlgAuthen.UserName = sUserName;
                    dlgAuthen.Password = sPassword;
                }
                dlgAuthen.ShowDialog();
                if (!dlgAuthen.AuthenCancel) {
                    sUserName = dlgAuthen.UserName;
                    sPassword = dlgAuthen.Password;
                }

                return dlgAuthen.AuthenCancel;
            } catch (Exception ex) {
                UtilErr.SetLastError(199);
                Sp1LogManage.WriteLog("ShowAuthentication:", UtilErr.GetLastError().ToString(), ex.Message);
            } finally {
                dlgAuthen.Dispose();
            }

            return false;
        }

        //========================================================================
        //処理名: LoadSetting
        //機能　: 認証情報とメッセージボックスの表示数を設定する
        //引数　: strFile				-	データファイルパス
        //戻り値: true（成功）、false（失敗）
        //========================================================================
        private bool LoadSetting(string strFile) {
            try {
                SettingFile settingFile = null;
                SettingInfo SettingInfo = null;

                //登録クラス初期化
                settingFile = new SettingFile();
                // A new SettingInfo is filled by Read; on failure the method returns false before
                // any field is changed.
                SettingInfo = new SettingInfo();

                bool bSuccess = settingFile.Read(strFile, ref SettingInfo);
                if (!bSuccess) {
                    return false;
                }

                // Each port is parsed only when its text is non-empty. Text that does not parse
                // throws and returns false, after m_ConnectionMFP1 has already been assigned.
                m_ConnectionMFP1 = SettingInfo.ConnectionMFP1;
                string stemp = SettingInfo.PortNumber1;
                if (!String.IsNullOrEmpty(stemp)) {
                    m_PortNo1 = int.Parse(stemp);
                }
                m_ConnectionMFP2 = SettingInfo.ConnectionMFP2;
                stemp = SettingInfo.PortNumber2;
                if (!String.IsNullOrEmpty(stemp)) {
                    m_PortNo2 = int.Parse(stemp);
                }

                // メッセージ表示数設定
                int nJmNum = 0;
                // Limits per notify setting: Both and any unknown value give 10 and 10, Error
                // gives 0 and 10, None gives 0 and 0.
                int nInfoNum = 0;
                switch (SettingInfo.NotifySetting) {
                    case SettingInfo.eNotifySetting.Both:   //両方
                        nJmNum = 10;
                        nInfoNum = 10;
                        break;
                    case SettingInfo.eNotifySetting.Error:  //エラーのみ
                        nJmNum = 0;
                        nInfoNum = 10;
                        break;
                    case SettingInfo.eNotifySetting.None:   //なし
                        nJmNum = 0;
                        nInfoNum = 0;
                        break;
                    default:                                //両方
                        nJmNum = 10;
                        nInfoNum = 10;
                        break;
                }
                // The limits are stored through UserCustomInfo under the same user data path that
                // holds the settings file.
                Module.UserCustomInfo UserCustomInfo = new Module.UserCustomInfo(StdUtil.GetUserDataPath());
                UserCustomInfo.SetMaxMessageBoxNum(nJmNum, nInfoNum);
            } catch (System.ArgumentNullException aNullEx) {
                UtilErr.SetLastError(103);

                Sp1LogManage.WriteLog("Create:LoadSetting:", UtilErr.GetLastError().ToString(), aNullEx.Message);
                return false;
            } catch (System.FormatException fsEx) {
                UtilErr.SetLastError(121);

                Sp1LogManage.WriteLog("Create:LoadSetting:", UtilErr.GetLastError().ToString(), fsEx.Message);
                return false;
            } catch (System.OverflowException ofEx) {
                UtilErr.SetLastError(122);

                Sp1LogManage.WriteLog("Create:LoadSetting:", UtilErr.GetLastError().ToString(), ofEx.Message);
                return false;
            } catch (Exception ex) {
                UtilErr.SetLastError(199);
                Sp1LogManage.WriteLog("Create:LoadSetting:", UtilErr.GetLastError().ToString(), ex.Message);
                return false;
            }

            return true;
        }
    }
}
