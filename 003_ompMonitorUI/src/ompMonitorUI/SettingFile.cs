/*
 * Saves and loads a SettingInfo object as a small XML file whose root is UserSettings. Write
 * builds the whole document as one string, parses it with XmlDocument and saves it indented. Read
 * loads the file and hands the WindowSetting and ConfigurationSetting sections to
 * ReadWindowSetting and ReadConfigInfo, which fill the caller's object in place. Results come back
 * as a boolean or null, with a code left in UtilErr's last error instead of an exception, and
 * unexpected exceptions are logged through Sp1LogManage. The element-name constants are shared by
 * writing and reading, so renaming any of them stops existing files from loading.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Security;
using System.Security.Cryptography;

namespace ompMonitorUI {
	/// <summary>
	/// Holds no state: every method works only on its arguments, so one instance can serve any
	/// number of files.
	/// </summary>
	public class SettingFile {
		/// <summary>
		/// UserSettings
		/// </summary>
		const string USERSETTING = "UserSettings";

		/// <summary>
		/// Version
		/// </summary>
		const string VERSION = "Version";

		/// <summary>
		/// Window Setting
		/// </summary>
		const string WNDSETTING = "WindowSetting";

		/// <summary>
		/// window location
		/// </summary>
		const string LOCATION = "Location";

		/// <summary>
		/// X-Position
		/// </summary>
		const string XPOSITION = "X";

		/// <summary>
		/// Y-Position
		/// </summary>
		const string YPOSITION = "Y";

		/// <summary>
		/// configuration setting
		/// </summary>
		const string CONFIGSETTING = "ConfigurationSetting";

		/// <summary>
		/// MFP connection information
		/// </summary>
		const string CONNINFO = "ConnetionInformation";

		/// <summary>
		/// connection MFP1
		/// </summary>
		const string CONNMFP1 = "ConnectionMFP1";

		/// <summary>
		/// port number1
		/// </summary>
		const string PORTNO1 = "PortNumber1";

		/// <summary>
		/// connection MFP2
		/// </summary>
		const string CONNMFP2 = "ConnectionMFP2";

		/// <summary>
		/// port number2
		/// </summary>
		const string PORTNO2 = "PortNumber2";

		/// <summary>
		/// notify setting
		/// </summary>
		const string NOTIFYSETTING = "NotifySetting";
		/// <summary>
		/// These are the exact, case-sensitive texts ReadConfigInfo accepts for NotifySetting;
		/// Write emits the value's ToString() text, and that text must equal one of these for the
		/// file to read back.
		/// </summary>
		const string NOTIFYSETTING_BOTH	= "Both";
		const string NOTIFYSETTING_ERROR= "Error";
		const string NOTIFYSETTING_NONE	= "None";
		/// <summary>
		/// application information
		/// </summary>
		const string APPINFO = "ApplicationInformation";

		/// <summary>
		/// current path
		/// </summary>
		const string APPPATH = "CurrentPath";

		/// <summary>
		/// version number
		/// </summary>
		const string VERSION_NO = "1";

		/// <summary>
		/// Constructor
		/// </summary>
		public SettingFile() {
 		}

		/// <summary>
		/// Write the setting information to the setting file
		/// </summary>
		/// <param name="strFile">setting file name</param>
		/// <param name="objSetInfo">setting information</param>
		public bool Write(String strFile, SettingInfo objSetInfo) {
			// Clears the last error so that a true result leaves it at 0; each failure path below
			// overwrites it with its own code before returning false.
			UtilErr.SetLastError(0u);

			try {
				String strXml = String.Empty;
				String strVersion = String.Empty;

				// Both arguments are required; a null file name or setting object fails with 601
				// before anything is built or opened, so an existing file stays untouched.
				if (strFile == null || objSetInfo == null) {
					UtilErr.SetLastError(601u);

					return false;
				}

				// Only this fixed version is written; Read skips the Version element, so its value
				// is never checked on load.
				strVersion = VERSION_NO;

				// String fields pass through SecurityElement.Escape so characters such as < and &
				// become entities; a value "a&b" is stored as a&amp;b and comes back as a&b
				// through InnerText. The positions and NotifySetting go in as their ToString()
				// text without escaping.
				strXml += "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
							"<" + USERSETTING + ">" +
								"<" + VERSION + ">" + strVersion + "</" + VERSION + ">" +
								"<" + WNDSETTING + ">" +
									"<" + LOCATION + ">" +
										"<" + XPOSITION + ">" + objSetInfo.XPos.ToString() + "</" + XPOSITION + ">" +
										"<" + YPOSITION + ">" + objSetInfo.YPos.ToString() + "</" + YPOSITION + ">" +
									"</" + LOCATION + ">" +
								"</" + WNDSETTING + ">" +
								"<" + CONFIGSETTING + ">" +
									"<" + CONNINFO + ">" +
										"<" + CONNMFP1 + ">" + SecurityElement.Escape(objSetInfo.ConnectionMFP1) + "</" + CONNMFP1 + ">" +
										"<" + PORTNO1 + ">" + SecurityElement.Escape(objSetInfo.PortNumber1) + "</" + PORTNO1 + ">" +
										"<" + CONNMFP2 + ">" + SecurityElement.Escape(objSetInfo.ConnectionMFP2) + "</" + CONNMFP2 + ">" +
										"<" + PORTNO2 + ">" + SecurityElement.Escape(objSetInfo.PortNumber2) + "</" + PORTNO2 + ">" +
									"</" + CONNINFO + ">" +
									"<" + NOTIFYSETTING + ">" + objSetInfo.NotifySetting + "</" + NOTIFYSETTING + ">" +
									"<" + APPINFO + ">" +
										"<" + APPPATH + ">" + SecurityElement.Escape(objSetInfo.AppPath) + "</" + APPPATH + ">" +
									"</" + APPINFO + ">" +
								"</" + CONFIGSETTING + ">" +
							"</" + USERSETTING + ">";

				// Parsing the concatenated text before saving makes malformed content fail here
				// with an XmlException (115) before the file is opened, so a bad string cannot
				// truncate an existing file.
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(strXml);

				// Keeps the XML declaration and writes one element per line, so the saved layout
				// differs from the single-line string above while the content stays the same.
				XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
				xmlWriterSettings.OmitXmlDeclaration = false;
				xmlWriterSettings.Indent = true;

				// XmlWriter.Create truncates or creates the file here. The writer is closed even
				// when Save fails.
				XmlWriter xmlWriter = XmlWriter.Create(strFile, xmlWriterSettings);
				try {
					xmlDoc.Save(xmlWriter);
				} finally {
					xmlWriter.Close();
				}

			} catch (XmlException e) {
				// 115 marks XML errors; the branch below gives 199 for anything else, such as a
				// path that cannot be written, and both log the exception message.
				UtilErr.SetLastError(115u);
				Sp1LogManage.WriteLog("SettingFile.Write:", UtilErr.GetLastError().ToString(), e.Message);
				return false;
			} catch (Exception e) {
				UtilErr.SetLastError(199u);
				Sp1LogManage.WriteLog("SettingFile.Write:", UtilErr.GetLastError().ToString(), e.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Read the setting information from the setting file
		/// </summary>
		/// <param name="strFile">setting file name</param>
		/// <param name="objSetInfo">setting information</param>
		public bool Read(String strFile, ref SettingInfo objSetInfo) {
			// Resets the last error; on success it stays 0, while failures leave 602 (no file),
			// 603 (bad section), 115 or 199.
			UtilErr.SetLastError(0u);

			try {
				XmlDocument xmlDoc = null;
				XmlNode xnd = null;

				// A null name and a missing file both give 602 without logging, and in both cases
				// the caller's object is left unchanged.
				if (strFile == null) {
					UtilErr.SetLastError(602u);

					return false;
				}

				if (!File.Exists(strFile)) {
					UtilErr.SetLastError(602u);

					return false;
				}

				xmlDoc = new XmlDocument();
				xmlDoc.Load(strFile);
				// Selects the root by name; if the root element has another name this returns
				// null, and the loop below then throws, which is reported as 199.
				xnd = xmlDoc.SelectSingleNode(USERSETTING);

				// Sections are handled in file order, and each one only overwrites the fields it
				// finds, so values already in objSetInfo act as defaults for anything missing. An
				// unknown section, or a section reader returning false, stops the read with 603
				// and replaces the reader's own code; fields filled before that point keep their
				// new values.
				foreach (XmlNode node in xnd.ChildNodes) {
					switch (node.Name) {
						// The version text is not examined, so files with any Version value load
						// the same way.
						case VERSION:
							break;

						case WNDSETTING:
							if (ReadWindowSetting(node, ref objSetInfo) == false) {
								UtilErr.SetLastError(603u);
								return false;
							}
							break;

						case CONFIGSETTING:
							if (ReadConfigInfo(node, ref objSetInfo) == false) {
								UtilErr.SetLastError(603u);
								return false;
							}
							break;

						default:
							UtilErr.SetLastError(603u);
							return false;
					}
				}

			} catch (XmlException e) {
				UtilErr.SetLastError(115u);
				Sp1LogManage.WriteLog("SettingFile.Read:", UtilErr.GetLastError().ToString(), e.Message);
				return false;
			} catch (Exception e) {
				UtilErr.SetLastError(199u);
				Sp1LogManage.WriteLog("SettingFile.Read:", UtilErr.GetLastError().ToString(), e.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Read window settings
		/// </summary>
		/// <param name="objXmlNode">XMLNodeobject</param>
		/// <param name="objSettingInfo">setting information</param>
		private bool ReadWindowSetting(XmlNode objXmlNode, ref SettingInfo objSettingInfo) {
			try {
				// Read does not check objSetInfo for null, so a null object reaches this point,
				// fails with 604, and Read then turns that into 603.
				if (objXmlNode == null || objSettingInfo == null) {
					UtilErr.SetLastError(604u);

					return false;
				}

				// Only the first child is inspected: when it is Location, its X and Y children are
				// read; otherwise the section is accepted without changing anything. Children
				// after the first are ignored.
				if (objXmlNode.ChildNodes[0].Name == LOCATION) {
					foreach (XmlNode node in objXmlNode.ChildNodes[0].ChildNodes) {
						switch (node.Name) {
							case XPOSITION:
								// An empty X keeps the current value, while non-numeric text makes
								// int.Parse throw and is reported as 199; "<X>120</X>" sets XPos
								// to 120, but "<X>12a</X>" fails the whole read.
								if (node.InnerText != String.Empty) {
									objSettingInfo.XPos = int.Parse(node.InnerText);
								}

								break;

							case YPOSITION:
								if (node.InnerText != String.Empty) {
									objSettingInfo.YPos = int.Parse(node.InnerText);
								}
								break;

							// Any other node under Location fails with 605, including an XML
							// comment, whose node name is #comment.
							default:
								UtilErr.SetLastError(605u);
								return false;
						}
					}
				}

			} catch (XmlException e) {
				UtilErr.SetLastError(115u);
				Sp1LogManage.WriteLog("SettingFile.ReadWindowSetting:", UtilErr.GetLastError().ToString(), e.Message);
				return false;
			} catch (Exception e) {
				UtilErr.SetLastError(199u);
				Sp1LogManage.WriteLog("SettingFile.ReadWindowSetting:", UtilErr.GetLastError().ToString(), e.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Read configuration information
		/// </summary>
		/// <param name="objXmlNode">XMLNodeobject</param>
		/// <param name="objSettingInfo">setting information</param>
		private bool ReadConfigInfo(XmlNode objXmlNode, ref SettingInfo objSettingInfo) {
			try {
				// Unlike ReadWindowSetting, this reader logs every failure, and it has no separate
				// XmlException branch, so any exception is reported as 199.
				if (objXmlNode == null || objSettingInfo == null) {
					UtilErr.SetLastError(604u);
					Sp1LogManage.WriteLog("SettingFile.ReadConfigInfo:", UtilErr.GetLastError().ToString(), "");
					return false;
				}

				foreach (XmlNode node in objXmlNode.ChildNodes) {
					switch (node.Name) {
						case CONNINFO:
							// Search for an MFP information child node
							foreach (XmlNode nodeChildren in node.ChildNodes) {
								// Each value is copied as parsed text with entities already
								// decoded; an absent element leaves the old value, and an empty
								// one sets an empty string.
								switch (nodeChildren.Name) {
									case CONNMFP1:
										objSettingInfo.ConnectionMFP1 = nodeChildren.InnerText;
										break;

									case PORTNO1:
										objSettingInfo.PortNumber1 = nodeChildren.InnerText;
										break;

									case CONNMFP2:
										objSettingInfo.ConnectionMFP2 = nodeChildren.InnerText;
										break;

									case PORTNO2:
										objSettingInfo.PortNumber2 = nodeChildren.InnerText;
										break;

									default:
										UtilErr.SetLastError(605u);
										Sp1LogManage.WriteLog("SettingFile.ReadConfigInfo.CONNINFO:", UtilErr.GetLastError().ToString(), "");
										return false;
								}
							}
							break;

						case NOTIFYSETTING:				
							// The match is exact and case-sensitive: "Error" selects
							// eNotifySetting.Error, while "error" or an empty element fails with
							// 605.
							switch(node.InnerText) {
								case NOTIFYSETTING_BOTH: objSettingInfo.NotifySetting = SettingInfo.eNotifySetting.Both; break;
								case NOTIFYSETTING_ERROR:objSettingInfo.NotifySetting = SettingInfo.eNotifySetting.Error; break;
								case NOTIFYSETTING_NONE: objSettingInfo.NotifySetting = SettingInfo.eNotifySetting.None; break;
								default:
									UtilErr.SetLastError(605u);
									Sp1LogManage.WriteLog("SettingFile.ReadConfigInfo.NOTIFYSETTING:", UtilErr.GetLastError().ToString(), "");
									return false;
							}
							break;

						case APPINFO:
							// Search for application information child node
							foreach (XmlNode nodeChildren in node.ChildNodes) {
								switch (nodeChildren.Name) {
									// CurrentPath is accepted so the section passes, but its text
									// is not copied into objSettingInfo, so the AppPath saved by
									// Write is not restored by Read.
									case APPPATH:
										break;

									default:
										UtilErr.SetLastError(605u);
										Sp1LogManage.WriteLog("SettingFile.ReadConfigInfo.APPINFO:", UtilErr.GetLastError().ToString(), "");
										return false;
								}
							}
							break;

						default:
							UtilErr.SetLastError(605u);
							Sp1LogManage.WriteLog("SettingFile.ReadConfigInfo.Default:", UtilErr.GetLastError().ToString(), "");
							return false;
					}
				}
			} catch (Exception e) {
				UtilErr.SetLastError(199u);
				Sp1LogManage.WriteLog("SettingFile.ReadConfigInfo:", UtilErr.GetLastError().ToString(), e.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Password encryption
		/// </summary>
		/// <param name="strPwd">Password</param>
		/// <returns>Password after encryption</returns>
		private String EncryptPassword(String strPwd) {
			// Every failure, including a null password (606), returns null, so callers must test
			// for null rather than catch an exception. On success the result is the UTF-8 bytes
			// after CipherManager.Encrypt, written as Base64 text.
			String strPwdEnc = null;

			try {
				byte[] PwdBuf = null;

				if (strPwd == null) {
					UtilErr.SetLastError(606u);

					return null;
				}

				// Convert the password string into a UTF-8 byte array
				PwdBuf = System.Text.Encoding.UTF8.GetBytes(strPwd);

				// Encrypt password
				PwdBuf = CipherManager.Encrypt(PwdBuf);

				// Convert an encrypted password into a string
				strPwdEnc = Convert.ToBase64String(PwdBuf);

			} catch (ArgumentNullException e) {
				// 103 is reserved for an ArgumentNullException raised inside the try; any other
				// exception gives 199.
				UtilErr.SetLastError(103u);
				Sp1LogManage.WriteLog("SettingFile.EncryptPassword:", UtilErr.GetLastError().ToString(), e.Message);
				return null;
			} catch (Exception e) {
				UtilErr.SetLastError(199u);
				Sp1LogManage.WriteLog("SettingFile.EncryptPassword:", UtilErr.GetLastError().ToString(), e.Message);
				return null;
			}

			return strPwdEnc;
		}

		/// <summary>
		/// Password decryption
		/// </summary>
		/// <param name="strPwd">Password</param>
		/// <returns>Password after decryption</returns>
		private String DecryptPassword(String strPwd) {
			// Reverses EncryptPassword step by step: Base64 text, then CipherManager.Decrypt, then
			// UTF-8 bytes back to a string. Unlike the other methods, it does not clear the last
			// error first.
			String strPwdEnc = null;

			try {
				byte[] PwdBuf = null;

				if (strPwd == null) {
					UtilErr.SetLastError(607u);
					Sp1LogManage.WriteLog("SettingFile.DecryptPassword:", UtilErr.GetLastError().ToString(), "");
					return null;
				}

				// An empty string skips decoding and returns null without setting a code, the same
				// result as a failure. Text that is not valid Base64 makes FromBase64String throw
				// FormatException, which gives 199.
				if (strPwd != String.Empty) {
					// Decode the base-64 password string into a byte array
					PwdBuf = Convert.FromBase64String(strPwd);
					
					// Decrypt the password
					PwdBuf = CipherManager.Decrypt(PwdBuf);
				
					// Converts a password from a byte array to a string
					strPwdEnc = System.Text.Encoding.UTF8.GetString(PwdBuf);
				}

			} catch (ArgumentNullException e) {
				UtilErr.SetLastError(103u);
				Sp1LogManage.WriteLog("SettingFile.DecryptPassword:", UtilErr.GetLastError().ToString(), e.Message);
				return null;
			} catch (Exception e) {
				UtilErr.SetLastError(199u);
				Sp1LogManage.WriteLog("SettingFile.DecryptPassword:", UtilErr.GetLastError().ToString(), e.Message);
				return null;
			}

			return strPwdEnc;
		}
	}
}
