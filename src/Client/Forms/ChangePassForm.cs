/*
 * A modal dialog that sends a password change for a contact over a socket that is already
 * connected, then waits for the reply. The caller must set SocketObject and MyContact before the
 * form loads. Load subscribes to the socket's success event, and Change builds its command from
 * the contact. Clicking Change checks the two new-password boxes, disables the button, shows a
 * marquee bar and starts a 5000 ms timer. Either the success event or the timer tick ends the
 * wait, and both update the UI through helpers that switch to the UI thread when called from
 * another thread.
 */
using DevExpress.XtraEditors;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SolvoRio.VPN.Common;

using SolvoRio.Framework.Logging;


namespace SolvoRio.VPN.Client.Forms
{
    public class ChangePassForm : XtraForm
    {
        private ILogHelper log;
        /// <summary>
        /// Created new on each load and used only to build the change-password command string.
        /// </summary>
        private MainFormControler _controler;

        private WSocket _socket;
        /// <summary>
        /// Write-only, and must be set before Load because SubsribeSockEvents dereferences it.
        /// </summary>
        public WSocket SocketObject
        {
            set
            {
                this._socket = value;
                _socket.Soc = value.Soc;
            }
        }

        private Contact _mycontact;
        /// <summary>
        /// Write-only; it is passed to the command builder, so it must be set before Change is
        /// clicked.
        /// </summary>
        public Contact MyContact
        {
            set
            {
                this._mycontact = value;
            }
        }

        private delegate void ConnectClientDelegate();

        private ConnectClientDelegate _connecthandle = null;
        private ProgressBar pBar;
        private Timer chgPassTimer;
        private PanelControl panelControl1;
        private LabelControl labelControl3;
        private LabelControl labelControl2;
        private LabelControl labelControl1;
        private TextEdit txtNewPass2;
        private TextEdit txtNewPass1;
        private TextEdit txtOldPass;
        private SimpleButton btnChange;
        private SimpleButton btnCancel;
        private IContainer components = null;

        public ChangePassForm()
        {
            InitializeComponent();
        }

        private void ChangePassForm_Load(object sender, EventArgs e)
        {
            log = BSLogHelper.Instance;
          

            _controler = new MainFormControler();
            SubsribeSockEvents();
        }

