using System;

namespace LK114_Utility
{
    /// <summary>
    /// InstForm の設定(インストーラ作成ツールで作り、InstForm.exe が読む)
    /// </summary>
    [Serializable]
    public class InstFormSetting
    {
        /// <summary>
        /// インストール操作
        /// </summary>
        public enum eUserInstallOperation
        {
            Auto,                   // 自動インストール
            Manual                  // ドライバを選んでインストール
        }

        /// <summary>
        /// 通知設定
        /// </summary>
        public enum eNotifySetting
        {
            Both,                   // 全て表示
            Error,                  // Errorのみ表示
            None                    // 表示しない
        }

        public eUserInstallOperation UserInstallOperation = eUserInstallOperation.Auto;
        public string PrinterKeyword = string.Empty;
        public string PrimaryIPAddress = string.Empty;
        public string PrimaryPortNo = string.Empty;
        public string SecondaryIPAddress = string.Empty;
        public string SecondaryPortNo = string.Empty;
        public eNotifySetting NotifySetting = eNotifySetting.Both;
    }
}
