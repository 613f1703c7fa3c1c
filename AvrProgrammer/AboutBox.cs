using System;
using System.Drawing;
using System.Windows.Forms;

namespace AvrProgrammer {
	/// <summary>
	/// バージョン情報
	/// </summary>
	public class AboutBox : Form {
		public AboutBox() {
			InitializeComponent();
			// The designer leaves lblVersion without text, so it is filled here, after
			// InitializeComponent.
			lblVersion.Text = "Version " + MainForm.Version;
		}

		private void OkClick(object sender, EventArgs e) {
			Close();
		}

		#region Windows フォーム デザイナで生成されたコード

		private void InitializeComponent() {
			lblTitle = new Label();
			lblVersion = new Label();
			btnOk = new Button();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			lblTitle.AutoSize = true;
			lblTitle.Font = new Font(Control.DefaultFont.FontFamily, 12F, FontStyle.Bold);
			lblTitle.Location = new Point(12, 12);
			lblTitle.Name = "lblTitle";
			lblTitle.Text = "FTAVRW-GUI";
			// 
			// lblVersion
			// 
			lblVersion.AutoSize = true;
			lblVersion.Location = new Point(14, 42);
			lblVersion.Name = "lblVersion";
			// 
			// btnOk
			// 
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Location = new Point(147, 70);
			btnOk.Name = "btnOk";
			btnOk.Size = new Size(75, 23);
			btnOk.TabIndex = 0;
			btnOk.Text = "OK";
			btnOk.UseVisualStyleBackColor = true;
			btnOk.Click += new EventHandler(OkClick);
			// 
			// AboutBox
			// 
			this.AcceptButton = btnOk;
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(234, 105);
			this.Controls.Add(lblTitle);
			this.Controls.Add(lblVersion);
			this.Controls.Add(btnOk);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "バージョン情報";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private Label lblTitle;
		private Label lblVersion;
		private Button btnOk;
	}
}
