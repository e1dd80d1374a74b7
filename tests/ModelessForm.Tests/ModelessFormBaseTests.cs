/*
 * Exercises ModelessFormBase through a subclass that exposes NotifyClient and lets a test preset
 * the callback field. Each test shows a host form, opens the child over the host's handle, waits
 * for it by pumping messages, and closes the child on its own thread before closing the host.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ModelessForm;
using Xunit;

public class ModelessFormBaseTests {
    class ChildForm : ModelessFormBase {
        public ChildForm(NotifyClientCallback callback) {
            _notifyClient = callback;
        }

        public void Notify(int code) {
            NotifyClient(code);
        }
    }

    static void WaitFor(Func<bool> condition) {
        // Pumps messages at most 100 times, 50 ms apart, so it gives up after about five seconds.
        for (int i = 0; i < 100 && !condition(); i++) {
            Application.DoEvents();
            Thread.Sleep(50);
        }
        Assert.True(condition());
    }

    static void Close(Form form) {
        // Invoke needs a live handle, so a form that was never shown or is already gone is only
        // awaited.
        if (!form.IsDisposed && form.IsHandleCreated) {
            form.Invoke((Action)form.Close);
        }
        WaitFor(() => form.IsDisposed);
    }

    [Fact]
    public void ShowOpensFormInParentOnItsOwnThreadAndNotifiesCaller() {
        var codes = new List<int>();
        ModelessFormBase.NotifyClientCallback callback = codes.Add;
        var host = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(100, 100, 500, 400) };
        var form = new ChildForm(null);
        try {
            host.Show();
            form.Show(host.Handle, Marshal.GetFunctionPointerForDelegate(callback));
            WaitFor(() => form.Visible);
            // True here shows that the child's handle belongs to a different thread than the test.
            Assert.True(form.InvokeRequired);
            Assert.Equal(ApartmentState.STA, form.Invoke((Func<ApartmentState>)(() => Thread.CurrentThread.GetApartmentState())));
            var origin = (Point)form.Invoke((Func<Point>)(() => form.PointToScreen(Point.Empty)));
            // The child's client origin lying inside the host's client area shows it was placed in
            // the parent.
            Assert.True(host.RectangleToScreen(host.ClientRectangle).Contains(origin), origin.ToString());
            form.Invoke((Action)(() => form.Notify(7)));
            Assert.Equal(new[] { 7 }, codes);
        } finally {
            Close(form);
            host.Close();
        }
        // Keeps the delegate alive so the pointer passed to Show stays valid until the form is
        // closed.
        GC.KeepAlive(callback);
    }

    [Fact]
    public void ZeroPointerKeepsCallbackAndNoCallbackDropsCode() {
        var codes = new List<int>();
        var host = new Form();
        var form = new ChildForm(codes.Add);
        try {
            host.Show();
            form.Show(host.Handle);
            WaitFor(() => form.Visible);
            form.Notify(3);
            // With no callback, the code is dropped without throwing.
            new ChildForm(null).Notify(4);
            Assert.Equal(new[] { 3 }, codes);
        } finally {
            Close(form);
            host.Close();
        }
    }
}
