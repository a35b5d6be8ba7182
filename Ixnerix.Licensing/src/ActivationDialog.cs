/*
 * Shows the machine ID from the shared license manager in a read-only box and offers two ways out:
 * close the window, or start an evaluation through a nested PurchaseEvaluationOnline dialog. Its
 * only state is _purchase, which callers read through IsActivated after ShowDialog returns. Button
 * handlers are attached on VisibleChanged, not in InitializeComponent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class ActivationDialog : Form
{
    /// <summary>
    /// Stays false unless the evaluation dialog returns OK; closing through the other button leaves
    /// it false.
    /// </summary>
    private bool _purchase;
    private IContainer _components;
    private Button _buttonAgree;
    private Button _buttonTryTrial;
    private Label _labelMachineId;
    private Label _labelFileTutorial;
    private TextBox _textBoxId;
    private Label _labelMachineTutorial;
    private Label _labelLabelMachineKey;
    private PictureBox _pictureBox;

    public ActivationDialog()
    {
        InitializeComponent();

        // The Machine ID the tutorial asks the user to submit.
        _textBoxId.Text = Ixnerix.Shared.Licensing.LicenseManager.GetMachineId();
    }

    /// <summary>
    /// Determines if the user has chosen to start a new evaluation with the new evaluation license or not
    /// </summary>
    public bool IsActivated() => _purchase;

    private void PurchaseVisibleChanged(object sender, EventArgs e)
    {
        SetPurchaseLinkHandlers();
    }

    /// <summary>
    /// InitializeComponent wires no Click handlers, so the buttons respond only after the form's
    /// visibility has changed.
    /// </summary>
    private void SetPurchaseLinkHandlers()
    {
        _buttonAgree.Click      += ButtonAgreeClick;
        _buttonTryTrial.Click += ButtonTryTrialClick;
    }

    /// <summary>
    /// BUTTON: User wants to try a new evaluation
    /// </summary>
    private void ButtonTryTrialClick(object sender, EventArgs e)
    {
        // Minimized while the modal evaluation dialog is up, then restored to Normal whatever that
        // dialog returned.
        WindowState = FormWindowState.Minimized;

        var licenseActivation = new PurchaseEvaluationOnline();
        licenseActivation.ShowDialog();

        WindowState = FormWindowState.Normal;

        //yes! user entered information to get evaluation license
        if (licenseActivation.DialogResult == DialogResult.OK)
        {
            _purchase = true;
            Close();
        }
        else
        {
            // On any result other than OK this window stays open and is brought to the front so
            // the user can choose again.
            Activate();
        }
    }

    /// <summary>
    /// BUTTON: User only wants to close this window
    /// </summary>
    private void ButtonAgreeClick(object sender, EventArgs e)
    {
        // IsActivated then reports false; since this button is the AcceptButton, Enter does the
        // same.
        Close();
    }

    #region windows form designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (_components != null))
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ActivationDialog));
            _buttonAgree = new Button();
            _buttonTryTrial = new Button();
            _labelMachineId = new Label();
            _labelFileTutorial = new Label();
            _textBoxId = new TextBox();
            _labelMachineTutorial = new Label();
            _labelLabelMachineKey = new Label();
            _pictureBox = new PictureBox();
            SuspendLayout();
            //
            // _buttonAgree
            //
            _buttonAgree.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            _buttonAgree.AutoSize = true;
            _buttonAgree.FlatStyle = FlatStyle.System;
            _buttonAgree.Location = new Point(12, 290);
            _buttonAgree.Name = "_buttonAgree";
            _buttonAgree.Size = new Size(139, 28);
            _buttonAgree.TabIndex = 1;
            _buttonAgree.Text = "&Continue to Upgrade";
            _buttonAgree.UseVisualStyleBackColor = true;
            //
            // _buttonTryTrial
            //
            _buttonTryTrial.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            _buttonTryTrial.AutoSize = true;
            _buttonTryTrial.FlatStyle = FlatStyle.System;
            _buttonTryTrial.Location = new Point(183, 290);
            _buttonTryTrial.Name = "_buttonTryTrial";
            _buttonTryTrial.Size = new Size(167, 28);
            _buttonTryTrial.TabIndex = 2;
            _buttonTryTrial.Text = "Continue to &Evaluation";
            _buttonTryTrial.UseVisualStyleBackColor = true;
            //
            // _labelMachineId
            //
            _labelMachineId.AutoSize = true;
            _labelMachineId.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _labelMachineId.Location = new Point(13, 9);
            _labelMachineId.Name = "_labelMachineId";
            _labelMachineId.Size = new Size(269, 22);
            _labelMachineId.TabIndex = 3;
            _labelMachineId.Text = "This Software Is Unregistered";
            //
            // _labelFileTutorial
            //
            _labelFileTutorial.AutoSize = true;
            _labelFileTutorial.Location = new Point(13, 199);
            _labelFileTutorial.Name = "_labelFileTutorial";
            _labelFileTutorial.Size = new Size(163, 17);
            _labelFileTutorial.TabIndex = 12;
            //
            // _textBoxId
            //
            _textBoxId.BackColor = Color.White;
            _textBoxId.Location = new Point(16, 74);
            _textBoxId.Name = "_textBoxId";
            _textBoxId.ReadOnly = true;
            _textBoxId.Size = new Size(296, 25);
            _textBoxId.TabIndex = 13;
            //
            // _labelMachineTutorial
            //
            _labelMachineTutorial.Location = new Point(13, 103);
            _labelMachineTutorial.Name = "_labelMachineTutorial";
            _labelMachineTutorial.Size = new Size(299, 71);
            _labelMachineTutorial.TabIndex = 14;
            _labelMachineTutorial.Text = "By submitting the following Machine ID and your key below Kips will automatically generate your License File that you will then need to copy in the folder your software is installed in.";
            //
            // _labelLabelMachineKey
            //
            _labelLabelMachineKey.AutoSize = true;
            _labelLabelMachineKey.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _labelLabelMachineKey.Location = new Point(13, 49);
            _labelLabelMachineKey.Name = "_labelLabelMachineKey";
            _labelLabelMachineKey.Size = new Size(123, 20);
            _labelLabelMachineKey.TabIndex = 15;
            _labelLabelMachineKey.Text = "  Machine ID:";
            //
            // _pictureBox
            //
            _pictureBox.Location = new Point(0, 0);
            _pictureBox.Name = "_pictureBox";
            _pictureBox.Size = new Size(320, 325);
            _pictureBox.TabIndex = 16;
            _pictureBox.TabStop = false;
            //
            // PurchaseEvaluation
            //
            AcceptButton = this._buttonAgree;
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(320, 325);
            Controls.Add(this._labelLabelMachineKey);
            Controls.Add(this._labelMachineTutorial);
            Controls.Add(this._textBoxId);
            Controls.Add(this._labelFileTutorial);
            Controls.Add(this._labelMachineId);
            Controls.Add(this._buttonTryTrial);
            Controls.Add(this._buttonAgree);
            Controls.Add(this._pictureBox);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PurchaseEvaluation";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Evaluation";
            VisibleChanged += PurchaseVisibleChanged;
            ResumeLayout(false);
            PerformLayout();

        }
    #endregion

    #endregion

}
