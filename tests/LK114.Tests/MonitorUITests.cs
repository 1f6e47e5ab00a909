using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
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
            string pipe = "ompjob-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            ProcessStartInfo psi = new ProcessStartInfo("mono", "ompMonitorUI.exe " + pipe + " ready-" + pipe + " cancel-" + pipe + " 7");
            psi.WorkingDirectory = dir;
            psi.UseShellExecute = false;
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
                    // 複合機への接続確認とジョブの接続が来れば、パイプへ書いてよい
                    ServiceCtrlTests.Accept(mfp).Close();
                    TcpClient job = ServiceCtrlTests.Accept(mfp);
                    Thread.Sleep(300);

                    MemoryStream ms = new MemoryStream();
                    ms.Write(data, 0, data.Length);
                    ms.Write(BreakKey, 0, BreakKey.Length);
                    byte[] endData = Encoding.Unicode.GetBytes(end);
                    ms.Write(endData, 0, endData.Length);
                    using (Socket s = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified))
                    {
                        s.Connect(new UnixEndPoint(Path.Combine(Path.GetTempPath(), pipe)));
                        s.Send(ms.ToArray());
                        Assert.True(p.WaitForExit(30000), "ompMonitorUI.exe did not end");
                    }
                    Assert.Equal(0, p.ExitCode);
                    return ReadToEnd(job);
                }
                finally
                {
                    if (!p.HasExited)
                    {
                        p.Kill();
                    }
                }
            }
        }

        static byte[] ReadToEnd(TcpClient c)
        {
            using (c)
            using (MemoryStream ms = new MemoryStream())
            {
                c.ReceiveTimeout = 10000;
                c.GetStream().CopyTo(ms);
                return ms.ToArray();
            }
        }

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
                string dir = Install(File.ReadAllText(Path.Combine(created, "InstForm", "LK-114_ManagerPort", "64bit", "DeviceInfo", "UserSetting.xml")));
                byte[] data = Encoding.ASCII.GetBytes("%!PS-Adobe-3.0\nshowpage\n");
                byte[] received = RunJob(dir, mfp, data, EndOfDocument("report"), null);

                Assert.Equal(data, received);
                // 通知設定 Error: 情報は表示しないが、受け取った結果は PrevMessage.txt に残る
                Assert.Equal("The document was printed on the primary MFP." + Environment.MachineName + "-7",
                    File.ReadAllText(Path.Combine(dir, "DeviceInfo", "PrevMessage.txt")));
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
    }
}
