using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ModelessForm;

class ButtonForm : ModelessFormBase {
    int clicks;

    public ButtonForm() {
        var button = new Button { Text = "Notify" };
        button.Click += (sender, e) => NotifyClient(++clicks);
        Controls.Add(button);
    }
}

static class Program {
    // The host keeps the callback alive while its pointer is in use.
    static readonly ModelessFormBase.NotifyClientCallback Notified = code => Console.WriteLine("notified: " + code);

    [STAThread]
    static void Main() {
        var host = new Form { Text = "Host", Width = 640, Height = 480 };
        var form = new ButtonForm();
        host.Shown += (sender, e) => form.Show(host.Handle, Marshal.GetFunctionPointerForDelegate(Notified));
        // Under Mono the form's thread outlives its parent's window, so the host closes the form.
        host.FormClosed += (sender, e) => form.Invoke((Action)form.Close);
        Application.Run(host);
    }
}
