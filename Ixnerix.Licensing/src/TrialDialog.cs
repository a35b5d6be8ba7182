/*
 * Acts as the main activation window. It shows the trial days left and the days run, hosts a
 * LicenseFilePicker in _panelHost, and reports the user's choice through DialogResult. OK means a
 * license file was activated. Retry means the user took the evaluation button, or ActivationDialog
 * reported an activation. Cancel means Done failed or ActivationDialog closed without an
 * activation. Load attaches every handler except Done's, which InitializeComponent wires. Both
 * file handlers cast _panelHost.Controls[0], so the picker added in the constructor must stay the
 * panel's first child.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Ixnerix.Shared.Licensing;

internal sealed class TrialDialog : Form
{
    private readonly string _file;
    private IContainer _components;
    private Button _buttonAgree;
    private Button _buttonTryTrial;
    private Label _labelLicenseDays;
    private Label _labelLicenseDaysValue;
    private Label _labelDaysUsed;
    private Label _labelDaysUsedValue;
    private Panel _panelLinks;
    private Label _labelMachineId;
    private Label _labelVersion;
    private LinkLabel _linkLabelPurchaseOnline;
    private LinkLabel _linkLabelActivateFile;
    private Button _buttonPurchaseOnline;
    private Panel _panelHost;
    private PictureBox _logo;

    public TrialDialog(int daysLeft, int runningDays, string file)
    {
        InitializeComponent();

        _file = file;

        // Example: daysLeft 12 gives "12" followed by DAYSOUTOF and License.TrialDays; runningDays
        // 3 gives "3" followed by DAYSRUNNING.
        _labelLicenseDaysValue.Text = string.Concat(daysLeft.ToString(), ImageResources.DAYSOUTOF, Ixnerix.Shared.Licensing.License.TrialDays);
        _labelDaysUsedValue.Text    = runningDays.ToString() + ImageResources.DAYSRUNNING;

        // A zero or negative count in either value replaces both texts with UNDEFINED. It also
        // swaps the trial button for the purchase button, which sits at nearly the same spot in
        // the bottom right.
        if (daysLeft <= 0 || runningDays <= 0)
        {
            _labelLicenseDaysValue.Text = ImageResources.UNDEFINED;
            _labelDaysUsedValue.Text    = ImageResources.UNDEFINED;

            _buttonTryTrial.Visible = false;
            _buttonPurchaseOnline.Visible = true;
        }

        // Added to an otherwise empty panel, so it becomes Controls[0].
        var purchaseUc = new LicenseFilePicker();
        _panelHost.Controls.Add(purchaseUc);
    }

    /// <summary>
    /// Sets link handlers for attached controls
    /// </summary>
    private void UpgradeLoad(object sender, EventArgs e)
    {
        SetLinkHandlers();
        // Replaces the designer's placeholder "Version:" text on each Load.
        _labelVersion.Text = ImageResources.VERSION + Ixnerix.Shared.Licensing.LicenseManager.AssemblyVersion;
    }

    private void SetLinkHandlers()
    {
        _linkLabelPurchaseOnline.LinkClicked += PurchaseOnline;
        _buttonPurchaseOnline.Click          += ButtonPurchaseOnlineOnClick;
        _buttonTryTrial.Click                += ButtonTryTrialOnClick;
        _linkLabelActivateFile.LinkClicked   += ActivateFileOnClick;
    }

    /// <summary>
    /// LINK: Picks a license file in the hosted control and returns DialogResult.OK once it activated
    /// </summary>
    private void ActivateFileOnClick(object sender, LinkLabelLinkClickedEventArgs e)
    {
        var purchaseUc = (LicenseFilePicker)_panelHost.Controls[0];
        // When the form is shown with ShowDialog, setting DialogResult closes it; a cancelled or
        // failed pick leaves it open.
        if (purchaseUc.SelectFile())
            DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// BUTTON: Returns DialogResult.Retry to the caller
    /// </summary>
    private void ButtonTryTrialOnClick(object sender, EventArgs e)
    {
        this.DialogResult = DialogResult.Retry;
    }

    /// <summary>
    /// BUTTON: Shows the activation dialog and returns DialogResult.Retry once it reports an activation
    /// </summary>
    private void ButtonPurchaseOnlineOnClick(object sender, EventArgs e)
    {
        var activationDialog = new ActivationDialog();
        activationDialog.ShowDialog();

        // Cancel here also closes this window, so dismissing ActivationDialog without an
        // activation ends the whole dialog.
        if (activationDialog.IsActivated())
            DialogResult = DialogResult.Retry;
        else
            DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// LINK: Opens out to the user's browser to purchase a license online
    /// </summary>
    private void PurchaseOnline(object sender, LinkLabelLinkClickedEventArgs e)
    {
        Process.Start(ImageResources.PURCHASE_ONLINE);
    }

    /// <summary>
    /// BUTTON: Activates the license file selected in the hosted control
    /// </summary>
    private void UpgradeButtonClick(object sender, EventArgs e)
    {
        var purchaseUc = (LicenseFilePicker)_panelHost.Controls[0];

        // Validates the path picked earlier. If none was picked, the picker shows its own error
        // and this form still closes with Cancel.
        if (purchaseUc.ValidateSelectedFile())
        {
            DialogResult = DialogResult.OK;
            return;
        }

        DialogResult = DialogResult.Cancel;
    }

    #region windows form designer generated code

        /// <summary>
        /// Fill the background with a gradient
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            var clientSize = ClientSize;
            var rect       = new Rectangle(0, 0, clientSize.Width, clientSize.Height);

            // Paints a vertical gradient from white at the top to WhiteSmoke at the bottom across
            // the whole client area, and disposes the brush after the single fill.
            using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, Color.White, Color.WhiteSmoke, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, rect);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _components != null)
            {
                _components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TrialDialog));
            _buttonAgree = new Button();
            _buttonTryTrial = new Button();
            _labelLicenseDays = new Label();
            _labelLicenseDaysValue = new Label();
            _labelDaysUsed = new Label();
            _labelDaysUsedValue = new Label();
            _panelLinks = new Panel();
            _labelVersion = new Label();
            _linkLabelPurchaseOnline = new LinkLabel();
            _linkLabelActivateFile = new LinkLabel();
            _logo = new PictureBox();
            _labelMachineId = new Label();
            _buttonPurchaseOnline = new Button();
            _panelHost = new Panel();
            _panelLinks.SuspendLayout();
            ((ISupportInitialize)(this._logo)).BeginInit();
            SuspendLayout();
            //
            // _buttonAgree
            //
            _buttonAgree.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            _buttonAgree.AutoSize = true;
            _buttonAgree.FlatStyle = FlatStyle.System;
            _buttonAgree.Font = new Font("Lucida Sans Unicode", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _buttonAgree.Location = new Point(555, 484);
            _buttonAgree.Margin = new Padding(3, 4, 3, 4);
            _buttonAgree.Name = "_buttonAgree";
            _buttonAgree.Size = new Size(109, 32);
            _buttonAgree.TabIndex = 5;
            _buttonAgree.Text = "&Done";
            _buttonAgree.UseVisualStyleBackColor = false;
            _buttonAgree.Click += this.UpgradeButtonClick;
            //
            // _buttonTryTrial
            //
            _buttonTryTrial.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            _buttonTryTrial.AutoSize = true;
            _buttonTryTrial.FlatStyle = FlatStyle.System;
            _buttonTryTrial.Font = new Font("Lucida Sans Unicode", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _buttonTryTrial.Location = new Point(706, 484);
            _buttonTryTrial.Margin = new Padding(3, 4, 3, 4);
            _buttonTryTrial.Name = "_buttonTryTrial";
            _buttonTryTrial.Size = new Size(153, 32);
            _buttonTryTrial.TabIndex = 2;
            _buttonTryTrial.Text = "Purchase &Evaluation";
            _buttonTryTrial.UseVisualStyleBackColor = false;
            //
            // _labelNoRestrictions
            //
            _labelLicenseDays.AutoSize = true;
            _labelLicenseDays.BackColor = Color.Transparent;
            _labelLicenseDays.Font = new Font("Lucida Sans Unicode", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _labelLicenseDays.Location = new Point(12, 11);
            _labelLicenseDays.Name = "_labelNoRestrictions";
            _labelLicenseDays.Size = new Size(128, 25);
            _labelLicenseDays.TabIndex = 3;
            _labelLicenseDays.Text = "License Days Left:";
            //
            // _labelRequireActivation
            //
            _labelLicenseDaysValue.AutoSize = true;
            _labelLicenseDaysValue.BackColor = Color.Transparent;
            _labelLicenseDaysValue.Font = new Font("Lucida Sans Unicode", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _labelLicenseDaysValue.ForeColor = Color.Red;
            _labelLicenseDaysValue.Location = new Point(12, 37);
            _labelLicenseDaysValue.Name = "_labelRequireActivation";
            _labelLicenseDaysValue.Size = new Size(64, 25);
            _labelLicenseDaysValue.TabIndex = 4;
            _labelLicenseDaysValue.Text = "30 Days";
            //
            // _labelLimitedAccess
            //
            _labelDaysUsed.AutoSize = true;
            _labelDaysUsed.BackColor = Color.Transparent;
            _labelDaysUsed.Font = new Font("Lucida Sans Unicode", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _labelDaysUsed.Location = new Point(12, 67);
            _labelDaysUsed.Name = "_labelLimitedAccess";
            _labelDaysUsed.Size = new Size(131, 25);
            _labelDaysUsed.TabIndex = 5;
            _labelDaysUsed.Text = "Days Software Has Run:";
            //
            // _labelDemoVersionDue
            //
            _labelDaysUsedValue.AutoSize = true;
            _labelDaysUsedValue.BackColor = Color.Transparent;
            _labelDaysUsedValue.Font = new Font("Lucida Sans Unicode", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _labelDaysUsedValue.ForeColor = Color.Red;
            _labelDaysUsedValue.Location = new Point(12, 93);
            _labelDaysUsedValue.Name = "_labelDemoVersionDue";
            _labelDaysUsedValue.Size = new Size(73, 25);
            _labelDaysUsedValue.TabIndex = 6;
            _labelDaysUsedValue.Text = "12 Days";
            //
            // _panelLinks
            //
            _panelLinks.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)));
            _panelLinks.BackColor = Color.Transparent;
            _panelLinks.BackgroundImageLayout = ImageLayout.None;
            _panelLinks.Controls.Add(this._labelLicenseDays);
            _panelLinks.Controls.Add(this._labelLicenseDaysValue);
            _panelLinks.Controls.Add(this._labelVersion);
            _panelLinks.Controls.Add(this._labelDaysUsed);
            _panelLinks.Controls.Add(this._labelDaysUsedValue);
            _panelLinks.Controls.Add(this._linkLabelActivateFile);
            _panelLinks.Controls.Add(this._linkLabelPurchaseOnline);
            _panelLinks.Location = new Point(0, 66);
            _panelLinks.Margin = new Padding(3, 4, 3, 4);
            _panelLinks.Name = "_panelLinks";
            _panelLinks.Size = new Size(252, 465);
            _panelLinks.TabIndex = 7;
            //
            // _labelVersion
            //
            _labelVersion.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            _labelVersion.AutoSize = true;
            _labelVersion.BackColor = Color.Transparent;
            _labelVersion.ForeColor = Color.Gray;
            _labelVersion.Location = new Point(13, 439);
            _labelVersion.Name = "_labelVersion";
            _labelVersion.Size = new Size(67, 23);
            _labelVersion.TabIndex = 7;
            _labelVersion.Text = "Version:";
            //
            // _linkLabelPurchaseOnline
            //
            _linkLabelPurchaseOnline.AutoSize = true;
            _linkLabelPurchaseOnline.BackColor = Color.Transparent;
            _linkLabelPurchaseOnline.Font = new Font("Lucida Sans Unicode", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _linkLabelPurchaseOnline.Image = ((Image)(ImageResources.icons_globe));
            _linkLabelPurchaseOnline.ImageAlign = ContentAlignment.MiddleLeft;
            _linkLabelPurchaseOnline.LinkBehavior = LinkBehavior.HoverUnderline;
            _linkLabelPurchaseOnline.LinkColor = Color.DodgerBlue;
            _linkLabelPurchaseOnline.Location = new Point(12, 136);
            _linkLabelPurchaseOnline.Name = "_linkLabelPurchaseOnline";
            _linkLabelPurchaseOnline.Padding = new Padding(20, 0, 0, 0);
            _linkLabelPurchaseOnline.Size = new Size(128, 25);
            _linkLabelPurchaseOnline.TabIndex = 11;
            _linkLabelPurchaseOnline.TabStop = true;
            _linkLabelPurchaseOnline.Text = "Purchase Online";
            //
            // _linkLabelActivateFile
            //
            _linkLabelActivateFile.AutoSize = true;
            _linkLabelActivateFile.BackColor = Color.Transparent;
            _linkLabelActivateFile.Font = new Font("Lucida Sans Unicode", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _linkLabelActivateFile.Image = ((Image)(ImageResources.icons_edit));
            _linkLabelActivateFile.ImageAlign = ContentAlignment.MiddleLeft;
            _linkLabelActivateFile.LinkBehavior = LinkBehavior.HoverUnderline;
            _linkLabelActivateFile.LinkColor = Color.DodgerBlue;
            _linkLabelActivateFile.Location = new Point(12, 164);
            _linkLabelActivateFile.Name = "_linkLabelActivateFile";
            _linkLabelActivateFile.Padding = new Padding(20, 0, 0, 0);
            _linkLabelActivateFile.Size = new Size(198, 25);
            _linkLabelActivateFile.TabIndex = 12;
            _linkLabelActivateFile.TabStop = true;
            _linkLabelActivateFile.Text = "&Activate Using File";
            //
            // _logo
            //
            _logo.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            _logo.Image = ((Image)(ImageResources.Logo));
            _logo.Location = new Point(681, 12);
            _logo.Name = "_logo";
            _logo.Size = new Size(178, 38);
            _logo.SizeMode = PictureBoxSizeMode.Zoom;
            _logo.TabIndex = 13;
            _logo.TabStop = false;
            //
            // _labelMachineId
            //
            _labelMachineId.AutoSize = true;
            _labelMachineId.BackColor = Color.Transparent;
            _labelMachineId.Font = new Font("Segoe UI Symbol", 20.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _labelMachineId.ForeColor = Color.Black;
            _labelMachineId.Location = new Point(9, 13);
            _labelMachineId.Name = "_labelMachineId";
            _labelMachineId.Size = new Size(273, 46);
            _labelMachineId.TabIndex = 1;
            _labelMachineId.Text = "Activate Product";
            //
            // _buttonPurchaseOnline
            //
            _buttonPurchaseOnline.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            _buttonPurchaseOnline.AutoSize = true;
            _buttonPurchaseOnline.FlatStyle = FlatStyle.System;
            _buttonPurchaseOnline.Font = new Font("Lucida Sans Unicode", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _buttonPurchaseOnline.Location = new Point(690, 484);
            _buttonPurchaseOnline.Margin = new Padding(3, 4, 3, 4);
            _buttonPurchaseOnline.Name = "_buttonPurchaseOnline";
            _buttonPurchaseOnline.Size = new Size(169, 32);
            _buttonPurchaseOnline.TabIndex = 13;
            _buttonPurchaseOnline.Text = "Purchase &Online";
            _buttonPurchaseOnline.UseVisualStyleBackColor = false;
            _buttonPurchaseOnline.Visible = false;
            //
            // _panelHost
            //
            _panelHost.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            _panelHost.BackColor = Color.Transparent;
            _panelHost.Location = new Point(258, 66);
            _panelHost.Name = "_panelHost";
            _panelHost.Size = new Size(601, 373);
            _panelHost.TabIndex = 16;
            //
            // Upgrade
            //
            AcceptButton = this._buttonAgree;
            AutoScaleDimensions = new SizeF(9F, 21F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(871, 531);
            Controls.Add(this._logo);
            Controls.Add(this._panelHost);
            Controls.Add(this._labelMachineId);
            Controls.Add(this._buttonPurchaseOnline);
            Controls.Add(this._buttonTryTrial);
            Controls.Add(this._buttonAgree);
            Controls.Add(this._panelLinks);
            Font = new Font("Lucida Sans Unicode", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Margin = new Padding(3, 4, 3, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Upgrade";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "License Activation";
            Load += UpgradeLoad;
            _panelLinks.ResumeLayout(false);
            _panelLinks.PerformLayout();
            ((ISupportInitialize)(this._logo)).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion

        #endregion
}
