/*
 * A small Windows Forms tool that shows the Windows "Messenger" service's run state and startup
 * type, and lets the user disable or enable that service. Form1_Load points the ServiceController
 * at the service and opens its registry key writable. It then fills the two status labels and sets
 * the button caption. Button1_Click changes the registry "Start" value, stopping the service first
 * when disabling, and then repeats the same three refresh calls. The button caption doubles as the
 * state that decides what the next click does.
 */
namespace Messenger_FREEdom
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.ServiceProcess;
    
    public class Form1 : System.Windows.Forms.Form
    {
		private System.ServiceProcess.ServiceController _ServiceController;
		/// <summary>
		/// Opened writable in Form1_Load and then shared by GetStartup, which reads "Start", and
		/// Button1_Click, which writes it.
		/// </summary>
		private Microsoft.Win32.RegistryKey ServiceKey;

		/// <summary>
		/// The setter unhooks the click handler from the old control before hooking the new one, so
		/// reassigning the control never leaves a handler attached twice.
		/// </summary>
		internal virtual System.Windows.Forms.LinkLabel LinkLabel2
		{
			get
			{
				return _LinkLabel2;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (_LinkLabel2 != null)
				{
					_LinkLabel2.LinkClicked -= new System.Windows.Forms.LinkLabelLinkClickedEventHandler(LinkLabel2_LinkClicked);
				}
				_LinkLabel2 = value;
				if (_LinkLabel2 != null)
				{
					_LinkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(LinkLabel2_LinkClicked);
				}
			}
		}
		
		internal virtual System.ServiceProcess.ServiceController ServiceController
		{
			get
			{
				return _ServiceController;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_ServiceController = value;
			}
		}
		
		internal virtual System.Windows.Forms.LinkLabel LinkLabel1
		{
			get
			{
				return _LinkLabel1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (_LinkLabel1 != null)
				{
					_LinkLabel1.LinkClicked -= new System.Windows.Forms.LinkLabelLinkClickedEventHandler(LinkLabel1_LinkClicked);
				}
				_LinkLabel1 = value;
				if (_LinkLabel1 != null)
				{
					_LinkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(LinkLabel1_LinkClicked);
				}
			}
		}
		
        public Form1() 
        {
			// Form1_Load fires when the form is first shown, after InitializeComponent has
			// assigned every control through these properties and so wired their handlers.
			this.Load += new System.EventHandler(this.Form1_Load);

            // This call is required for the Windows Form Designer.
            InitializeComponent();
        }
        
        [STAThread]
        public static void Main() 
        {	
			Application.Run(new Form1());
        }
        
        /// Clean up any resources being used.
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
                if (components != null)
                    components.Dispose();
            
            base.Dispose( disposing );
        }
        
		#region Windows Form Designer generated code
        /// Required designer variable.
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Button _Button1;
		internal virtual System.Windows.Forms.Button Button1
		{
			get
			{
				return _Button1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				if (_Button1 != null)
				{
					_Button1.Click -= new System.EventHandler(Button1_Click);
				}
				_Button1 = value;
				if (_Button1 != null)
				{
					_Button1.Click += new System.EventHandler(Button1_Click);
				}
			}
		}
		
		private System.Windows.Forms.LinkLabel _LinkLabel2;
		private System.Windows.Forms.LinkLabel _LinkLabel1;
		private System.Windows.Forms.Label _Label2;
		internal virtual System.Windows.Forms.Label Label2
		{
			get
			{
				return _Label2;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_Label2 = value;
			}
		}
		
		private System.Windows.Forms.Label _lblStartup;
		private System.Windows.Forms.Label _Label1;
		internal virtual System.Windows.Forms.Label Label1
		{
			get
			{
				return _Label1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_Label1 = value;
			}
		}
		
		private System.Windows.Forms.Label _lblStatus;
		private System.Windows.Forms.Label _Label3;
		internal virtual System.Windows.Forms.Label Label3
		{
			get
			{
				return _Label3;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_Label3 = value;
			}
		}
		
		internal virtual System.Windows.Forms.Label lblStartup
		{
			get
			{
				return _lblStartup;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_lblStartup = value;
			}
		}
		
		internal virtual System.Windows.Forms.Label lblStatus
		{
			get
			{
				return _lblStatus;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_lblStatus = value;
			}
		}
        
        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.ServiceController = new System.ServiceProcess.ServiceController();
			this.Button1 = new System.Windows.Forms.Button();
			this.Label1 = new System.Windows.Forms.Label();
			this.lblStatus = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.lblStartup = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.LinkLabel1 = new System.Windows.Forms.LinkLabel();
			this.LinkLabel2 = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// Button1
			// 
			this.Button1.Location = new System.Drawing.Point(44, 72);
			this.Button1.Name = "Button1";
			this.Button1.Size = new System.Drawing.Size(144, 24);
			this.Button1.TabIndex = 2;
			this.Button1.Text = "&Disable";
			// 
			// Label1
			// 
			this.Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Label1.Location = new System.Drawing.Point(24, 16);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(88, 16);
			this.Label1.TabIndex = 3;
			this.Label1.Text = "Status:";
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(24, 32);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(88, 16);
			this.lblStatus.TabIndex = 4;
			this.lblStatus.Text = "Stopped";
			// 
			// Label3
			// 
			this.Label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Label3.Location = new System.Drawing.Point(120, 16);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(88, 16);
			this.Label3.TabIndex = 5;
			this.Label3.Text = "Startup Type:";
			// 
			// lblStartup
			// 
			this.lblStartup.Location = new System.Drawing.Point(120, 32);
			this.lblStartup.Name = "lblStartup";
			this.lblStartup.Size = new System.Drawing.Size(88, 16);
			this.lblStartup.TabIndex = 6;
			this.lblStartup.Text = "Disabled";
			// 
			// Label2
			// 
			this.Label2.Location = new System.Drawing.Point(8, 136);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(224, 56);
			this.Label2.TabIndex = 7;
			this.Label2.Text = "This program is freeware. All I ask in return is that you visit the Larkfield Apps" +
				" website and check out some of the other programs I offer.";
			// 
			// LinkLabel1
			// 
			this.LinkLabel1.AutoSize = true;
			this.LinkLabel1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.LinkLabel1.Location = new System.Drawing.Point(34, 195);
			this.LinkLabel1.Name = "LinkLabel1";
			this.LinkLabel1.Size = new System.Drawing.Size(165, 13);
			this.LinkLabel1.TabIndex = 8;
			this.LinkLabel1.TabStop = true;
			this.LinkLabel1.Text = "Visit the Larkfield Apps Website";
			// 
			// LinkLabel2
			// 
			this.LinkLabel2.Cursor = System.Windows.Forms.Cursors.Hand;
			this.LinkLabel2.LinkArea = new System.Windows.Forms.LinkArea(13, 6);
			this.LinkLabel2.Location = new System.Drawing.Point(8, 232);
			this.LinkLabel2.Name = "LinkLabel2";
			this.LinkLabel2.Size = new System.Drawing.Size(224, 32);
			this.LinkLabel2.TabIndex = 11;
			this.LinkLabel2.TabStop = true;
			this.LinkLabel2.Text = "You can also donate a couple of dollars through PayPal if you\'re feeling generous" +
				".";
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(232, 269);
			this.Controls.Add(this.LinkLabel1);
			this.Controls.Add(this.LinkLabel2);
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.lblStartup);
			this.Controls.Add(this.Label3);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.Label1);
			this.Controls.Add(this.Button1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Messenger FREEdom";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs the link setup, service lookup and first refresh in one try block, so the first
		/// failure skips every later step.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e) {
			try {
				LinkLabel1.Links.Clear();
				// The link data is the address that LinkLabel1_LinkClicked later hands to
				// Process.Start.
				LinkLabel1.Links.Add(0, LinkLabel1.Text.Length, "http://larkfield.example");
				LinkLabel2.Links.Clear();
				// Start 13 with length 6 covers the word "donate" in LinkLabel2's text, matching
				// the LinkArea set in InitializeComponent.
				LinkLabel2.Links.Add(13, 6, "https://www.paypal.com/xclick/business=donations%40larkfield.example&no_note=1&tax=0&currency_code=USD&lc=US");

				ServiceController.ServiceName = "Messenger";
				// The true argument opens the key for writing, which Button1_Click needs for
				// SetValue.
				ServiceKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\Messenger", true);
			
				GetStatus();
				GetStartup();
				SetBtnText();

			} catch(Exception ex) {
				// Disabling the button stops any later click from touching a service or key that
				// failed to load.
				Button1.Enabled = false;
				MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Only Running, Stopped and Paused are mapped; any other state leaves the label text as it
		/// was.
		/// </summary>
		private void GetStatus() {
			if (ServiceController.Status == ServiceControllerStatus.Running) {
				lblStatus.Text = "Running"	;
			} else if (ServiceController.Status == ServiceControllerStatus.Stopped) {
				lblStatus.Text = "Stopped";
			} else if (ServiceController.Status == ServiceControllerStatus.Paused) {
				lblStatus.Text = "Paused";
			}
		}

		private void GetStartup() {
			String sStartValue;
			// The registry value is compared as text. For example, a stored DWORD 3 becomes "3"
			// and shows "Manual". Values outside 1 to 4 leave the label unchanged.
			sStartValue = Convert.ToString(ServiceKey.GetValue("Start"));
			if (sStartValue == "4") {
				lblStartup.Text = "Disabled"; 
			} else if (sStartValue == "3") {
				lblStartup.Text = "Manual";
			} else if (sStartValue == "2" || sStartValue == "1") {
				lblStartup.Text = "Automatic";
			}
		}

		/// <summary>
		/// Depends on lblStartup, so it must run after GetStartup. Automatic or Manual offers
		/// "&amp;Disable"; anything else, including Disabled, offers "&amp;Enable".
		/// </summary>
		private void SetBtnText() {
			if (lblStartup.Text == "Automatic" | lblStartup.Text == "Manual") {
				Button1.Text = "&Disable";
			} else {
				Button1.Text = "&Enable";
			}

		}

		/// <summary>
		/// Branches on the caption SetBtnText last wrote, then refreshes all three displays in the
		/// same order as Form1_Load.
		/// </summary>
		private void Button1_Click(object sender, System.EventArgs e) {
			String btnText = Button1.Text;

			if (btnText == "&Enable") {
				// Enabling only writes 2, which GetStartup reads as Automatic; the service is not
				// started here.
				ServiceKey.SetValue("Start", 2);
			} else if (btnText == "&Disable") {
				try {
					if (ServiceController.CanStop == true) {
						ServiceController.Stop();
						// Waits at most 30 seconds; a timeout throws and lands in the empty catch.
						ServiceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
					}
				} catch(Exception) {
				} finally {
					// In finally, so the startup type is set to 4 whether the stop succeeded,
					// failed, timed out or was skipped.
					ServiceKey.SetValue("Start", 4);
				}
			}

			GetStatus();
			GetStartup();
			SetBtnText();
		}

		private void LinkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
			// Opens the stored address through the shell, normally in the default browser.
			Process.Start(e.Link.LinkData.ToString());
		}

		private void LinkLabel2_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
			Process.Start(e.Link.LinkData.ToString());
		}


    }
}
