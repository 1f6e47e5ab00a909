using System.IO;
using System.Xml.Serialization;

namespace LK114_Utility
{
    /// <summary>
    /// InstForm の設定ファイル(InstFormSetting.xml)の保存と読込
    /// </summary>
    public static class LK114Utility
    {
        public const string INSTFORM_SETTING_FILE = "InstFormSetting.xml";

        /// <summary>
        /// InstForm フォルダへ設定を保存する
        /// </summary>
        public static void SaveInstFormSetting(string sInstFormDir, InstFormSetting setting)
        {
            using (FileStream fs = new FileStream(Path.Combine(sInstFormDir, INSTFORM_SETTING_FILE), FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(typeof(InstFormSetting)).Serialize(fs, setting);
            }
        }

        /// <summary>
        /// InstForm フォルダから設定を読み込む
        /// </summary>
        public static InstFormSetting LoadInstFormSetting(string sInstFormDir)
        {
            using (FileStream fs = new FileStream(Path.Combine(sInstFormDir, INSTFORM_SETTING_FILE), FileMode.Open, FileAccess.Read))
            {
                return (InstFormSetting)new XmlSerializer(typeof(InstFormSetting)).Deserialize(fs);
            }
        }
    }
}
