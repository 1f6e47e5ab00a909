/*
 * Lists the Windows versions that can be reported, each tagged with an EnumValue attribute holding
 * a string key. Unknown is 0, so a default OSType is Unknown, and the other members follow in
 * declaration order from 1 to 10.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using weltarel.Michigan.Jlc.WCF;

namespace ompMonitorUI {
    /// <summary>
    /// OS type
    /// </summary>
    public enum OSType
    {
        [EnumValue("OMPMonitor_OS_Unknown")]
        Unknown = 0,
        [EnumValue("OMPMonitor_OS_Win95")]
        Win95,
        [EnumValue("OMPMonitor_OS_Win98")]
        Win98,
        [EnumValue("OMPMonitor_OS_WinMe")]
        WinMe,
        [EnumValue("OMPMonitor_OS_WinNT")]
        WinNT,
        [EnumValue("OMPMonitor_OS_Win2000")]
        Win2000,
        [EnumValue("OMPMonitor_OS_WinXP")]
        WinXP,
        [EnumValue("OMPMonitor_OS_WinServer2003")]
        WinServer2003,
        [EnumValue("OMPMonitor_OS_Vista")]
        WinVista,
        [EnumValue("OMPMonitor_OS_Win7")]
        Win7,
        [EnumValue("OMPMonitor_OS_WinServer2008")]
        WinServer2008
    }
}
