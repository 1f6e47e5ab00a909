using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using weltarel.Michigan.Jlc.Pipe;
using Xunit;

namespace LK114.Tests
{
    /// <summary>
    /// 003 ompMonitorUI.exe: ポートモニタの代わりにパイプ(Unix ドメインソケット)へジョブを書き、
    /// 127.0.0.1 の TcpListener を複合機とする
    /// </summary>
    public class MonitorUITests
    {
        /// <summary>PortControl.m_aBreakKey</summary>
        static readonly byte[] BreakKey = { 0x40, 0x40, 0xd, (byte)'S', (byte)'p', (byte)'1', (byte)'_', (byte)'M', (byte)'P', (byte)'M', (byte)'_', (byte)'P', (byte)'o', (byte)'r', (byte)'t', 0xA, 0x40, 0x40 };

        /// <summary>Unix ドメインソケットの接続先(sockaddr_un)</summary>
        class UnixEndPoint : EndPoint
        {
            readonly string path;
            public UnixEndPoint(string path) { this.path = path; }
            public override AddressFamily AddressFamily { get { return AddressFamily.Unix; } }
            /// <summary>
            /// Lays out a sockaddr_un: the first two bytes hold the family, then the UTF-8 path,
            /// then one byte left zero as the terminator. For example, "/tmp/ompjob-1234abcd" is 20
            /// bytes, so the size is 2 + 20 + 1 = 23.
            /// </summary>
            public override SocketAddress Serialize()
            {
                byte[] bytes = Encoding.UTF8.GetBytes(path);
                SocketAddress sa = new SocketAddress(AddressFamily.Unix, 2 + bytes.Length + 1);
                for (int i = 0; i < bytes.Length; i++)
                {
                    sa[2 + i] = bytes[i];
                }
                return sa;
            }
        }

        /// <summary>exe と設定一式を作業フォルダへ置き、DeviceInfo に UserSetting.xml を書く</summary>
        internal static string Install(string userSetting)
        {
            string dir = Path.Combine(Path.GetTempPath(), "omp-" + Guid.NewGuid().ToString("N"));
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(dir, "DeviceInfo"));
            // The ja resource assembly is copied as well, because the secondary-MFP test expects
            // the Japanese message.
            foreach (string f in new[] { "ompMonitorUI.exe", "ompServiceCtrl.dll", "umpMonitorSetting" })
            {
                File.Copy(Path.Combine(bin, f), Path.Combine(dir, f));
            }
            Directory.CreateDirectory(Path.Combine(dir, "ja"));
            File.Copy(Path.Combine(bin, "ja", "ompMonitorUI.resources.dll"), Path.Combine(dir, "ja", "ompMonitorUI.resources.dll"));
            File.WriteAllText(Path.Combine(dir, "DeviceInfo", "UserSetting.xml"), userSetting);
            return dir;
        }

