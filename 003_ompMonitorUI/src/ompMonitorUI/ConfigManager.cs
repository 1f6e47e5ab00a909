/*
 * Holds settings as an in-memory tree in which each node's Data is either a nested dictionary,
 * which acts as a section, or a plain value, which acts as a key. Load rebuilds the tree from an
 * XML file whose root element is configuration: add elements become keys and other elements become
 * sections. Save writes the same shape back. Sections are addressed by backslash-separated paths;
 * GetConfigData walks a path without changing anything, and ExpandConfigData walks it while
 * creating missing levels. GetData, GetDataInt and GetDataList read keys through these paths,
 * SetData writes them, and caught failures come back as false, null or a default value.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ompMonitorUI
{
    /// <summary>
    /// コンフィグ管理クラス。
    /// </summary>
    public class ConfigManager
    {
        // XMLルート情報
        private const string CONFIG_TAG_ROOT = "configuration";
        /// <summary>
        /// Child elements with this name become leaf keys; any other non-comment child element
        /// becomes a nested section named after the element.
        /// </summary>
        private const string CONFIG_TAG_ITEM = "add";
        private const string CONFIG_ATTR_KEY = "key";
        private const string CONFIG_ATTR_VALUE = "value";
        // 管理データ格納用
        private Dictionary<string, ConfigManagerData> dicData;
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public ConfigManager()
        {
            // The tree starts empty, so SetData and Save work even if Load is never called.
            dicData = new Dictionary<string, ConfigManagerData>();
        }
        /// <summary>
        /// パスを指定してコンフィグファイルの読込を実施
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>true:成功 false:失敗</returns>
        public bool Load(string path)
        {
            // 設定情報初期化
            dicData = new Dictionary<string, ConfigManagerData>();

            // 指定したコンフィグファイルを読み込む
            try
            {
                // Xml読込
                XmlDocument xmlDoc = new XmlDocument();
                // The tree was emptied above, so if parsing fails partway, the entries added so
                // far stay in it while Load returns false.
                xmlDoc.Load(path);

                // 設置情報を作成
                XmlNode xmlRoot = xmlDoc.SelectSingleNode(CONFIG_TAG_ROOT);
                // A document whose root is not named configuration gives a null node here;
                // iterating it throws, and the catch below turns that into false.
                this.LoadXmlConfig(xmlRoot, this.dicData);

            }
            catch (Exception)
            {
                // Reaching here covers a missing file, malformed XML, an add element lacking a key
                // or value attribute, and a duplicate name at one level, which makes
                // Dictionary.Add throw.
                return false;
            }

            // 読込正常終了
            return true;
        }
        /// <summary>
        /// パスを指定してコンフィグファイルを保存する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>true:成功 false:失敗</returns>
        public bool Save(string path)
        {
            // Xml作成
            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                // 設置情報を作成
                XmlElement xmlRoot = xmlDoc.CreateElement(CONFIG_TAG_ROOT);
                // The element tree is built completely before anything is appended to the
                // document, so a false return leaves the file untouched.
                if (this.CreateXmlConfig(xmlDoc, xmlRoot, this.dicData) == false)
                {
                    return false;
                }

                // 保存
                XmlDeclaration dec = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                // The declaration is appended before the root element so that it is the first node
                // of the saved document.
                xmlDoc.AppendChild(dec);
                xmlDoc.AppendChild(xmlRoot);
                xmlDoc.Save(path);
            }
            catch (Exception)
            {
                return false;
            }

            // 処理正常終了
            return true;
        }
        /// <summary>
        /// 指定したセクション/キー情報の値を取得する
        /// </summary>
        /// <param name="section">セクション情報</param>
        /// <param name="key">キー情報</param>
        public string GetData(string section, string key)
        {
            try
            {
                // セクション情報を取得
                ConfigManagerData data = this.GetConfigData(section);
                // A missing section makes GetConfigData return null; reading data.Data then
                // throws, and the catch returns null. A section created by ExpandConfigData that
                // has no keys yet still has null Data.
                if (data.Data == null)
                {
                    return null;
                }
                // The path ends at a key value rather than a section, so there is no key list to
                // search.
                if (!(data.Data is Dictionary<string, ConfigManagerData>))
                {
                    return null;
                }
                Dictionary<string, ConfigManagerData> sectionData = (Dictionary<string, ConfigManagerData>)data.Data;

                // キー情報を取得
                ConfigManagerData key_data = null;
                if (sectionData.TryGetValue(key, out key_data) == false)
                {
                    return null;
                }
                // The key names a subsection, which has no single string value.
                if (key_data.Data is Dictionary<string, ConfigManagerData>)
                {
                    return null;
                }

                // Values stored through SetData are kept as objects and turned into text here; for
                // example, an int 120 comes back as "120".
                return key_data.Data.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// 指定したセクション/キー情報の値を取得する
        /// </summary>
        /// <param name="section">セクション情報</param>
        /// <param name="key">キー情報</param>
        public int GetDataInt(string section, string key, int defaultValue)
        {
            // Example: a stored "300" returns 300; a missing key, an empty string, "abc" or
            // "3000000000", which overflows int, all return defaultValue.
            string strData = this.GetData(section, key);
            if (string.IsNullOrEmpty(strData))
            {
                return defaultValue;
            }

            int value = defaultValue;
            if (!int.TryParse(strData, out value))
            {
                return defaultValue;
            }

            return value;
        }
        /// <summary>
        /// 指定したセクション情報の値リストを取得する。
        /// </summary>
        /// <param name="section">セクション情報</param>
        public Dictionary<string, string> GetDataList(string section)
        {
            // セクション情報を取得
            ConfigManagerData data = this.GetConfigData(section);
            // A null section result is checked here directly, because this method has no catch to
            // absorb the exception.
            if (data == null || data.Data == null)
            {
                return null;
            }
            if (!(data.Data is Dictionary<string, ConfigManagerData>))
            {
                return null;
            }
            Dictionary<string, ConfigManagerData> sectionData =
                                        (Dictionary<string, ConfigManagerData>)data.Data;
            // 文字列変換
            Dictionary<string, string> resultData = new Dictionary<string, string>();

            // Only leaf keys are copied; subsections under the section are left out of the result.
            foreach (string key in sectionData.Keys)
            {
                if (sectionData[key].Data is Dictionary<string, ConfigManagerData>)
                {
                    // 文字列が取得できないものはスキップ
                    continue;
                }

                resultData.Add(key, sectionData[key].Data.ToString());
            }

            // The result is a new dictionary, so changing it does not change the stored settings.
            return resultData;
        }
        /// <summary>
        /// 指定したセクション/キー情報に対して値を設定する
        /// </summary>
        /// <param name="section">セクション情報</param>
        /// <param name="key">キー情報</param>
        /// <param name="data">値</param>
        public bool SetData(string section, string key, object data)
        {
            try
            {
                // セクション情報を取得
                if (!this.ExpandConfigData(section))
                {
                    return false;
                }
                ConfigManagerData cnfData = this.GetConfigData(section);
                // A section that was just created, or that exists with no keys, has null Data and
                // gets an empty key list here.
                if (cnfData.Data == null)
                {
                    cnfData.Data = new Dictionary<string, ConfigManagerData>();
                }
                else if (!(cnfData.Data is Dictionary<string, ConfigManagerData>))
                {
                    // The path ends at an existing key value, which is not turned into a section.
                    return false;
                }
                Dictionary<string, ConfigManagerData> sectionData =
                                        (Dictionary<string, ConfigManagerData>)cnfData.Data;

                // キー情報を作成する
                if (sectionData.ContainsKey(key))
                {
                    // An existing key is overwritten in place; a new key is added otherwise.
                    sectionData[key].Data = data;
                }
                else
                {
                    ConfigManagerData keyData = new ConfigManagerData();
                    keyData.Data = data;
                    sectionData.Add(key, keyData);
                }
            }
            catch (Exception)
            {
                return false;
            }

            // 処理正常終了
            return true;
        }
        /// <summary>
        /// Xmlセクション情報を読み込む
        /// </summary>
        /// <param name="xmlNode">読込対象Xmlセクション</param>
        /// <param name="dicData">保存先セクション情報</param>
        /// <remarks>
        /// Xmlファイルの内容はLoad処理中でのみ利用する。
        /// </remarks>
        private bool LoadXmlConfig(XmlNode xmlNode, Dictionary<string, ConfigManagerData> dicData)
        {
            // 設定を取得
            foreach (XmlNode node in xmlNode)
            {
                // Nodes are matched by name, so any element named add is read as a key, whatever
                // its parent is.
                if (node.Name == CONFIG_TAG_ITEM)
                {
                    ConfigManagerData keyData = new ConfigManagerData();
                    // キー情報の登録
                    keyData.Data = node.Attributes[CONFIG_ATTR_VALUE].Value;

                    // A repeated key within one section makes Add throw, and Load then fails.
                    dicData.Add(node.Attributes[CONFIG_ATTR_KEY].Value, keyData);
                }
                else if (node.NodeType != XmlNodeType.Comment)
                {
                    // コメント以外はセクションをして処理する
                    Dictionary<string, ConfigManagerData> sectionData = new Dictionary<string, ConfigManagerData>();

                    // Recursion handles sections nested to any depth; each level fills its own new
                    // dictionary before it is attached.
                    if (!this.LoadXmlConfig(node, sectionData))
                    {
                        return false;
                    }

                    // セクションキーの登録
                    ConfigManagerData newData = new ConfigManagerData();
                    newData.Data = sectionData;

                    // A repeated section name, or a section name equal to a key name at the same
                    // level, makes Add throw and fails Load.
                    dicData.Add(node.Name, newData);
                }
            }

            // 処理正常終了
            return true;
        }
        /// <summary>
        /// Xmlデータセクションを作成する
        /// </summary>
        /// <param name="xmlDoc">保存先Xmlドキュメント</param>
        /// <param name="elemData">保存先Xmlセクション</param>
        /// <param name="dicData">元データセクション</param>
        private bool CreateXmlConfig(XmlDocument xmlDoc, XmlElement elemData, Dictionary<string, ConfigManagerData> dicData)
        {
            foreach (string key in dicData.Keys)
            {
                // The type test is the only way to tell a section from a key, the same test that
                // GetData and GetConfigData use.
                if (dicData[key].Data is Dictionary<string, ConfigManagerData>)
                {
                    // セクション要素
                    Dictionary<string, ConfigManagerData> sectionData = (Dictionary<string, ConfigManagerData>)dicData[key].Data;

                    XmlElement sectionElem = xmlDoc.CreateElement(key);

                    // セクション作成
                    if (!this.CreateXmlConfig(xmlDoc, sectionElem, sectionData))
                    {
                        return false;
                    }

                    // Xmlに追加
                    elemData.AppendChild(sectionElem);
                }
                else
                {
                    // Keyデータ
                    XmlElement keyData = xmlDoc.CreateElement(CONFIG_TAG_ITEM);

                    // データの挿入
                    keyData.SetAttribute(CONFIG_ATTR_KEY, key);
                    // Values are written as text and Load reads them back as strings, so after a
                    // save and reload an int 120 is stored as "120". GetData returns the same text
                    // either way.
                    keyData.SetAttribute(CONFIG_ATTR_VALUE, dicData[key].Data.ToString());

                    // 登録
                    elemData.AppendChild(keyData);
                }
            }

            // 処理正常終了
            return true;
        }
        /// <summary>
        /// セクションデータを検索する
        /// </summary>
        /// <returns>検索結果がない場合はnull</returns>
        private ConfigManagerData GetConfigData(string section)
        {
            // 指定をセクション単位で分割
            string[] sects = section.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            // Example: "A\\B" and "\\A\\\\B\\" both split into ["A","B"], because empty parts are
            // dropped; an empty path or a path made only of backslashes yields no parts.
            if (sects.Length == 0)
            {
                return null;
            }

            ConfigManagerData curSectionData = null;

            // 最上位セクションリストより検索
            if (!this.dicData.TryGetValue(sects[0], out curSectionData))
            {
                return null;
            }

            // Each further part moves one level down from the node found so far.
            for (int i = 1; i < sects.Length; ++i)
            {
                // 最新セクションデータから要素リストを取得
                if (!(curSectionData.Data is Dictionary<string, ConfigManagerData>))
                {
                    // A middle part of the path is a key value, so the deeper levels cannot exist.
                    return null;
                }

                // セクションリストを取得し、次の指定を検索する
                Dictionary<string, ConfigManagerData> sectionData =
                                        (Dictionary<string, ConfigManagerData>)curSectionData.Data;

                ConfigManagerData nextSectionData = null;
                if (!sectionData.TryGetValue(sects[i], out nextSectionData))
                {
                    return null;
                }

                // 次のセクションに設定
                curSectionData = nextSectionData;
            }

            // The result can be either a section or a key node; callers check which one with the
            // type test.
            return curSectionData;
        }
        /// <summary>
        /// セクションデータを走査し存在しなかったデータを作成する
        /// </summary>
        /// <returns>失敗時はfalse</returns>
        private bool ExpandConfigData(string section)
        {
            // 指定をセクション単位で分割
            string[] sects = section.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            // The path is split exactly as GetConfigData splits it, so both methods read a path
            // the same way.
            if (sects.Length == 0)
            {
                return false;
            }

            ConfigManagerData curSectionData = null;

            // 最上位セクションリストより検索
            if (!this.dicData.TryGetValue(sects[0], out curSectionData))
            {
                // データを追加
                this.dicData.Add(sects[0], new ConfigManagerData());
                // The new node has null Data until the loop below or SetData fills it.
                curSectionData = this.dicData[sects[0]];
            }

            for (int i = 1; i < sects.Length; ++i)
            {
                // 最新セクションデータから要素リストを取得
                if (curSectionData.Data == null)
                {
                    // A node with null Data is turned into a section here. The next part is then
                    // always created fresh, so no later step can fail.
                    curSectionData.Data = new Dictionary<string, ConfigManagerData>();
                }
                else if (!(curSectionData.Data is Dictionary<string, ConfigManagerData>))
                {
                    // Failure is only possible at an existing key value, and every level before it
                    // already existed, so a false return leaves the tree unchanged.
                    return false;
                }

                // セクションリストを取得し、次の指定を検索する
                Dictionary<string, ConfigManagerData> sectionData =
                                        (Dictionary<string, ConfigManagerData>)curSectionData.Data;

                ConfigManagerData nextSectionData = null;
                if (!sectionData.TryGetValue(sects[i], out nextSectionData))
                {
                    // データを追加
                    sectionData.Add(sects[i], new ConfigManagerData());
                    // A missing level is added with null Data, and the next pass gives it a key
                    // list.
                    nextSectionData = sectionData[sects[i]];
                }

                // 次のセクションに設定
                curSectionData = nextSectionData;
            }

            return true;
        }
        #region サブクラス
        /// <summary>
        /// 設定情報管理保持用
        /// </summary>
        private class ConfigManagerData
        {
            /// <summary>
            /// This holds either a Dictionary&lt;string, ConfigManagerData&gt;, for a section, or
            /// any other object, for a key value; the code throughout tells the two apart by that
            /// type test.
            /// </summary>
            private object _data;

            /// <summary>
            /// データプロパティ
            /// </summary>
            public object Data
            {
                get { return this._data; }
                set { this._data = value; }
            }
        }
        #endregion
    }
}
