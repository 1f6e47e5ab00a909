using System.IO;

namespace ompMonitorUI.Module
{
    /// <summary>
    /// ユーザーごとの表示設定(メッセージボックスの最大表示数)。フォルダ内の XML に保存する
    /// </summary>
    public class UserCustomInfo
    {
        private const string FILE_NAME = "UserCustomInfo.xml";
        private const string SECTION_MESSAGEBOX = "MessageBox";
        private const string KEY_MAX_INFO = "MaxInfoMessageBoxNum";
        private const string KEY_MAX_WARNING = "MaxWarningMessageBoxNum";
        /// <summary>
        /// 未設定時の最大表示数(通知設定 Both と同じ)
        /// </summary>
        private const int DEFAULT_MAX_MESSAGEBOX_NUM = 10;

        private string m_sFilePath;
        private ConfigManager m_Config = new ConfigManager();

        public UserCustomInfo(string sFolder)
        {
            m_sFilePath = Path.Combine(sFolder, FILE_NAME);
            m_Config.Load(m_sFilePath);
        }

        /// <summary>
        /// メッセージボックスの最大表示数を保存する
        /// </summary>
        /// <param name="nInfoNum">「情報」の最大表示数</param>
        /// <param name="nWarningNum">「警告」の最大表示数</param>
        public bool SetMaxMessageBoxNum(int nInfoNum, int nWarningNum)
        {
            m_Config.SetData(SECTION_MESSAGEBOX, KEY_MAX_INFO, nInfoNum);
            m_Config.SetData(SECTION_MESSAGEBOX, KEY_MAX_WARNING, nWarningNum);
            return m_Config.Save(m_sFilePath);
        }

        public int GetMaxInfoMessageBoxNum()
        {
            return m_Config.GetDataInt(SECTION_MESSAGEBOX, KEY_MAX_INFO, DEFAULT_MAX_MESSAGEBOX_NUM);
        }

        public int GetMaxWarningMessageBoxNum()
        {
            return m_Config.GetDataInt(SECTION_MESSAGEBOX, KEY_MAX_WARNING, DEFAULT_MAX_MESSAGEBOX_NUM);
        }
    }
}
