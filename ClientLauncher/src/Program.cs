using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

internal class ClientLauncher {
    [STAThread]
    private static void Main() {
        Application.EnableVisualStyles();
        try {
            // BaseDirectory is the launcher's own folder, so the target must sit beside it
            // regardless of the current directory.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EVRIREX_ControlDesk.exe");
            if (!File.Exists(exe)) {
                throw new Exception("Extract the complete For Client folder first.");
            }

            // Matching is by process name only, so any running process named EVRIREX_ControlDesk
            // from any folder counts as open; each Process handle is disposed as the loop moves
            // on.
            foreach (Process existing in Process.GetProcessesByName("EVRIREX_ControlDesk")) {
                using (existing) {
                    if (!existing.HasExited) {
                        MessageBox.Show("EVRIREX Auto is already open. Select it from the taskbar.", "EVRIREX 1.0");
                        return;
                    }
                }
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = exe;
            // The working directory is set so the started program resolves relative files from its
            // own folder.
            startInfo.WorkingDirectory = Path.GetDirectoryName(exe);
            startInfo.UseShellExecute = true;
            Process.Start(startInfo);
        } catch (Exception ex) {
            MessageBox.Show(ex.Message, "EVRIREX 1.0");
        }
    }
}
