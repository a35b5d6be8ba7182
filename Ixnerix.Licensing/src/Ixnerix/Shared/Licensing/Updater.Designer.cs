using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ixnerix.Shared.Licensing
{
	/// <summary>
	/// The UI class for Updater
	/// </summary>
	partial class Updater
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;
		private Button _OkButton;
		private Button _cancelButton;
		private Label _status;
		private ProgressBar _progress;
		private Label _secondaryStatus;
		private TextBox _readme;
		private Label _readmeHeader;
		private BackgroundWorker _worker;
		private Label _labelReleaseDate;
		private Label _labelVersion;
		private Label _releaseDate;
		private Label _size;
		private PictureBox _logo;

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
			this._OkButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this._status = new System.Windows.Forms.Label();
			this._progress = new System.Windows.Forms.ProgressBar();
			this._secondaryStatus = new System.Windows.Forms.Label();
			this._readme = new System.Windows.Forms.TextBox();
			this._readmeHeader = new System.Windows.Forms.Label();
			this._worker = new System.ComponentModel.BackgroundWorker();
			this._labelReleaseDate = new System.Windows.Forms.Label();
			this._labelVersion = new System.Windows.Forms.Label();
			this._releaseDate = new System.Windows.Forms.Label();
			this._size = new System.Windows.Forms.Label();
			this._logo = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this._logo)).BeginInit();
			this.SuspendLayout();
			// 
			// _OkButton
			// 
			this._OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._OkButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._OkButton.Location = new System.Drawing.Point(536, 350);
			this._OkButton.Name = "_OkButton";
			this._OkButton.Size = new System.Drawing.Size(87, 27);
			this._OkButton.TabIndex = 0;
			this._OkButton.Text = "Update Now";
			this._OkButton.UseVisualStyleBackColor = true;
			// 
			// _cancelButton
			// 
			this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._cancelButton.Location = new System.Drawing.Point(441, 350);
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.Size = new System.Drawing.Size(87, 27);
			this._cancelButton.TabIndex = 1;
			this._cancelButton.Text = "Cancel";
			this._cancelButton.UseVisualStyleBackColor = true;
			// 
			// _status
			// 
			this._status.AutoSize = true;
			this._status.BackColor = System.Drawing.Color.Transparent;
			this._status.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._status.Location = new System.Drawing.Point(15, 12);
			this._status.Name = "_status";
			this._status.Size = new System.Drawing.Size(99, 17);
			this._status.TabIndex = 2;
			this._status.Text = "Searching for update...";
			// 
			// _progress
			// 
			this._progress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this._progress.Location = new System.Drawing.Point(15, 36);
			this._progress.Name = "_progress";
			this._progress.Size = new System.Drawing.Size(383, 17);
			this._progress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this._progress.TabIndex = 3;
			// 
			// _secondaryStatus
			// 
			this._secondaryStatus.AutoSize = true;
			this._secondaryStatus.BackColor = System.Drawing.Color.Transparent;
			this._secondaryStatus.ForeColor = System.Drawing.Color.DimGray;
			this._secondaryStatus.Location = new System.Drawing.Point(15, 56);
			this._secondaryStatus.Name = "_secondaryStatus";
			this._secondaryStatus.Size = new System.Drawing.Size(16, 15);
			this._secondaryStatus.TabIndex = 4;
			this._secondaryStatus.Text = " . . .";
			// 
			// _readme
			// 
			this._readme.AcceptsReturn = true;
			this._readme.AcceptsTab = true;
			this._readme.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._readme.BackColor = System.Drawing.Color.White;
			this._readme.Location = new System.Drawing.Point(18, 115);
			this._readme.Multiline = true;
			this._readme.Name = "_readme";
			this._readme.ReadOnly = true;
			this._readme.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this._readme.Size = new System.Drawing.Size(605, 229);
			this._readme.TabIndex = 6;
			this._readme.WordWrap = false;
			// 
			// _readmeHeader
			// 
			this._readmeHeader.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._readmeHeader.AutoSize = true;
			this._readmeHeader.BackColor = System.Drawing.Color.Transparent;
			this._readmeHeader.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._readmeHeader.Location = new System.Drawing.Point(15, 95);
			this._readmeHeader.Name = "_readmeHeader";
			this._readmeHeader.Size = new System.Drawing.Size(160, 17);
			this._readmeHeader.TabIndex = 7;
			this._readmeHeader.Text = "New Version Information";
			// 
			// _worker
			// 
			this._worker.WorkerReportsProgress = true;
			this._worker.WorkerSupportsCancellation = true;
			// 
			// _labelReleaseDate
			// 
			this._labelReleaseDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._labelReleaseDate.AutoSize = true;
			this._labelReleaseDate.BackColor = System.Drawing.Color.Transparent;
			this._labelReleaseDate.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._labelReleaseDate.Location = new System.Drawing.Point(15, 354);
			this._labelReleaseDate.Name = "_labelReleaseDate";
			this._labelReleaseDate.Size = new System.Drawing.Size(130, 17);
			this._labelReleaseDate.TabIndex = 8;
			this._labelReleaseDate.Text = "Version Release Date:";
			// 
			// _labelVersion
			// 
			this._labelVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._labelVersion.AutoSize = true;
			this._labelVersion.BackColor = System.Drawing.Color.Transparent;
			this._labelVersion.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._labelVersion.Location = new System.Drawing.Point(151, 354);
			this._labelVersion.Name = "_labelVersion";
			this._labelVersion.Size = new System.Drawing.Size(24, 17);
			this._labelVersion.TabIndex = 9;
			this._labelVersion.Text = " . . .";
			// 
			// _releaseDate
			// 
			this._releaseDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._releaseDate.AutoSize = true;
			this._releaseDate.BackColor = System.Drawing.Color.Transparent;
			this._releaseDate.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._releaseDate.Location = new System.Drawing.Point(332, 354);
			this._releaseDate.Name = "_releaseDate";
			this._releaseDate.Size = new System.Drawing.Size(24, 17);
			this._releaseDate.TabIndex = 11;
			this._releaseDate.Text = " . . .";
			// 
			// _size
			// 
			this._size.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._size.AutoSize = true;
			this._size.BackColor = System.Drawing.Color.Transparent;
			this._size.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._size.Location = new System.Drawing.Point(292, 354);
			this._size.Name = "_size";
			this._size.Size = new System.Drawing.Size(34, 17);
			this._size.TabIndex = 10;
			this._size.Text = "Size:";
			// 
			// _logo
			// 
			this._logo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._logo.BackColor = System.Drawing.Color.White;
			this._logo.Image = ((System.Drawing.Image)(ImageResources.GetLogo()));
			this._logo.Location = new System.Drawing.Point(445, 12);
			this._logo.Name = "_logo";
			this._logo.Size = new System.Drawing.Size(178, 38);
			this._logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this._logo.TabIndex = 14;
			this._logo.TabStop = false;
			// 
			// Updater
			// 
			this.AcceptButton = this._OkButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this._cancelButton;
			this.ClientSize = new System.Drawing.Size(637, 391);
			this.Controls.Add(this._logo);
			this.Controls.Add(this._releaseDate);
			this.Controls.Add(this._size);
			this.Controls.Add(this._labelVersion);
			this.Controls.Add(this._readme);
			this.Controls.Add(this._labelReleaseDate);
			this.Controls.Add(this._readmeHeader);
			this.Controls.Add(this._secondaryStatus);
			this.Controls.Add(this._progress);
			this.Controls.Add(this._status);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._OkButton);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Updater";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Ixnerix Software Update";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Load += new System.EventHandler(this.LoadForm);
			((System.ComponentModel.ISupportInitialize)(this._logo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