        /// <summary>001 の形の UserSetting.xml(2 台の複合機)</summary>
        static string UserSetting(string notify, int port1, int port2)
        {
            return string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><UserSettings><Version>1</Version><ConfigurationSetting><ConnetionInformation>" +
                "<ConnectionMFP1>127.0.0.1</ConnectionMFP1><PortNumber1>{0}</PortNumber1><ConnectionMFP2>127.0.0.1</ConnectionMFP2><PortNumber2>{1}</PortNumber2>" +
                "</ConnetionInformation><NotifySetting>{2}</NotifySetting></ConfigurationSetting></UserSettings>", port1, port2, notify);
        }

        /// <summary>ompMonitorUI.exe を起動し、ジョブ(データ、ブレークキー、終了データ)をパイプへ書いて終了を待つ。複合機が受け取ったバイトを返す</summary>
        internal static byte[] RunJob(string dir, TcpListener mfp, byte[] data, string end, string registryLanguage)
        {
            // Eight hex characters keep the socket path short, since sockaddr_un paths have a
            // small fixed length limit.
            string pipe = "ompjob-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The arguments are the pipe, the ready name, the cancel name and 7; the 7 appears as
            // the "-7" suffix after the machine name in PrevMessage.txt.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "ompMonitorUI.exe " + pipe + " ready-" + pipe + " cancel-" + pipe + " 7");
            psi.WorkingDirectory = dir;
            psi.UseShellExecute = false;
            // A Language value is written into Mono's file-based registry, and MONO_REGISTRY_PATH
            // points the child process at it.
            if (registryLanguage != null)
            {
                // Mono のレジストリ(HKLM\SOFTWARE\SYVOZA JALNEVO\LK-114_ManagerPort の Language)
                string key = Path.Combine(dir, "registry", "LocalMachine", "software", "syvoza jalnevo", "lk-114_managerport");
                Directory.CreateDirectory(key);
                File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"Language\" type=\"string\">" + registryLanguage + "</value></values>");
                psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
            }
            using (Process p = Process.Start(psi))
            {
                try
                {
                    // The job is sent before the wait, because the process can only end after it
                    // has received its job.
                    TcpClient job = SendThroughPipe(mfp, pipe, data, end);
                    Assert.True(p.WaitForExit(30000), "ompMonitorUI.exe did not end");
                    Assert.Equal(0, p.ExitCode);
                    return ReadToEnd(job);
                }
                finally
                {
                    // If an assertion failed while the process was still running, it is killed so
                    // that it does not outlive the test.
                    if (!p.HasExited)
                    {
                        p.Kill();
                    }
                }
            }
        }

        /// <summary>複合機への接続確認とジョブの接続が来たら、ジョブをパイプへ書く。ジョブの接続を返す</summary>
        static TcpClient SendThroughPipe(TcpListener mfp, string pipe, byte[] data, string end)
        {
            // The first accepted connection is closed at once, and the second is kept and returned
            // for reading the forwarded job.
            ServiceCtrlTests.Accept(mfp).Close();
            TcpClient job = ServiceCtrlTests.Accept(mfp);
            Thread.Sleep(300);

            // The job is written in the order data, break key, end record, in a single Send; the
            // socket is then closed.
            MemoryStream ms = new MemoryStream();
            ms.Write(data, 0, data.Length);
            ms.Write(BreakKey, 0, BreakKey.Length);
            byte[] endData = Encoding.Unicode.GetBytes(end);
            ms.Write(endData, 0, endData.Length);
            using (Socket s = ConnectPipe(pipe))
            {
                s.Send(ms.ToArray());
            }
            return job;
        }

        static Socket ConnectPipe(string pipe)
        {
            Socket s = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
            s.Connect(new UnixEndPoint(Path.Combine(Path.GetTempPath(), pipe)));
            return s;
        }

        static byte[] ReadToEnd(TcpClient c)
        {
            using (c)
            using (MemoryStream ms = new MemoryStream())
            {
                // CopyTo reads until the monitor closes the connection, and the 10 s receive
                // timeout makes a stalled read throw instead of hanging.
                c.ReceiveTimeout = 10000;
                c.GetStream().CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// ASCII "EOF\t3\t" is 6 bytes. Decoded as UTF-16, they pair into 3 characters, so when
        /// SendThroughPipe encodes the string with Encoding.Unicode, those 6 bytes come out
        /// unchanged, followed by the name in UTF-16 and a tab.
        /// </summary>
        static string EndOfDocument(string docName)
        {
            // "EOF\t<ページ数>\t<文書名(UTF-16)>\t": 前半は ASCII のまま 1 バイトずつ並べる
            return Encoding.Unicode.GetString(Encoding.ASCII.GetBytes("EOF\t3\t")) + docName + "\t";
        }

        [Fact]
        public void Job_IsForwardedToThePrimaryMFP_AndThePrintedMessageIsKept()
        {
            TcpListener mfp = ServiceCtrlTests.Listen();
            try
            {
                // 001 の画面が書いたポート設定(通知 Error、1 台目はこのテストの複合機)
                string created = InstallTool.Create(InstallTool.Workspace(1), false, null, 1, ServiceCtrlTests.PortOf(mfp));
                // Uses the UserSetting.xml that the creation form wrote into the 64bit folder,
                // with the primary port pointing at this listener.
                string dir = Install(File.ReadAllText(Path.Combine(created, "InstForm", "LK-114_ManagerPort", "64bit", "DeviceInfo", "UserSetting.xml")));
                byte[] data = Encoding.ASCII.GetBytes("%!PS-Adobe-3.0\nshowpage\n");
                byte[] received = RunJob(dir, mfp, data, EndOfDocument("report"), null);

                // The MFP receives only the data; the break key and the end record are not
                // forwarded.
                Assert.Equal(data, received);
                // 通知設定 Error: 情報は表示しないが、受け取った結果は PrevMessage.txt に残る
                Assert.Equal("The document was printed on the primary MFP." + Environment.MachineName + "-7",
                    File.ReadAllText(Path.Combine(dir, "DeviceInfo", "PrevMessage.txt")));
                // After the job, the DeviceInfo folder also holds umpMoniExtInfo.xml and
                // UserCustomInfo.xml with these values.
                string ext = File.ReadAllText(Path.Combine(dir, "DeviceInfo", "umpMoniExtInfo.xml"));
                Assert.Contains("<AuthenWaitTime>5000</AuthenWaitTime>", ext);
                Assert.Contains("<AuthenRetryCount>6</AuthenRetryCount>", ext);
                Assert.Contains("key=\"MaxInfoMessageBoxNum\" value=\"0\"", File.ReadAllText(Path.Combine(dir, "DeviceInfo", "UserCustomInfo.xml")));
            }
            finally
            {
                mfp.Stop();
            }
        }

        [Fact]
        public void Job_GoesToTheSecondaryWhenThePrimaryIsDown_WithTheMessageInJapanese()
        {
            TcpListener mfp = ServiceCtrlTests.Listen();
            try
            {
                // The primary MFP's port is closed and the secondary is the listener, so the job
                // must go to the secondary.
                string dir = Install(UserSetting("Error", ServiceCtrlTests.ClosedPort(), ServiceCtrlTests.PortOf(mfp)));
                byte[] data = Encoding.ASCII.GetBytes("secondary job");
                byte[] received = RunJob(dir, mfp, data, EndOfDocument("文書"), "ja");

                Assert.Equal(data, received);
                Assert.Equal("2台目の複合機で印刷しました。" + Environment.MachineName + "-7",
                    File.ReadAllText(Path.Combine(dir, "DeviceInfo", "PrevMessage.txt")));
            }
            finally
            {
                mfp.Stop();
            }
        }

        [Fact]
        public void Cancel_SendsTheCancelInsteadOfTheJobEnd()
        {
            TcpListener mfp = ServiceCtrlTests.Listen();
            try
            {
                string dir = Install(UserSetting("Error", ServiceCtrlTests.PortOf(mfp), ServiceCtrlTests.ClosedPort()));
                byte[] data = Encoding.ASCII.GetBytes("cancelled job");
                // The 8 ASCII bytes of "CANCEL\t\0" decode into 4 UTF-16 characters and are
                // re-encoded to the same bytes.
                byte[] received = RunJob(dir, mfp, data, Encoding.Unicode.GetString(Encoding.ASCII.GetBytes("CANCEL\t\0")), null);

                Assert.Equal(data, received);
                // 中止には印刷完了のメッセージがない
                Assert.False(File.Exists(Path.Combine(dir, "DeviceInfo", "PrevMessage.txt")));
            }
            finally
            {
                mfp.Stop();
            }
        }

        [Fact]
        public void ReadyAndCancelMutexes_ThatAlreadyExist_AreTakenForTheJob_AndLetGoWhenItCannotStart()
        {
            TcpListener mfp = ServiceCtrlTests.Listen();
            string dir = Install(UserSetting("None", ServiceCtrlTests.PortOf(mfp), ServiceCtrlTests.ClosedPort()));
            // このプロセスで ompMonitorUI を動かす: 実行フォルダを作業フォルダにする
            typeof(ompMonitorUI.StdUtil).GetField("m_strPathExe", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, dir);
            string pipe = "ompjob-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string[] args = { pipe, "ready-" + pipe, "cancel-" + pipe, "7" };
            // ポートモニタが先に作った Mutex
            using (Mutex ready = new Mutex(false, args[1]))
            using (Mutex cancel = new Mutex(false, args[2]))
            {
                byte[] data = Encoding.ASCII.GetBytes("job with existing mutexes");
                // The pipe side runs on a task because invoking the entry point blocks until Main
                // returns.
                Task<TcpClient> job = Task.Run(() => SendThroughPipe(mfp, pipe, data, EndOfDocument("doc")));
                UI.Run(() => typeof(ompMonitorUI.StdUtil).Assembly.EntryPoint.Invoke(null, new object[] { args }));
                Assert.Equal(data, ReadToEnd(job.Result));

                // 複合機が止まっていてジョブを始められないときも、Mutex を手放して終わる
                mfp.Stop();
                // The second run finds no MFP and must end without a job.
                UI.Run(() => typeof(ompMonitorUI.StdUtil).Assembly.EntryPoint.Invoke(null, new object[] { args }));
                // WaitOne(0) checks without waiting that both mutexes can be taken; each
                // successful take is then released once.
                Assert.True(ready.WaitOne(0));
                Assert.True(cancel.WaitOne(0));
                ready.ReleaseMutex();
                cancel.ReleaseMutex();
            }
        }

        [Fact]
        public void JobEnd_IsReported_WhileAnotherMonitorHoldsThePrevMessageMutex()
        {
            TcpListener mfp = ServiceCtrlTests.Listen();
            string dir = Install(UserSetting("None", ServiceCtrlTests.PortOf(mfp), ServiceCtrlTests.ClosedPort()));
            // The user data path and the message-box limit are set directly, because
            // WebServerAccess is used without the executable's start-up.
            ompMonitorUI.StdUtil.SetUserDataPath(Path.Combine(dir, "DeviceInfo"));
            new ompMonitorUI.Module.UserCustomInfo(Path.Combine(dir, "DeviceInfo")).SetMaxMessageBoxNum(0, 0);
            // held tells the test that the other thread owns the named mutex, and done tells that
            // thread to release it.
            ManualResetEvent held = new ManualResetEvent(false);
            ManualResetEvent done = new ManualResetEvent(false);
            // WebServerAccess.STR_MUTEX_PREVMESSAGE を別のモニタ(スレッド)が持っている
            Thread other = new Thread(() =>
            {
                using (Mutex m = new Mutex(false, "MUTEX_PREVMESSAGE_SUPE1_100831"))
                {
                    m.WaitOne();
                    held.Set();
                    done.WaitOne();
                    m.ReleaseMutex();
                }
            });
            other.Start();
            // The calls below start only after the mutex is held elsewhere, so SendJobEnd runs
            // while it is taken.
            held.WaitOne();
            try
            {
                // The calls go CreateService, Login, which fills the session, SendJobStart,
                // SendJobData and SendJobEnd, and each must succeed.
                ompMonitorUI.WebServerAccess access = new ompMonitorUI.WebServerAccess(7);
                Assert.True(access.CreateService("127.0.0.1", ServiceCtrlTests.PortOf(mfp), string.Empty, 0));
                string session = string.Empty;
                Assert.True(access.Login(ref session, false));
                Assert.Equal(ompMonitorUI.WebServerAccess.wsRelsultID.wsrTrue, access.SendJobStart(session, "127.0.0.1", ServiceCtrlTests.PortOf(mfp)));
                byte[] data = Encoding.ASCII.GetBytes("data");
                Assert.True(access.SendJobData(session, 0, data.Length, ref data));
                Assert.True(access.SendJobEnd(session, "doc", 1));
            }
            finally
            {
                // Setting done before Join lets the other thread release the mutex and end, so
                // Join returns.
                done.Set();
                other.Join();
                mfp.Stop();
            }
        }

        [Fact]
        public void PipeServer_ServesClientsOneAfterAnother_WithTheBytesEachSent()
        {
            string pipe = "omppipe-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            BlockingCollection<string> received = new BlockingCollection<string>();
            // 中止の通知を受けない使い方(eventAbortCommand なし)
            using (PipeServer server = new PipeServer())
            {
                Assert.True(server.Create(pipe).Result);
                // Each received DataStream is cast to MemoryStream, decoded as ASCII and queued,
                // so TryTake can wait up to 10 s for it.
                server.eventRecvCommand += (sender, e) => received.Add(Encoding.ASCII.GetString(((MemoryStream)e.DataStream).ToArray()));
                string got;
                // 1 人目は待ち受け(Start)より前に接続している
                using (Socket first = ConnectPipe(pipe))
                {
                    // Start is called after the first client has already connected, and that
                    // client must still be served.
                    Assert.True(server.Start().Result);
                    first.Send(Encoding.ASCII.GetBytes("first"));
                    Assert.True(received.TryTake(out got, 10000), "the first client was not served");
                    Assert.Equal("first", got);
                }
                // The second client connects only after the first has closed, and it must be
                // served in turn.
                using (Socket second = ConnectPipe(pipe))
                {
                    second.Send(Encoding.ASCII.GetBytes("second"));
                    Assert.True(received.TryTake(out got, 10000), "the second client was not served");
                    Assert.Equal("second", got);
                }
            }
        }
    }
}