        private void btnChange_Click(object sender, EventArgs e)
        {
            // Only the new password is checked: it must be non-empty and both entries must match
            // exactly. The old password is passed through as typed.
            if (txtNewPass1.Text == "")
            {
                XtraMessageBox.Show(this, "Invalid new password or password can not be blank!");
                txtNewPass1.Focus();
            }
            else if (txtNewPass1.Text != txtNewPass2.Text)
            {
                XtraMessageBox.Show(this, "New password not match. Please re-key in the new password again");
                txtNewPass1.Focus();
            }
            else
            {
                // Blocks repeat requests while one is pending. Only the timeout turns it back on,
                // so after a success it stays disabled.
                btnChange.Enabled = false;
                SendChanges();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void SendChanges()
        {
            SetControlVisible(pBar, true);
            StartTimer();
            // Sends the confirmation entry, which equals txtNewPass1 once the check in
            // btnChange_Click has passed.
            string buffer = _controler.getChgPassCmd(_mycontact, txtOldPass.Text, txtNewPass2.Text);
            _socket.SendData(buffer);
        }

        #region Socket Events

        private void SubsribeSockEvents()
        {
            // Only success is handled here; any other outcome ends through the timer tick.
            _socket.OnChangePassSuccess += new CommonDelegate(OnChangePassSuccess);
        }

        private void OnChangePassSuccess(object sender, SockEventArgs e)
        {
            // Stopping the timer first keeps OnTimer from reporting a failure after a success has
            // already arrived.
            StopTimer();
            SetControlVisible(pBar, false);
            SetMsgBox("Successfully changed password.");
        }
        #endregion

        #region Thread Safe Update UI
        private delegate void SetTextDelegate(string text);

        internal void SetMsgBox(string text)
        {
            try
            {
                // When called off the UI thread, the method re-enters itself through Invoke, which
                // blocks the caller until the message box is closed.
                if (this.InvokeRequired)
                {
                    SetTextDelegate d = SetMsgBox;
                    this.Invoke(d, new object[] { text });
                }
                else
                {
                    XtraMessageBox.Show(this, text, "Change Password");
                    // Relabelling Cancel as Close shows the attempt has finished, since btnChange
                    // stays disabled after a success.
                    btnCancel.Text = "Close";
                }


            }
            catch (Exception ex)
            {
                log.Error("UI", "100100", 1, "ChatForm:SetText()", ex);
            }
        }

        private delegate void SetRHTextDelegate(string text, System.Drawing.Color color);

        private delegate void SetIConDelegate(System.Drawing.Icon icon);

        private delegate void SetControlVisibleDelegate(Control ctrl, bool visible);

        internal void SetControlVisible(Control ctrl, bool visible)
        {
            try
            {
                // The check is made on ctrl, but Invoke goes through the form. In every call
                // shown, ctrl is pBar, a child of this form, so both share one thread.
                if (ctrl.InvokeRequired)
                {
                    SetControlVisibleDelegate d = SetControlVisible;
                    this.Invoke(d, new object[] { ctrl, visible });
                }
                else
                {
                    ctrl.Visible = visible;
                }
            }
            catch (Exception ex)
            {
                log.Error("UI", "100100", 1, "ChatForm:SetText()", ex);
            }
        }
        #endregion

        #region Time out
        private void StartTimer()
        {
            chgPassTimer.Enabled = true;
            chgPassTimer.Start();
        }

        private void StopTimer()
        {
            chgPassTimer.Enabled = false;
            chgPassTimer.Stop();
        }

        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so btnChange is set directly. With
        /// Interval 5000, this fires 5 seconds after SendChanges if no success has arrived.
        /// </summary>
        private void OnTimer(object sender, EventArgs e)
        {
            StopTimer();
            SetControlVisible(pBar, false);
            btnChange.Enabled = true;
            SetMsgBox("Fail to change password!!!");
        }

        #endregion


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pBar = new System.Windows.Forms.ProgressBar();
            this.chgPassTimer = new System.Windows.Forms.Timer(this.components);
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.txtOldPass = new DevExpress.XtraEditors.TextEdit();
            this.txtNewPass1 = new DevExpress.XtraEditors.TextEdit();
            this.txtNewPass2 = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.btnChange = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtOldPass.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNewPass1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNewPass2.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pBar
            // 
            this.pBar.Location = new System.Drawing.Point(39, 130);
            this.pBar.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pBar.Name = "pBar";
            this.pBar.Size = new System.Drawing.Size(255, 12);
            this.pBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pBar.TabIndex = 3;
            this.pBar.Visible = false;
            // 
            // chgPassTimer
            // 
            this.chgPassTimer.Interval = 5000;
            this.chgPassTimer.Tick += new System.EventHandler(this.OnTimer);
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.labelControl3);
            this.panelControl1.Controls.Add(this.labelControl2);
            this.panelControl1.Controls.Add(this.labelControl1);
            this.panelControl1.Controls.Add(this.pBar);
            this.panelControl1.Controls.Add(this.txtNewPass2);
            this.panelControl1.Controls.Add(this.txtNewPass1);
            this.panelControl1.Controls.Add(this.txtOldPass);
            this.panelControl1.Location = new System.Drawing.Point(12, 12);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(316, 161);
            this.panelControl1.TabIndex = 3;
            // 
            // txtOldPass
            // 
            this.txtOldPass.Location = new System.Drawing.Point(170, 20);
            this.txtOldPass.Name = "txtOldPass";
            this.txtOldPass.Properties.PasswordChar = '*';
            this.txtOldPass.Size = new System.Drawing.Size(115, 22);
            this.txtOldPass.TabIndex = 0;
            // 
            // txtNewPass1
            // 
            this.txtNewPass1.Location = new System.Drawing.Point(170, 52);
            this.txtNewPass1.Name = "txtNewPass1";
            this.txtNewPass1.Properties.PasswordChar = '*';
            this.txtNewPass1.Size = new System.Drawing.Size(115, 22);
            this.txtNewPass1.TabIndex = 1;
            // 
            // txtNewPass2
            // 
            this.txtNewPass2.Location = new System.Drawing.Point(170, 82);
            this.txtNewPass2.Name = "txtNewPass2";
            this.txtNewPass2.Properties.PasswordChar = '*';
            this.txtNewPass2.Size = new System.Drawing.Size(115, 22);
            this.txtNewPass2.TabIndex = 2;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(86, 26);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(78, 16);
            this.labelControl1.TabIndex = 4;
            this.labelControl1.Text = "Old Password";
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(80, 55);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(84, 16);
            this.labelControl2.TabIndex = 5;
            this.labelControl2.Text = "New Password";
            // 
            // labelControl3
            // 
            this.labelControl3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelControl3.Location = new System.Drawing.Point(26, 77);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(138, 36);
            this.labelControl3.TabIndex = 6;
            this.labelControl3.Text = "New Password Confrim";
            // 
            // btnChange
            // 
            this.btnChange.Location = new System.Drawing.Point(14, 183);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(83, 31);
            this.btnChange.TabIndex = 4;
            this.btnChange.Text = "Change";
            this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(103, 183);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(83, 31);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ChangePassForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(343, 225);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnChange);
            this.Controls.Add(this.panelControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangePassForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Change Password";
            this.Load += new System.EventHandler(this.ChangePassForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtOldPass.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNewPass1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNewPass2.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion


    }
}
