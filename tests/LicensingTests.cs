using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EVRIREX.Licensing;
using Xunit;

// One class, so that its tests never run at once: under Mono the local application data folder
// follows XDG_DATA_HOME, a variable of the whole process, which each test points at a fresh folder.
public class LicensingTests {
    private static string FreshDataHome() {
        string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(home);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        return home;
    }

    [Fact]
    public void BridgeLogsItsCallsAndUiThreadExceptionsNameTheLog() {
        FreshDataHome();
        LicenseGate.RequireLicense();
        LicenseGate.PopulateSetup(new Panel());
        LicenseGate.RefreshSetup();
        string[] lines = File.ReadAllLines(StartupDiagnostics.LogPath);
        Assert.Equal(3, lines.Length);
        Assert.Contains(" === EVRIREX 1.0 diagnostic session === ", lines[0]);
        Assert.EndsWith(" RequireLicense compatibility bridge reached", lines[1]);
        Assert.EndsWith(" PopulateSetup reached", lines[2]);
        foreach (string line in lines) {
            DateTime stamp = DateTime.ParseExact(line.Split(' ')[0], "o", CultureInfo.InvariantCulture,
                DateTimeStyles.RoundtripKind);
            Assert.Equal(DateTimeKind.Utc, stamp.Kind);
        }

        // The dialog is modal: the timer ticks inside its loop, reads its text and closes it.
        string shown = null;
        Timer timer = new Timer();
        timer.Interval = 200;
        timer.Tick += delegate {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) {
                shown = (string)form.GetType().GetField("msgbox_text",
                    BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                form.Close();
            }
        };
        timer.Start();
        Application.OnThreadException(new Exception("boom"));
        timer.Stop();
        Assert.Contains(StartupDiagnostics.LogPath, shown);
        Assert.Contains("System.Exception: boom", shown);
        string log = File.ReadAllText(StartupDiagnostics.LogPath);
        Assert.Contains(" UI THREAD EXCEPTION" + Environment.NewLine + "System.Exception: boom", log);
    }

    [Fact]
    public void WriteSwallowsALogFolderThatCannotBeMade() {
        File.WriteAllText(Path.Combine(FreshDataHome(), "EVRIREX"), "");
        StartupDiagnostics.Write("lost");
    }
}
