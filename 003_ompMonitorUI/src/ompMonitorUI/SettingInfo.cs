/*
 * Holds the monitor's saved settings: the window position, two connection address and port pairs,
 * the notification mode and an application path. The constructor gives each one a default value:
 * zero for the position, empty strings for the text values and Both for the notification mode.
 * Every property returns exactly what was last assigned, with no checks or conversion.
 */
namespace ompMonitorUI
{
    /// <summary>
    /// 設定情報
    /// </summary>
    public class SettingInfo
    {
        private int m_nXPos;                            // モニタウインドウの位置
        private int m_nYPos;
        private string m_strConnectionMFP1;             // ネットワーク接続情報
        private string m_strPortNumber1;
        private string m_strConnectionMFP2;
        private string m_strPortNumber2;
        /// <summary>
        /// The notification mode chooses between showing everything, showing only errors and the
        /// not-connected state, and showing nothing.
        /// </summary>
        private eNotifySetting m_NotifySetting;         // 通知設定
        private string m_strAppPath;                    // ファイルパス

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SettingInfo()
        {
            // The window position starts at the origin until a caller assigns a stored position.
            m_nXPos = 0;
            m_nYPos = 0;

            // Ports are kept as text; nothing here checks that they parse as numbers or that the
            // addresses are well formed.
            m_strConnectionMFP1 = string.Empty;
            m_strPortNumber1 = string.Empty;
            m_strConnectionMFP2 = string.Empty;
            m_strPortNumber2 = string.Empty;

            // Both is the default, so every notification is shown until a caller changes the mode.
            m_NotifySetting = eNotifySetting.Both;
            m_strAppPath = string.Empty;
        }

        /// <summary>
        /// X位置
        /// </summary>
        public int XPos
        {
            get
            {
                return m_nXPos;
            }
            set
            {
                m_nXPos = value;
            }
        }

        /// <summary>
        /// Y位置
        /// </summary>
        public int YPos
        {
            get
            {
                return m_nYPos;
            }
            set
            {
                m_nYPos = value;
            }
        }

        /// <summary>
        /// MFP1接続IPアドレス
        /// </summary>
        public string ConnectionMFP1
        {
            get
            {
                return m_strConnectionMFP1;
            }
            set
            {
                // Any string is accepted, including null, which replaces the empty-string default.
                m_strConnectionMFP1 = value;
            }
        }

        /// <summary>
        /// MFP1接続ポート番号
        /// </summary>
        public string PortNumber1
        {
            get
            {
                return m_strPortNumber1;
            }
            set
            {
                m_strPortNumber1 = value;
            }
        }

        /// <summary>
        /// MFP2接続IPアドレス
        /// </summary>
        public string ConnectionMFP2
        {
            get
            {
                return m_strConnectionMFP2;
            }
            set
            {
                m_strConnectionMFP2 = value;
            }
        }

        /// <summary>
        /// MFP2接続ポート番号
        /// </summary>
        public string PortNumber2
        {
            get
            {
                return m_strPortNumber2;
            }
            set
            {
                m_strPortNumber2 = value;
            }
        }

        /// <summary>
        /// 通知設定
        /// </summary>
        public eNotifySetting NotifySetting
        {
            get
            {
                return m_NotifySetting;
            }
            set
            {
                m_NotifySetting = value;
            }
        }

        /// <summary>
        /// 起動ファイルパス
        /// </summary>
        public string AppPath
        {
            get
            {
                return m_strAppPath;
            }
            set
            {
                m_strAppPath = value;
            }
        }
        /// <summary>
        /// 通知設定
        /// </summary>
        public enum eNotifySetting
        {
            /// <summary>
            /// The members are declared in this order, so their underlying values run from 0 for
            /// Both to 2 for None.
            /// </summary>
            Both,                   // 全て表示
            Error,                  // 未接続,Error表示
            None                    // 表示しない
        }
    }
}
