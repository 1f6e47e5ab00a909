/*
 * Exercises ompServiceCtrl over real loopback TCP. Each test opens listeners on ports the OS
 * picks, points the controller at them, and checks both the returned strings ("True", "False",
 * "False:…") and the OpmSpoolResultNotifierInfo that GetLastResult holds. The static helpers find
 * an unused port, wait for a connection with a bounded poll, and read one connection until it
 * closes. ReadAll skips connections that carry no bytes, so the connection checks made by
 * PortInitialize are not taken as job data. Listeners are stopped in finally blocks, so a failed
 * assertion does not leave ports bound.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ompServiceCtrl;
using Xunit;

namespace LK114.Tests
{
    /// <summary>
    /// 004 ompServiceCtrl: 127.0.0.1 の TcpListener を複合機として使う
    /// </summary>
    public class ServiceCtrlTests
    {
        /// <summary>待ち受けていないポート番号</summary>
        internal static int ClosedPort()
        {
            // Port 0 lets the OS choose a free port. Stopping the listener at once leaves a port
            // with nothing accepting, so a connect to it is refused.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        internal static TcpListener Listen()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            return l;
        }

        internal static int PortOf(TcpListener l)
        {
            return ((IPEndPoint)l.LocalEndpoint).Port;
        }

        /// <summary>接続を待つ(来なければテストを止めずに失敗させる)</summary>
        internal static TcpClient Accept(TcpListener l)
        {
            // Polls Pending up to 300 times at 100 ms, about 30 seconds, so AcceptTcpClient is
            // only reached when a client is waiting. Without this the test could hang rather than
            // fail with the message below.
            for (int i = 0; i < 300 && !l.Pending(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(l.Pending(), "nothing connected to the listener");
            return l.AcceptTcpClient();
        }

        /// <summary>データの来た接続を閉じられるまで読む(PortInitialize の接続確認は読み飛ばす)</summary>
        internal static byte[] ReadAll(TcpListener l)
        {
            while (true)
            {
                // Each pass accepts one connection and reads it to its close. An empty connection,
                // such as a connect-only check, is dropped, and the loop accepts the next one.
                using (TcpClient c = Accept(l))
                using (MemoryStream ms = new MemoryStream())
                {
                    // With the 10 second timeout, CopyTo throws instead of waiting forever when
                    // the controller never closes the connection; the cancel and logout test
                    // depends on this.
                    c.ReceiveTimeout = 10000;
                    c.GetStream().CopyTo(ms);
                    if (ms.Length > 0)
                    {
                        return ms.ToArray();
                    }
                }
            }
        }

        [Fact]
        public void PortInitialize_TakesPrimary_FallsBackToSecondary_WarnsWhenNeitherAnswers()
        {
            TcpListener primary = Listen();
            TcpListener secondary = Listen();
            try
            {
                ompServiceCtrl.ompServiceCtrl ctrl = new ompServiceCtrl.ompServiceCtrl();
                // Both listeners accept, so the first MFP is taken and IsPriorityMFPSuccess
                // reports it.
                Assert.Equal("True", ctrl.PortInitialize("127.0.0.1", PortOf(primary), "127.0.0.1", PortOf(secondary)));
                Assert.True(ctrl.IsPriorityMFPSuccess());

                // The first port is refused and the second accepts: the result is still "True",
                // but the priority flag is now false.
                Assert.Equal("True", ctrl.PortInitialize("127.0.0.1", ClosedPort(), "127.0.0.1", PortOf(secondary)));
                Assert.False(ctrl.IsPriorityMFPSuccess());

                // Neither port accepts, so the result is "False" and the last result carries a
                // Warning with English and Japanese text.
                Assert.Equal("False", ctrl.PortInitialize("127.0.0.1", ClosedPort(), "127.0.0.1", ClosedPort()));
                OpmSpoolResultNotifierInfo info = ctrl.GetLastResult();
                Assert.Equal("Warning", info.MessageType);
                Assert.Equal("The print job could not be sent to the MFP.", info.GetMessage("en"));
                Assert.Equal("複合機へ印刷ジョブを送信できませんでした。", info.GetMessage("ja"));

                // 2台目の指定がなければ1台目の失敗だけで警告
                Assert.Equal("False", ctrl.PortInitialize("127.0.0.1", ClosedPort(), string.Empty, 0));
            }
            finally
            {
                primary.Stop();
                secondary.Stop();
            }
        }

        [Fact]
        public void PortLogin_ReturnsDistinctSessionIDs()
        {
            ompServiceCtrl.ompServiceCtrl ctrl = new ompServiceCtrl.ompServiceCtrl();
            // Two logins in a row must give different IDs of the form "True:ID", 17 digits, a
            // hyphen, then 8 digits; a login leaves no message in the last result.
            string first = ctrl.Opm_ReqPortLogin(0);
            string second = ctrl.Opm_ReqPortLogin(0);
            Assert.Matches(@"^True:ID\d{17}-\d{8}$", first);
            Assert.NotEqual(first, second);
            Assert.False(ctrl.GetLastResult().IsExistedMessage());
        }

        [Fact]
        public void SendJob_DeliversBytes_AndReportsWhichMFPPrinted()
        {
            TcpListener primary = Listen();
            TcpListener secondary = Listen();
            try
            {
                byte[] job = Encoding.ASCII.GetBytes("%!PS job data");
                ompServiceCtrl.ompServiceCtrl ctrl = new ompServiceCtrl.ompServiceCtrl();
                Assert.Equal("True", ctrl.PortInitialize("127.0.0.1", PortOf(primary), "127.0.0.1", PortOf(secondary)));
                Assert.Equal("True", ctrl.Opm_ReqSendJobStart("ID", "127.0.0.1", PortOf(primary)));
                // Only the first 6 bytes of the 13-byte buffer ("%!PS j") are sent, which shows
                // that the length argument limits the write.
                Assert.Equal("True", ctrl.Opm_ReqSendJobData("ID", 0, job, 6));
                // Bytes 6 to 8 ("ob ") go as a second chunk, so the MFP should receive the 9 bytes
                // "%!PS job ", and not the trailing "data".
                Assert.Equal("True", ctrl.Opm_ReqSendJobData("ID", 1, new byte[] { job[6], job[7], job[8] }, 3));
                Assert.Equal("True", ctrl.Opm_ReqSendJobEnd("ID", "doc", 1));
                // Reading from the first listener skips the empty check connection made by
                // PortInitialize and returns the job connection, which closes after SendJobEnd.
                Assert.Equal("%!PS job ", Encoding.ASCII.GetString(ReadAll(primary)));
                OpmSpoolResultNotifierInfo info = ctrl.GetLastResult();
                Assert.Equal("Info", info.MessageType);
                Assert.Equal("The document was printed on the primary MFP.", info.GetMessage("en"));
                Assert.Equal("1台目の複合機で印刷しました。", info.GetMessage("ja"));

                // 1台目が応答しないときは2台目
                Assert.Equal("True", ctrl.PortInitialize("127.0.0.1", ClosedPort(), "127.0.0.1", PortOf(secondary)));
                Assert.Equal("True", ctrl.Opm_ReqSendJobStart("ID", "127.0.0.1", PortOf(secondary)));
                Assert.Equal("True", ctrl.Opm_ReqSendJobData("ID", 0, job, job.Length));
                Assert.Equal("True", ctrl.Opm_ReqSendJobEnd("ID", "doc", 1));
                // The second listener may hold empty check connections from both PortInitialize
                // calls; ReadAll skips them and returns the full 13-byte job.
                Assert.Equal(job, ReadAll(secondary));
                Assert.Equal("The document was printed on the secondary MFP.", ctrl.GetLastResult().GetMessage("en"));

                // 次のジョブの終了を待つ間に複合機が接続を切れば(RST)、終了は失敗を返す
                Assert.Equal("True", ctrl.PortInitialize("127.0.0.1", PortOf(primary), string.Empty, 0));
                Assert.Equal("True", ctrl.Opm_ReqSendJobStart("ID", "127.0.0.1", PortOf(primary)));
                Assert.Equal("True", ctrl.Opm_ReqSendJobData("ID", 0, job, job.Length));
                // On a background task, accepts connections on the first listener, skips empty
                // ones, and takes the first that sends data. It waits 300 ms and then aborts that
                // connection while SendJobEnd is waiting.
                Task drop = Task.Run(() =>
                {
                    while (true)
                    {
                        TcpClient c = Accept(primary);
                        c.ReceiveTimeout = 10000;
                        if (c.GetStream().Read(new byte[64], 0, 64) > 0)
                        {
                            Thread.Sleep(300);
                            // A linger of zero seconds makes Close send a TCP reset instead of a
                            // normal FIN, so the controller sees an error rather than an orderly
                            // close.
                            c.Client.LingerState = new LingerOption(true, 0);
                            c.Client.Close();
                            return;
                        }
                        c.Close();
                    }
                });
                Assert.StartsWith("False:", ctrl.Opm_ReqSendJobEnd("ID", "doc", 1));
                Assert.Equal("Warning", ctrl.GetLastResult().MessageType);
                // Waiting on the task rethrows any exception it raised and makes sure it has
                // finished with the listener before Stop runs in finally.
                drop.Wait();
            }
            finally
            {
                primary.Stop();
                secondary.Stop();
            }
        }

        [Fact]
        public void SendJobData_WithoutStart_FailsWithWarning()
        {
            ompServiceCtrl.ompServiceCtrl ctrl = new ompServiceCtrl.ompServiceCtrl();
            // SendJobStart was never called, so there is no connection; the data call returns a
            // "False:" string and records a Warning.
            Assert.StartsWith("False:", ctrl.Opm_ReqSendJobData("ID", 0, new byte[] { 1 }, 1));
            Assert.Equal("Warning", ctrl.GetLastResult().MessageType);
        }

        [Fact]
        public void CancelAndLogout_CloseTheConnection()
        {
            TcpListener mfp = Listen();
            try
            {
                // The same scenario runs once with cancel and once with logout, each on a new
                // controller. Either call must close the connection so that ReadAll returns just
                // the single byte 0x41.
                foreach (bool cancel in new bool[] { true, false })
                {
                    ompServiceCtrl.ompServiceCtrl ctrl = new ompServiceCtrl.ompServiceCtrl();
                    Assert.Equal("True", ctrl.Opm_ReqSendJobStart("ID", "127.0.0.1", PortOf(mfp)));
                    Assert.Equal("True", ctrl.Opm_ReqSendJobData("ID", 0, new byte[] { 0x41 }, 1));
                    Assert.Equal("True", cancel ? ctrl.Opm_ReqSendJobCancel("ID") : ctrl.Opm_ReqPortLogout("ID"));
                    // 閉じられていなければ ReadAll は読み続けてタイムアウトする
                    Assert.Equal(new byte[] { 0x41 }, ReadAll(mfp));
                }
            }
            finally
            {
                mfp.Stop();
            }
        }

        [Fact]
        public void AnnounceMachine_ReceivesResultsThatHaveAMessage()
        {
            TcpListener host = Listen();
            try
            {
                ompServiceCtrl.ompServiceCtrl ctrl = new ompServiceCtrl.ompServiceCtrl();
                ctrl.SetAnnounceMachineInfo(@"\\127.0.0.1", PortOf(host));
                // The job number shows up in the received JobID as the machine name, a hyphen and
                // 7.
                ctrl.SetJobNo(7);
                // メッセージのない結果は送らない
                ctrl.Opm_ReqPortLogin(0);
                Assert.Equal("False", ctrl.PortInitialize("127.0.0.1", ClosedPort(), null, 0));
                // The test expects GetLastResult to be null once a result has been sent to the
                // announce host.
                Assert.Null(ctrl.GetLastResult());

                OpmSpoolResultNotifierInfo info;
                // One accepted connection is enough: the login result had no message and was not
                // sent, so this connection carries the Warning from PortInitialize.
                using (TcpClient c = Accept(host))
                {
                    // The controller is expected to write the info object in BinaryFormatter
                    // format, which is why it is read back the same way.
                    info = (OpmSpoolResultNotifierInfo)new BinaryFormatter().Deserialize(c.GetStream());
                }
                Assert.Equal("Warning", info.MessageType);
                Assert.Equal(Environment.MachineName + "-7", info.JobID);
                Assert.Equal("The print job could not be sent to the MFP.", info.GetMessage("en"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void DocumentName_CharactersXmlCannotHoldAreFoundAndTakenOut()
        {
            ompServiceCtrl.ompServiceCtrl ctrl = new ompServiceCtrl.ompServiceCtrl();
            // Tab, CR and LF are allowed in XML 1.0 text, so this name is valid; U+0001 and U+FFFE
            // are not allowed.
            Assert.True(ctrl.IsValidDocumentName("report\t1\r\n.pdf"));
            Assert.False(ctrl.IsValidDocumentName("a\u0001b"));
            Assert.False(ctrl.IsValidDocumentName("a\uFFFE"));
            // Conversion removes NUL, U+001F and U+FFFF and keeps the tab, which leaves "ab\tc".
            Assert.Equal("ab\tc", ctrl.ConvertValidDocumentName("\u0000a\u001Fb\tc\uFFFF"));
        }
    }
}
