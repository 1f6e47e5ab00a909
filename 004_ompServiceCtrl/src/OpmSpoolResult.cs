namespace ompServiceCtrl
{
    /// <summary>
    /// 複合機への各要求の処理結果
    /// </summary>
    public class OpmSpoolResult
    {
        /// <summary>
        /// 実行結果("True"、"True:ID..."、"False:..." など)
        /// </summary>
        public string result;

        /// <summary>
        /// 言語ごとのメッセージ(リソースの言語順)
        /// </summary>
        public string[] aryMessage;

        /// <summary>
        /// メッセージ種別("Info"、"Warning")。空文字列のときは通知しない
        /// </summary>
        public string messageType = string.Empty;
    }
}
