// Stand-in for EVRIREX Auto's control desk, which is not in this source: it only makes the
// calls that the desk's UI makes into LicenseGate.
using System;
using System.Windows.Forms;
using EVRIREX.Licensing;

internal static class ControlDesk {
    [STAThread]
    private static void Main() {
        LicenseGate.RequireLicense();
        Form form = new Form();
        form.Text = "EVRIREX Auto";
        LicenseGate.PopulateSetup(form);
        LicenseGate.RefreshSetup();
        Button license = new Button();
        license.Text = "License";
        license.Click += delegate { LicenseGate.ShowLicense(); };
        form.Controls.Add(license);
        Application.Run(form);
    }
}
