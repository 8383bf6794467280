using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

public class LauncherTests {
    /// <summary>
    /// One folder per test run serves as both the working folder and the data home of every launch.
    /// </summary>
    private static readonly string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    // Starts bin/EVRIREX.exe as a user would, from another working folder.
    private static Process Launch() {
        ProcessStartInfo info = new ProcessStartInfo("mono",
            "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EVRIREX.exe") + "\"");
        info.UseShellExecute = false;
        info.WorkingDirectory = temp;
        // Under Mono this moves the child's local application data into the temp folder, so its
        // logs stay apart.
        info.EnvironmentVariables["XDG_DATA_HOME"] = temp;
        return Process.Start(info);
    }

    [Fact]
    public void LaunchStartsTheDeskOnce() {
        Directory.CreateDirectory(temp);
        try {
            Assert.True(Launch().WaitForExit(30000));
            // Polls for up to 150 × 200 ms = 30 s for the desk to appear.
            for (int i = 0; i < 150 && Process.GetProcessesByName("EVRIREX_ControlDesk").Length == 0; i++) {
                Thread.Sleep(200);
            }
            Assert.Single(Process.GetProcessesByName("EVRIREX_ControlDesk"));

            // The second start waits on its message and starts no second desk.
            Process second = Launch();
            // A launcher still running after 5 s is held by its already-open message box.
            Assert.False(second.WaitForExit(5000));
            second.Kill();
            Assert.Single(Process.GetProcessesByName("EVRIREX_ControlDesk"));
        } finally {
            foreach (Process desk in Process.GetProcessesByName("EVRIREX_ControlDesk")) {
                desk.Kill();
            }
        }
    }
}
