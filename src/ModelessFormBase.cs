using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using System.Threading;

namespace ModelessForm {
    // This member form class is used to instantiate the form object.
    public class ModelessFormBase : Form {
        private System.ComponentModel.IContainer components = null;

        [DllImport("user32.dll", SetLastError = true)]
        extern static IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "ModelessFormBase";
        }

        #endregion

        /// <summary>
        /// Constructor for ModelessFormBase class.
        /// </summary>
        public ModelessFormBase() {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the modeless dialog. This will spin off a new thread to setup
        /// a modeless dialog, the calling thread will continue running.
        /// </summary>
        /// <param name="parent">Handle of the window that becomes the parent of the form.</param>
        public void Show(System.IntPtr parent) {
            Show(parent, System.IntPtr.Zero);
        }

        public void Show(System.IntPtr parent, System.IntPtr notifyClientFunction) {
            if (System.IntPtr.Zero != notifyClientFunction) {
                // The pointer is converted once per Show call; a zero pointer keeps whatever
                // callback was set before.
                _notifyClient = Marshal.GetDelegateForFunctionPointer(notifyClientFunction, typeof(NotifyClientCallback)) as NotifyClientCallback;
            }
            // Each call starts a new thread, and the caller returns without waiting for the form.
            Thread thread = new Thread(new ParameterizedThreadStart(ModelessLifetimeProc));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start(parent);
        }

        /// <summary>
        /// Entry point for the new thread that was created for the modeless form.
        /// Sets the parent window, shows the form and runs its message loop
        /// in the context of the new thread.
        /// </summary>
        /// <param name="parent">Handle of the parent window, passed down to the new thread.</param>
        protected void ModelessLifetimeProc(object parent) {
            // Reading Handle creates the window handle on this thread if it does not exist yet, so
            // the form belongs to this thread's message loop; it must happen before Show and Run.
            SetParent(this.Handle, (System.IntPtr)parent);
            Show();
            // Blocks until the form closes, and the thread ends with it.
            System.Windows.Forms.Application.Run(this);
        }

        /// <summary>
        /// The function pointer passed to Show must match this signature.
        /// </summary>
        public delegate void NotifyClientCallback(int code);

        protected NotifyClientCallback _notifyClient;

        /// <summary>
        /// Send a message back to the main application. 
        /// </summary>
        protected void NotifyClient(int code) {
            // With no callback set, codes are dropped without notice.
            if (_notifyClient != null) {
                _notifyClient(code);
            }
        }
    }
}
