/*
 * Appends timestamped lines to a per-user log file and, once installed, hooks process and Windows
 * Forms exception and exit events so they are recorded there. Write takes a shared lock around
 * each append and swallows any I/O failure, so logging never throws to its callers. The
 * LicenseGate entry points call Install before writing, so whichever one runs first sets up the
 * hooks.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace EVRIREX.Licensing
{
    /// <summary>
    /// Last-resort launch diagnostics. Does not capture keystrokes, form fields,
    /// clipboard contents, prompts, passwords or broker logon values.
    /// </summary>
    public static class StartupDiagnostics
    {
        /// <summary>
        /// Shared lock so that concurrent Write calls from different threads do not interleave
        /// their appends to the same file.
        /// </summary>
        private static readonly object gate = new object();
        private static bool installed;

        public static string LogPath
        {
            get
            {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "EVRIREX", "Diagnostics", "startup-v136-5.log");
            }
        }

        public static void Write(string message)
        {
            try
            {
                lock (gate)
                {
                    // CreateDirectory does nothing when the folder already exists, so every write
                    // can call it; without it, the first append on a fresh profile would fail and
                    // be silently swallowed.
                    Directory.CreateDirectory(Path.GetDirectoryName(LogPath));
                    // The round-trip "o" format in UTC keeps entries sortable whatever the
                    // machine's culture or time zone.
                    File.AppendAllText(LogPath,
                        DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) + " " +
                        message + Environment.NewLine);
                }
            }
            catch { }
        }

        public static void Install()
        {
            // Later calls return here, so the handlers are not attached twice, which would log
            // each event twice.
            if (installed) return;
            installed = true;
            Write("=== EVRIREX 1.0 diagnostic session === CLR    " + Environment.Version);

            AppDomain.CurrentDomain.UnhandledException += delegate(object sender,
                UnhandledExceptionEventArgs e)
            {
                Write("UNHANDLED terminating=" + e.IsTerminating + Environment.NewLine +
                      Convert.ToString(e.ExceptionObject));
            };
            // This fires for exceptions left unhandled on the Windows Forms message loop: it logs
            // the exception, shows its type and message with the log path, then exits the
            // application.
            Application.ThreadException += delegate(object sender,
                ThreadExceptionEventArgs e)
            {
                Write("UI THREAD EXCEPTION" + Environment.NewLine + e.Exception);
                MessageBox.Show("EVRIREX encountered an error. Details saved to:\n" + LogPath + "\n\n" +
                                e.Exception.GetType().FullName + ": " + e.Exception.Message,
                    "EVRIREX · Startup diagnostic");
                Application.Exit();
            };
            Application.ApplicationExit += delegate(object sender, EventArgs e)
            {
                Write("ApplicationExit" + Environment.NewLine + Environment.StackTrace);
            };
            AppDomain.CurrentDomain.ProcessExit += delegate(object sender, EventArgs e)
            {
                Write("ProcessExit code=" + Environment.ExitCode);
            };
        }
    }

    /// <summary>
    /// Temporary compatibility adapter for a stale foundation/UI pairing.
    /// </summary>
    public static class LicenseGate
    {
        public static void RequireLicense()
        {
            StartupDiagnostics.Install();
            StartupDiagnostics.Write("RequireLicense compatibility bridge reached");
        }

        public static void ShowLicense()
        {
            MessageBox.Show("Open the License tab in EVRIREX Auto for subscription details.",
                "EVRIREX 1.0");
        }

        /// <summary>
        /// The root control is not used; the call only makes sure diagnostics are installed and
        /// logs that it was reached.
        /// </summary>
        public static void PopulateSetup(Control root)
        {
            StartupDiagnostics.Install();
            StartupDiagnostics.Write("PopulateSetup reached");
        }

        public static void RefreshSetup() { }
    }
}
