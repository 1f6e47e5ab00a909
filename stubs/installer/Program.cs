// Stand-in for the outside installers that InstForm.exe runs: the LK-114_ManagerPort Setup.exe,
// each driver's installer and umpMonSetCL.exe. Nothing is installed: each run records its path
// and arguments (each in brackets) in $TMPDIR/LK114_installer.log and exits 0, after LK114_INSTALLER_SECONDS seconds
// (none when unset), the time an installer is at work. As Setup.exe in LK-114_ManagerPort\32bit
// or \64bit, it acts as the ManagerPort setup: it registers that folder as the install folder
// (HKLM\SOFTWARE\SYVOZA JALNEVO\LK-114_ManagerPort, InstallDir) and leaves umpMonSetCL.exe there.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

static class Program
{
    const string REGISTRYKEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\SYVOZA JALNEVO\LK-114_ManagerPort";

    static int Main(string[] args)
    {
        // InstForm starts installers by Windows paths ("...\InstForm\driver\driver1\x.exe")
        string exe = Assembly.GetEntryAssembly().Location.Replace('\\', Path.DirectorySeparatorChar);
        string folder = Path.GetDirectoryName(exe);
        File.AppendAllText(Path.Combine(Path.GetTempPath(), "LK114_installer.log"),
            string.Format("{0:yyyy/MM/dd HH:mm:ss} {1} {2}\n", DateTime.Now, exe, string.Join(" ", Array.ConvertAll(args, a => "[" + a + "]"))));

        int seconds;
        if (int.TryParse(Environment.GetEnvironmentVariable("LK114_INSTALLER_SECONDS"), out seconds))
        {
            System.Threading.Thread.Sleep(seconds * 1000);
        }
        if (string.Equals(Path.GetFileName(exe), "Setup.exe", StringComparison.OrdinalIgnoreCase)
            && Path.GetFileName(Path.GetDirectoryName(folder)) == "LK-114_ManagerPort")
        {
            File.Copy(exe, Path.Combine(folder, "umpMonSetCL.exe"), true);
            Registry.SetValue(REGISTRYKEY, "InstallDir", folder);
        }
        return 0;
    }
}
