/*
 * Provides a hosted control that lets the user choose a .lic file and tries to activate it.
 * SelectFile opens the file dialog and stores the path in _filePath. ValidateSelectedFile then
 * checks that path, copies the file over the timer file through FileManager, and asks the shared
 * LicenseManager whether the license is valid and activated. Both methods return true only after
 * activation succeeds and the thank-you dialog has been shown. Every failure shows an error box
 * and returns false. The link's click handler is attached on Load.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ixnerix.Shared.Licensing;

internal sealed class LicenseFilePicker : UserControl
{
    private IContainer _components;
    private Label _labelTutorial;
    private LinkLabel _linkLabelFileSelector;
    private OpenFileDialog _openFileDialog;
    private Panel _panelSide;
    private Label _labelFileTutorial;
    /// <summary>
    /// Empty until a file is picked, and kept between calls, so the hosting dialog can call
    /// ValidateSelectedFile later without another pick.
    /// </summary>
    private string _filePath = string.Empty;

    public LicenseFilePicker()
    {
        InitializeComponent();
    }

    private void ActivationUcLoad(object sender, EventArgs e)
    {
        SetLinkHandlers();
    }

    private void SetLinkHandlers()
    {
        _linkLabelFileSelector.LinkClicked += FileSelectorLinkClicked;
    }

    /// <summary>
    /// LINK: lets the user pick a license file and tries to activate it
    /// </summary>
    private void FileSelectorLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        SelectFile();
    }

    /// <summary>
    /// Lets the user pick a license file and tries to activate it; true once it activated
    /// </summary>
    public bool SelectFile()
    {
        // Any result other than Cancel counts as a pick; on Cancel the previously stored path is
        // kept.
        if (_openFileDialog.ShowDialog() == DialogResult.Cancel)
            return false;

        //get the file
        _filePath = _openFileDialog.FileName;

        return ValidateSelectedFile();
    }

    /// <summary>
    /// Tries to activate the license file
    /// </summary>
    public bool ValidateSelectedFile()
    {
        // When nothing has been picked yet, the path is still empty and the user is asked to
        // select a file.
        if (string.IsNullOrEmpty(_filePath))
        {
            MessageBox.Show(ImageResources.SELECT_LICENSE_FILE, ImageResources.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
        if (!File.Exists(_filePath))
        {
            MessageBox.Show(ImageResources.INVALID_LICENSE_FILE + _filePath + ImageResources.PLEASE_RUN_KIPS_TO_GENERATE_LICENSE_FILE, ImageResources.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        //validate the license file
        try
        {
            //check if there is already a timer file and ask the user whether to overwrite it
            if (FileManager.TimerFileExists() && MessageBox.Show(ImageResources.THIS_LICENSE_ALREADY_EXIST, ImageResources.OVERWRITE, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return false;

            // Reached only when there is no timer file yet or the user agreed to overwrite it;
            // answering No returns false before anything is copied.
            var filePath = _filePath;

            //copy the selected license file into the timer file
            FileManager.CopyToTimerFile(filePath);

            //make sure this license that is being loaded belongs to this machine and has not expired
            if (Ixnerix.Shared.Licensing.LicenseManager.ValidateLicense())
            {
                //load the license up!
                if(Ixnerix.Shared.Licensing.License.Activated)
                { 
                    // Success needs both conditions. If ValidateLicense passes but
                    // License.Activated is false, control falls through to the error box and the
                    // timer file reset.
                    new ThankYou().ShowDialog();
                    return true;
                }
            }
            //invalid license file
            MessageBox.Show(ImageResources.LICENSE_FILE_RELEASE + Ixnerix.Shared.Licensing.LicenseManager.ValidationMessage, ImageResources.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);

            //reset the timer file
            FileManager.ResetTimerFile(_filePath);
        }
        //file was tampered!
        catch
        {
            // Any exception from the overwrite check, the copy or the validation is reported as an
            // invalid file, and the method returns false.
            MessageBox.Show(ImageResources.INVALID_LICENSE_FILE + _filePath + ImageResources.PLEASE_OBTAIN_NEW_STYLISH_LICENSE_FILE, ImageResources.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        return false;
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

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LicenseFilePicker));
            _labelTutorial = new Label();
            _linkLabelFileSelector = new LinkLabel();
            _openFileDialog = new OpenFileDialog();
            _panelSide = new Panel();
            _labelFileTutorial = new Label();
            _panelSide.SuspendLayout();
            SuspendLayout();
            //
            // _labelTutorial
            //
            _labelTutorial.BackColor = Color.Transparent;
            _labelTutorial.Dock = DockStyle.Top;
            _labelTutorial.Location = new Point(0, 0);
            _labelTutorial.Name = "_labelTutorial";
            _labelTutorial.Size = new Size(429, 106);
            _labelTutorial.TabIndex = 11;
            _labelTutorial.Text = resources.GetString("label1.Text");
            //
            // _linkLabelFileSelector
            //
            _linkLabelFileSelector.AutoSize = true;
            _linkLabelFileSelector.BackColor = Color.Transparent;
            _linkLabelFileSelector.Font = new Font("Lucida Sans Unicode", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _linkLabelFileSelector.Image = ((Image)(ImageResources.icons_edit));
            _linkLabelFileSelector.ImageAlign = ContentAlignment.MiddleLeft;
            _linkLabelFileSelector.LinkBehavior = LinkBehavior.HoverUnderline;
            _linkLabelFileSelector.LinkColor = Color.DodgerBlue;
            _linkLabelFileSelector.Location = new Point(3, 45);
            _linkLabelFileSelector.Name = "_linkLabelFileSelector";
            _linkLabelFileSelector.Padding = new Padding(23, 0, 0, 0);
            _linkLabelFileSelector.Size = new Size(143, 17);
            _linkLabelFileSelector.TabIndex = 17;
            _linkLabelFileSelector.TabStop = true;
            _linkLabelFileSelector.Text = "Select License File";
            //
            // _openFileDialog
            //
            _openFileDialog.Filter = "License File|*.lic";
            //
            // _panelSide
            //
            _panelSide.Controls.Add(this._labelFileTutorial);
            _panelSide.Controls.Add(this._linkLabelFileSelector);
            _panelSide.Dock = DockStyle.Top;
            _panelSide.Location = new Point(0, 106);
            _panelSide.Name = "_panelSide";
            _panelSide.Size = new Size(429, 100);
            _panelSide.TabIndex = 19;
            //
            // _labelFileTutorial
            //
            _labelFileTutorial.Dock = DockStyle.Top;
            _labelFileTutorial.Location = new Point(0, 0);
            _labelFileTutorial.Name = "_labelFileTutorial";
            _labelFileTutorial.Size = new Size(429, 45);
            _labelFileTutorial.TabIndex = 18;
            _labelFileTutorial.Text = "Please select the .lic file on your machine to activate it.";
            //
            // PurchaseUc
            //
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(this._panelSide);
            Controls.Add(this._labelTutorial);
            Font = new Font("Lucida Sans Unicode", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            Margin = new Padding(3, 4, 3, 4);
            Name = "PurchaseUc";
            Size = new Size(429, 379);
            Load += ActivationUcLoad;
            _panelSide.ResumeLayout(false);
            _panelSide.PerformLayout();
            ResumeLayout(false);

    }


    #endregion

    #endregion
}
