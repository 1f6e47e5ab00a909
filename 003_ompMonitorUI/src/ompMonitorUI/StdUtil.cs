/*
 * Reads the monitor UI's settings from two XML files and the registry, and creates the named
 * semaphores that limit how many message boxes can be open at once. Application settings come from
 * umpMonitorSetting in the executable's folder, inside a section named after the executable. They
 * are reached only through GetAppSetting, which caches that folder in m_strPathExe on first use.
 * Extension settings live in umpMoniExtInfo.xml under the path stored by SetUserDataPath, so that
 * setter must run before IsExtSetting, GetExtSetting or CreateExtSetting. Failures are not thrown
 * to callers: most methods return an empty string or false and record a code through
 * UtilErr.SetLastError, which GetErrCodeString turns into text.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using ompMonitorUI.Module;
using xUtility;
using Microsoft.Win32;
using System.Configuration;

namespace ompMonitorUI
{
    public static class StdUtil
    {
        /// <summary>
        /// Cached executable folder. It stays empty until GetExecuteFolder first succeeds and is
        /// never reloaded after that.
        /// </summary>
        private static string m_strPathExe = string.Empty;
        /// <summary>
        /// Folder that holds umpMoniExtInfo.xml, also handed out by GetUserDataPath. While it is
        /// still empty, Path.Combine yields a bare file name, which the file calls resolve against
        /// the current directory.
        /// </summary>
        private static string m_strUserDataPath = string.Empty;

        /// <summary>
        /// Codes passed to UtilErr.SetLastError. ERR_ID_OK is the no-error value that
        /// GetErrCodeString turns into an empty string.
        /// </summary>
        private const uint ERR_ID_OK = 0;
        private const uint ERR_ID_CM_XMLFILE_NOEXIST = 115;
        private const uint ERR_ID_CM_SYSTEMERROR = 199;
        private const uint ERR_ID_CM_NO_DATA = 601;

        /// <summary>
        /// These names are system-wide, so every process that opens them shares the same two
        /// semaphores and therefore the same dialog limits.
        /// </summary>
        private const string STR_INFO_MESSAGEBOX_SEMAPHORE_NAME = "INFO_MESSAGEBOX_SEMAPHORE_20100801_191107";
        private const string STR_WARNING_MESSAGEBOX_SEMAPHORE_NAME = "WARNING_MESSAGEBOX_SEMAPHORE_20150310_203159";

        /// <summary>
        /// 共通関数
        /// </summary>
        /// <returns></returns>
        public static string GetErrCodeString()
        {
            // Formats the last error in parentheses, e.g. code 115 gives "(115)". The check below
            // replaces that with an empty string when the code is ERR_ID_OK.
            string sWork = "(" + UtilErr.GetLastError().ToString() + ")";
            if (UtilErr.GetLastError() == ERR_ID_OK)
            {
                sWork = string.Empty;
            }
            return sWork;
        }

        /// <summary>
        /// 設定ファイルからレジストリキーを取得
        /// </summary>
        /// <returns>レジストリキー</returns>
        public static string GetRegistryKey()
        {
            try
            {
                // Returns empty when the file, section or key is missing. GetAppSetting catches
                // its own failures and does not throw them.
                return GetAppSetting("RegistryKey");
            }
            catch (ConfigurationErrorsException)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// RegistoryKey から言語設定を取得
        /// </summary>
        /// <returns>言語設定（レジストリキーが取得できない場合には空文字列）</returns>
        public static string GetRegistryValueLanguage()
        {
            try
            {
                string regKey = GetRegistryKey();
                string regValue = String.Empty;
                string valueName = GetAppSetting("RegistryName");

                // Opens the key read-only under HKEY_LOCAL_MACHINE. A missing subkey gives null
                // rather than an exception. Registry errors are caught below and also become an
                // empty string; ArgumentNullException must stay above ArgumentException because it
                // derives from it.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(regKey, false);
                if(key == null){
                    return String.Empty;
                }

                // A missing value gives null, which the return below turns into an empty string.
                regValue = (String)key.GetValue(valueName);
                key.Close();

                return regValue ?? String.Empty;
            }
            catch (ConfigurationErrorsException)
            {
                return String.Empty;
            }
            catch (ObjectDisposedException)
            {
                return String.Empty;
            }
            catch (System.Security.SecurityException)
            {
                return String.Empty;
            }
            catch (UnauthorizedAccessException)
            {
                return String.Empty;
            }
            catch (IOException)
            {
                return String.Empty;
            }
            catch (ArgumentNullException)
            {
                return String.Empty;
            }
            catch (ArgumentException)
            {
                return String.Empty;
            }

        }

        /// <summary>
        /// 設定ファイルから製品バージョンを取得
        /// </summary>
        /// <returns>製品バージョン</returns>
        public static string GetProductVersion()
        {
            try
            {
                return GetAppSetting("Version");
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }


        /// <summary>
        /// 設定ファイルから製品名を取得
        /// </summary>
        /// <returns>製品名</returns>
        public static string GetProductName()
        {
            try
            {
                return GetAppSetting("ProductName");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// 設定ファイルよりデバッグモード(DebugMode)を取得
        /// </summary>
        /// <returns>取得したデバッグモードを返す</returns>
        public static string GetDebugMode()
        {
            // There is no try block here; GetAppSetting already returns an empty string when the
            // file, section or key is missing.
            return GetAppSetting("DebugMode");
        }

        /// <summary>
        /// 設定値を取得
        /// </summary>
        /// <param name="strKey">キー</param>
        /// <returns>値</returns>
        public static string GetAppSetting(string strKey)
        {
            // Fills the m_strPathExe cache on first use. LoadAppSetting below reads that field
            // directly, not the returned value.
            if (GetExecuteFolder() == null)
            {
                return string.Empty;
            }
            string sWork = string.Empty;
            // A missing file, a missing section, a missing key and a key with an empty value all
            // end up as an empty string, so callers cannot tell them apart.
            if (!LoadAppSetting(m_strPathExe, strKey, ref sWork))
            {
                return string.Empty;
            }
            return sWork;
        }

        /// <summary>
        /// 実行フォルダ位置取得
        /// </summary>
        /// <returns></returns>
        public static string GetExecuteFolder()
        {
            try
            {
                // Application.StartupPath is read once; later calls return the cached value.
                if (m_strPathExe == string.Empty)
                {
                    m_strPathExe = Application.StartupPath;
                }
                return m_strPathExe;
            }
            catch (Exception)
            {
                // On failure the cache stays empty, so the next call tries again.
                UtilErr.SetLastError(ERR_ID_CM_SYSTEMERROR);
            }
            return string.Empty;
        }

        /// <summary>
        /// ユーザーデータパスの取得
        /// </summary>
        /// <returns>ユーザーデータパス</returns>
        public static string GetUserDataPath()
        {
            return m_strUserDataPath;
        }

        /// <summary>
        /// ユーザーデータパスの設定
        /// </summary>
        public static void SetUserDataPath(string path)
        {
            // The path is not checked. A null path makes Path.Combine throw in the extension-file
            // methods, which catch it and report ERR_ID_CM_SYSTEMERROR.
            m_strUserDataPath = path;
        }

        /// <summary>
        /// 拡張設定ファイル(umpMoniExtInfo.xml)の存在確認
        /// </summary>
        /// <returns>存在していればtrue
        /// それ以外はfalse</returns>
        public static bool IsExtSetting()
        {
            try
            {
                // Only the file's existence is tested; its contents are not parsed here.
                string sFullPath = Path.Combine(m_strUserDataPath, "umpMoniExtInfo.xml");
                if (sFullPath == null)
                {
                    return false;
                }
                if (!File.Exists(sFullPath))
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                UtilErr.SetLastError(ERR_ID_CM_SYSTEMERROR);
            }
            return false;
        }

        /// <summary>
        /// 設定値を取得
        /// </summary>
        /// <param name="strKey">キー</param>
        /// <returns>値</returns>
        public static string GetExtSetting(string strKey)
        {
            try
            {
                string sWork = string.Empty;
                // As with GetAppSetting, a missing file, a missing ExtSettings element and a
                // missing key all yield an empty string.
                if (!LoadExtSetting(m_strUserDataPath, strKey, ref sWork))
                {
                    return string.Empty;
                }
                return sWork;
            }
            catch (Exception)
            {
                UtilErr.SetLastError(ERR_ID_CM_SYSTEMERROR);
            }
            return string.Empty;
        }

        /// <summary>
        /// 拡張設定ファイル(umpMoniExtInfo.xml)作成
        /// </summary>
        /// <param name="strWait"></param>
        /// <param name="strCount"></param>
        /// <returns>true:成功　false：失敗</returns>
        public static bool CreateExtSetting(string strWait, string strCount)
        {
            // The file is written only when it does not exist yet. An existing file is left
            // untouched and the call still counts as success.
            return WriteExtSetting(strWait, strCount);
        }

        /// <summary>
        /// 「情報」メッセージボックス表示数制限用のSemaphoreオブジェクトを生成して返す
        /// </summary>
        /// <param name="maxCount">最大で同時に開ける数</param>
        /// <returns></returns>
        public static Semaphore GetInfoMessageBoxSemaphoreObject(int maxCount)
        {
            Semaphore result = null;

            try
            {
                // Opens the semaphore if any process has already created it. In that case maxCount
                // is ignored and the limit set by the creator stays in force.
                result = Semaphore.OpenExisting(STR_INFO_MESSAGEBOX_SEMAPHORE_NAME);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                //生成
                try
                {
                    // Initial and maximum count are both maxCount, so every slot starts free. If
                    // another process creates the same name in the meantime, this constructor
                    // opens that semaphore instead. Any failure here, or any OpenExisting failure
                    // other than a missing semaphore, yields null, and callers then skip the
                    // dialog.
                    result = new Semaphore(maxCount, maxCount, STR_INFO_MESSAGEBOX_SEMAPHORE_NAME);
                }
                catch
                {
                    result = null;
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// 「警告」メッセージボックス表示数制限用のSemaphoreオブジェクトを生成して返す
        /// </summary>
        /// <param name="maxCount">最大で同時に開ける数</param>
        /// <returns></returns>
        public static Semaphore GetWarningMessageBoxSemaphoreObject(int maxCount)
        {
            Semaphore result = null;

            try
            {
                // Same open-or-create sequence as the info semaphore, but under a separate name,
                // so info and warning dialogs are counted separately.
                result = Semaphore.OpenExisting(STR_WARNING_MESSAGEBOX_SEMAPHORE_NAME);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                //生成
                try
                {
                    result = new Semaphore(maxCount, maxCount, STR_WARNING_MESSAGEBOX_SEMAPHORE_NAME);
                }
                catch
                {
                    result = null;
                }
            }
            catch
            {
            }

            return result;
        }
        /// <summary>
        /// プロセスファイル名取得
        /// </summary>
        /// <returns>プロセスファイル名</returns>
        private static string GetFileName()
        {
            try
            {
                string strWork = System.Windows.Forms.Application.ExecutablePath;

                int mark = 0;
                // The loop leaves mark at the last directory separator. For example,
                // C:\dir\App.exe strips to App.exe, and the four-character removal below leaves
                // App. With no separator, or only one at index 0, nothing is stripped. A name
                // shorter than four characters throws, which is caught below and returns empty.
                int pos = strWork.IndexOf(Path.DirectorySeparatorChar, 0);
                while (pos > -1)
                {
                    mark = pos;
                    pos = strWork.IndexOf(Path.DirectorySeparatorChar, pos + 1);
                }
                if (mark > 0)
                {
                    strWork = strWork.Remove(0, mark + 1);
                }

                strWork = strWork.Remove( strWork.Length - 4, 4 );

                return strWork;
            }
            catch (Exception)
            {
                UtilErr.SetLastError(ERR_ID_CM_SYSTEMERROR);
            }

            return string.Empty;
        }

        /// <summary>
        /// 設定ファイル(umpMonitorSetting)よりプロパティ(設定値)読込
        /// </summary>
        /// <param name="strKey">キー</param>
        /// <param name="strSetInfo">設定値を返す</param>
        /// <returns>true：取得成功 false：取得失敗</returns>
        private static bool LoadAppSetting(string strPath, string strKey, ref string strSetInfo)
        {
            try
            {
                XmlDocument objXmldoc = null;
                XmlNode objXmlnSection = null;
                string strSection = string.Empty;
                // The settings file name has no extension.
                string strFile = System.IO.Path.Combine(strPath, "umpMonitorSetting");
                if (strFile == null)
                {
                    return false;
                }

                if (!File.Exists(strFile))
                {
                    return false;
                }

                strSection = GetFileName();

                objXmldoc = new XmlDocument();
                // A null resolver stops the loader from fetching external DTDs or entities that
                // the file references.
                objXmldoc.XmlResolver = null;
                objXmldoc.Load(strFile);

                // The section name is matched case-sensitively against the lower-cased executable
                // name, so App.exe reads the <app> element under <configuration>.
                strSection = strSection.ToLower();

                // If there is no root-level configuration element, SelectSingleNode returns null,
                // the loop throws, and the general catch records ERR_ID_CM_SYSTEMERROR.
                objXmlnSection = objXmldoc.SelectSingleNode("configuration");
                foreach (XmlNode objXmlnTarget in objXmlnSection.ChildNodes)
                {
                    // Only the first matching section is read. If no section matches, the method
                    // still returns true with strSetInfo unchanged.
                    if (objXmlnTarget.Name == strSection)
                    {
                        foreach (XmlNode objXmlnData in objXmlnTarget.ChildNodes)
                        {
                            // Every appSettings child of the section is searched. Any one that
                            // lacks the key fails the whole lookup, even if an earlier one
                            // supplied it.
                            if ( objXmlnData.Name == "appSettings" && !ReadAppSettings( objXmlnData, strKey, ref strSetInfo ) )
                            {
                                return false;
                            }
                        }
                        break;
                    }
                }
            }
            catch (XmlException)
            {
                // Malformed XML is reported as ERR_ID_CM_XMLFILE_NOEXIST.
                UtilErr.SetLastError(ERR_ID_CM_XMLFILE_NOEXIST);
                return false;
            }
            catch (Exception)
            {
                UtilErr.SetLastError(ERR_ID_CM_SYSTEMERROR);
                return false;
            }
            return true;
        }

        /// <summary>
        /// XMLファイルを読み込み
        /// </summary>
        /// <param name="objXmlNode">ノード</param>
        /// <param name="strSettingKey">キー</param>
        /// <param name="strSettingInfo">値</param>
        /// <returns>TRUE：取得成功　FALSE：取得失敗</returns>
        private static bool ReadAppSettings( XmlNode objXmlNode, string strSettingKey, ref string strSettingInfo )
        {
            try
            {
                if ( objXmlNode == null ) return false;

                // Takes the first child whose name equals the key exactly, case-sensitively, and
                // returns its InnerText, which flattens any nested markup to text. A missing key
                // returns false without setting an error code.
                foreach ( XmlNode objXmlnInfo in objXmlNode.ChildNodes )
                {
                    if ( strSettingKey == objXmlnInfo.Name )
                    {
                        strSettingInfo = objXmlnInfo.InnerText;
                        return true;
                    }
                }
            }
            catch ( XmlException )
            {
                UtilErr.SetLastError( ERR_ID_CM_XMLFILE_NOEXIST );
                return false;
            }
            catch ( Exception )
            {
                UtilErr.SetLastError( ERR_ID_CM_SYSTEMERROR );
                return false;
            }
            return false;
        }

        /// <summary>
        /// 拡張属性ファイル(umpMoniExtInfo.xml)読込
        /// </summary>
        /// <param name="strKey">キー</param>
        /// <param name="strSetInfo">設定値を返す</param>
        /// <returns>true：取得成功 false：取得失敗</returns>
        private static bool LoadExtSetting(string strPath, string strKey, ref string strSetInfo)
        {
            try
            {
                XmlDocument objXmldoc = null;
                XmlNode objXmlnSection = null;
                string strFile = System.IO.Path.Combine(strPath, "umpMoniExtInfo.xml");
                if (strFile == null)
                {
                    return false;
                }

                if (!File.Exists(strFile))
                {
                    return false;
                }

                objXmldoc = new XmlDocument();
                objXmldoc.XmlResolver = null;
                objXmldoc.Load(strFile);

                // Same lookup as LoadAppSetting, except the section is a fixed ExtSettings element
                // whose children are the keys directly, with no appSettings level.
                objXmlnSection = objXmldoc.SelectSingleNode("configuration");
                foreach (XmlNode objXmlnTarget in objXmlnSection.ChildNodes)
                {
                    if (objXmlnTarget.Name == "ExtSettings")
                    {
                        if (!ReadExtSettings(objXmlnTarget, strKey, ref strSetInfo))
                        {
                            return false;
                        }
                        break;
                    }
                }
            }
            catch (XmlException)
            {
                UtilErr.SetLastError(ERR_ID_CM_XMLFILE_NOEXIST);
                return false;
            }
            catch (Exception)
            {
                UtilErr.SetLastError(ERR_ID_CM_SYSTEMERROR);
                return false;
            }

            return true;
        }

        /// <summary>
        /// XMLファイルを読み込み
        /// </summary>
        /// <param name="objXmlNode">ノード</param>
        /// <param name="strSettingKey">キー</param>
        /// <param name="strSettingInfo">値</param>
        /// <returns>TRUE：取得成功　FALSE：取得失敗</returns>
        private static bool ReadExtSettings(XmlNode objXmlNode, string strSettingKey, ref string strSettingInfo)
        {
            try
            {
                if (objXmlNode == null) return false;

                // Same first-match, case-sensitive rule as ReadAppSettings.
                foreach (XmlNode objXmlnInfo in objXmlNode.ChildNodes)
                {
                    if (strSettingKey == objXmlnInfo.Name)
                    {
                        strSettingInfo = objXmlnInfo.InnerText;
                        return true;
                    }
                }
            }
            catch (XmlException)
            {
                UtilErr.SetLastError(ERR_ID_CM_XMLFILE_NOEXIST);
                return false;
            }
            catch (Exception)
            {
                UtilErr.SetLastError(ERR_ID_CM_SYSTEMERROR);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 拡張属性XMLファイルを作成
        /// </summary>
        /// <param name="strWaittime">Waittime</param>
        /// <param name="strRetryCount">RetryCount</param>
        /// <returns>true：成功 flase：失敗</returns>
        private static bool WriteExtSetting(string strWaittime, string strRetryCount)
        {
            // Clears the last error first, so the code read afterwards reflects only this call.
            UtilErr.SetLastError(ERR_ID_OK);
            try
            {
                string strXML = string.Empty;
                string strFile = System.IO.Path.Combine(m_strUserDataPath, "umpMoniExtInfo.xml");
                if (strFile == null)
                {
                    return false;
                }

                // An existing file is never overwritten, so this method cannot change values
                // already on disk.
                if (File.Exists(strFile))
                {
                    return true;
                }

                if (strFile == null)
                {
                    UtilErr.SetLastError(ERR_ID_CM_NO_DATA);
                    return false;
                }

                // Values are inserted without escaping. For example, a value of "<5" makes LoadXml
                // throw an XmlException, which returns false with ERR_ID_CM_XMLFILE_NOEXIST before
                // any file is written.
                strXML = strXML + "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                                + "<configuration><ExtSettings><AuthenWaitTime>"
                                + strWaittime
                                + "</AuthenWaitTime><AuthenRetryCount>"
                                + strRetryCount
                                + "</AuthenRetryCount></ExtSettings></configuration>";

                XmlDocument objXmldoc = new XmlDocument();
                objXmldoc.LoadXml(strXML);

                // Keeps the XML declaration and writes the elements indented.
                XmlWriterSettings objSettings = new XmlWriterSettings();
                objSettings.OmitXmlDeclaration = false;
                objSettings.Indent = true;

                XmlWriter objXmlw = XmlWriter.Create(strFile, objSettings);
                try
                {
                    objXmldoc.Save(objXmlw);
                }
                finally
                {
                    // Closing in finally releases the file handle even when Save throws; the
                    // exception still reaches the catches below.
                    objXmlw.Close();
                }
            }
            catch (XmlException)
            {
                UtilErr.SetLastError(ERR_ID_CM_XMLFILE_NOEXIST);
                return false;
            }
            catch (Exception)
            {
                UtilErr.SetLastError(ERR_ID_CM_SYSTEMERROR);
                return false;
            }
            return true;
        }
    }
}
