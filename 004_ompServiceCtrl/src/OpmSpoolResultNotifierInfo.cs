using System;

namespace ompServiceCtrl
{
    /// <summary>
    /// 処理結果の通知情報(通知先へは BinaryFormatter で送るため Serializable)
    /// </summary>
    [Serializable]
    public class OpmSpoolResultNotifierInfo
    {
        /// <summary>
        /// 日本語メッセージを表示する言語
        /// </summary>
        private const string LANGUAGE_JA = "ja";
        /// <summary>
        /// メッセージ配列内の位置(リソース NN の 01:英語、02:日本語)
        /// </summary>
        private const int MESSAGE_INDEX_EN = 0;
        private const int MESSAGE_INDEX_JA = 1;

        private string result;
        private string messageType;
        private string[] aryMessage;
        private string jobID;

        public OpmSpoolResultNotifierInfo(string result, string messageType, string[] aryMessage, string jobID)
        {
            this.result = result;
            this.messageType = messageType;
            this.aryMessage = aryMessage;
            this.jobID = jobID;
        }

        /// <summary>
        /// メッセージ種別
        /// </summary>
        public string MessageType
        {
            get { return this.messageType; }
        }

        /// <summary>
        /// ジョブID("マシン名-ジョブ番号")
        /// </summary>
        public string JobID
        {
            get { return this.jobID; }
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        /// 表示するメッセージがあるかどうか
        /// </summary>
        /// ------------------------------------------------------------------------------
        public bool IsExistedMessage()
        {
            return this.aryMessage != null && this.aryMessage.Length > 0;
        }

        /// ------------------------------------------------------------------------------
        /// <summary>
        /// 言語に合ったメッセージを返す("ja" は日本語、それ以外は英語)
        /// </summary>
        /// ------------------------------------------------------------------------------
        public string GetMessage(string language)
        {
            if (!this.IsExistedMessage())
            {
                return string.Empty;
            }
            return this.aryMessage[(language == LANGUAGE_JA) ? MESSAGE_INDEX_JA : MESSAGE_INDEX_EN];
        }
    }
}
