using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixnerix.Shared.Licensing
{
	partial class ThankYou
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private Button _okButton;
		private Label _message;
		private System.Windows.Forms.Label _disclaimer;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this._okButton = new System.Windows.Forms.Button();
			this._message = new System.Windows.Forms.Label();
			this._disclaimer = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// _okButton
			// 
			this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Location = new System.Drawing.Point(21, 314);
			this._okButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this._okButton.Name = "_okButton";
			this._okButton.Size = new System.Drawing.Size(100, 28);
			this._okButton.TabIndex = 0;
			this._okButton.Text = "OK";
			this._okButton.Click += new System.EventHandler(this.CloseForm);
			this._okButton.UseVisualStyleBackColor = true;
			// 
			// _message
			// 
			this._message.AutoSize = true;
			this._message.BackColor = System.Drawing.Color.Transparent;
			this._message.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._message.Location = new System.Drawing.Point(16, 11);
			this._message.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this._message.Name = "_message";
			this._message.Size = new System.Drawing.Size(263, 32);
			this._message.TabIndex = 1;
			this._message.Text = "Activation Complete!";
			// 
			// _disclaimer
			// 
			this._disclaimer.BackColor = System.Drawing.Color.Transparent;
			this._disclaimer.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._disclaimer.Location = new System.Drawing.Point(16, 95);
			this._disclaimer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this._disclaimer.Name = "_disclaimer";
			this._disclaimer.Size = new System.Drawing.Size(612, 154);
			this._disclaimer.TabIndex = 2;
			this._disclaimer.Text = "Thank you. Your purchase has been processed and you should now find this product " +
				"is fully activated. Have a great day!\r\n\r\nProduct activation is now permanent on" +
				" this computer. If you change your computer, you will need to obtain a new activ" +
				"ation code through a service call with Ixnerix Software.";
			this._disclaimer.Click += new System.EventHandler(this.ignore);
			// 
			// ThankYou
			// 
			this.AcceptButton = this._okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(644, 401);
			this.ControlBox = false;
			this.Controls.Add(this._disclaimer);
			this.Controls.Add(this._message);
			this.Controls.Add(this._okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.Name = "ThankYou";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Thank you!";
			this.Load += new System.EventHandler(this.ThankYou_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void ThankYou_Load(object sender, EventArgs e)
		{

		}
		private void ignore(object sender, EventArgs e)
		{

		}
		private void CloseForm(object sender, EventArgs e)
		{
			Application.Exit();
		}
	}
}
