using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// フォームは 1 つずつ動かす(Mono の Windows Forms、レジストリ、作業フォルダ)
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LK114.Tests
{
    internal static class UI
    {
        /// <summary>
        /// Mono の Windows Forms は最初にフォームを作ったスレッドへ BackgroundWorker などの通知を戻すので、
        /// すべてのフォームを 1 本の STA スレッドで動かす
        /// </summary>
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static UI()
        {
            // 代役のセットアップが登録するインストール先(HKLM)をこのテスト用の Mono レジストリに置く。
            // Mono はレジストリを最初に開いたときの場所を使い続けるので、どのフォームよりも先に決める
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "lk114-registry-" + Guid.NewGuid().ToString("N")));
            Thread t = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        /// <summary>フォームの処理を UI スレッドで動かし、例外はテストへ返す</summary>
        public static void Run(Action action)
        {
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            work.Add(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            Assert.True(done.WaitOne(180000), "the form did not finish");
            if (error != null)
            {
                throw new Exception("on the UI thread: " + error, error);
            }
        }

        public static T Field<T>(object obj, string name)
        {
            for (Type t = obj.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                {
                    return (T)f.GetValue(obj);
                }
            }
            throw new MissingFieldException(obj.GetType().Name, name);
        }
    }

    /// <summary>
    /// フォームが開くダイアログに利用者の代わりに答える: メッセージボックスは文言を記録してボタンを押し、
    /// ファイル選択にはファイル名を入れて開く
    /// </summary>
    internal class DialogAnswerer : IDisposable
    {
        public readonly List<string> Messages = new List<string>();
        public DialogResult Answer = DialogResult.Yes;
        public FileDialog FileDialog;
        public string FileName;
        /// <summary>中止の確認(AbortForm)への答え</summary>
        public DialogResult AbortAnswer = DialogResult.Yes;
        public int AbortAsked;
        private int fileDialogTicks;

        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private readonly HashSet<Form> answered = new HashSet<Form>();

        public DialogAnswerer()
        {
            timer.Interval = 100;
            timer.Tick += Tick;
            timer.Start();
        }

        private void Tick(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!f.Visible)
                {
                    answered.Remove(f);
                    continue;
                }
                if (answered.Contains(f))
                {
                    continue;
                }
                if (f.GetType().Name == "MessageBoxForm")
                {
                    answered.Add(f);
                    Messages.Add(UI.Field<string>(f, "msgbox_text"));
                    f.DialogResult = Answer;
                }
                else if (f.GetType().Name == "AbortForm")
                {
                    answered.Add(f);
                    AbortAsked++;
                    f.DialogResult = AbortAnswer;
                }
            }
            if (FileDialog != null && FileName != null)
            {
                // 表示の直後はダイアログ自身が入力欄を初期化するので、閉じるまで毎回入れ直す
                if (UI.Field<Form>(FileDialog, "form").Visible)
                {
                    fileDialogTicks++;
                    if (fileDialogTicks >= 2)
                    {
                        UI.Field<ComboBox>(FileDialog, "fileNameComboBox").Text = FileName;
                        UI.Field<Button>(FileDialog, "openSaveButton").PerformClick();
                    }
                }
                else if (fileDialogTicks >= 2)
                {
                    FileName = null;
                    fileDialogTicks = 0;
                }
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
