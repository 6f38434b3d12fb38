using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Braranex.VisualizzaDoc.WinApp
{
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	public partial class MainHiddenForm : System.Windows.Forms.Form
	{
		public MainHiddenForm()
		{
			this.FormClosing += this.MainHiddenForm_FormClosing;
			this.Load += this.Form_Load;
			TERMINAL_DATA_GRABBING_CHECK_MINS_TIMEOUT = 5;
			FlagExtractOnly = false;
			this.InitializeComponent();
		}
		//Form overrides dispose to clean up the component list.
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try {
				if (disposing && components != null) {
					components.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		private System.ComponentModel.IContainer components;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.TerminalWorker = new System.ComponentModel.BackgroundWorker();
			this.TerminalWaiterTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			//
			//TerminalWorker
			//
			this.TerminalWorker.WorkerReportsProgress = true;
			this.TerminalWorker.WorkerSupportsCancellation = true;
			//
			//TerminalWaiterTimer
			//
			this.TerminalWaiterTimer.Interval = 500;
			//
			//MainHiddenForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(124, 48);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "MainHiddenForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "MainForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.ResumeLayout(false);
		}

		internal virtual System.ComponentModel.BackgroundWorker TerminalWorker {
			get { return _TerminalWorker; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				ProgressChangedEventHandler progressChangedHandler = this.TerminalWorker_ProgressChanged;
				DoWorkEventHandler doWorkHandler = this.TerminalWorker_DoWork;
				RunWorkerCompletedEventHandler completedHandler = this.TerminalWorker_RunWorkerCompleted;
				var worker = _TerminalWorker;
				if (worker != null) {
					worker.ProgressChanged -= progressChangedHandler;
					worker.DoWork -= doWorkHandler;
					worker.RunWorkerCompleted -= completedHandler;
				}
				_TerminalWorker = value;
				worker = _TerminalWorker;
				if (worker != null) {
					worker.ProgressChanged += progressChangedHandler;
					worker.DoWork += doWorkHandler;
					worker.RunWorkerCompleted += completedHandler;
				}
			}
		}
		[AccessedThroughProperty("TerminalWorker")]
		private System.ComponentModel.BackgroundWorker _TerminalWorker;

		internal virtual System.Windows.Forms.Timer TerminalWaiterTimer {
			get { return _TerminalWaiterTimer; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler tickHandler = this.TerminalWaiterTimer_Tick;
				var timer = _TerminalWaiterTimer;
				if (timer != null) {
					timer.Tick -= tickHandler;
				}
				_TerminalWaiterTimer = value;
				timer = _TerminalWaiterTimer;
				if (timer != null) {
					timer.Tick += tickHandler;
				}
			}
		}
		[AccessedThroughProperty("TerminalWaiterTimer")]
		private System.Windows.Forms.Timer _TerminalWaiterTimer;
	}
}
