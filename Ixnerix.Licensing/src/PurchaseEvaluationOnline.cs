using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;
using Ixnerix.Shared.Licensing;
using Ixnerix.Shared.Licensing.IxnerixWebGateway;

/// <summary>
/// Asks the vendor's gateway for an evaluation license for this machine. DialogResult is OK only
/// when the gateway sent a license file that validates.
/// </summary>
internal sealed class PurchaseEvaluationOnline : Form
{
    private Label _labelTutorial;
    private TextBox _textBoxEmail;
    private Button _buttonRequest;
    private Button _buttonCancel;

    public PurchaseEvaluationOnline()
    {
        _labelTutorial = new Label { Location = new Point(12, 12), Size = new Size(356, 48), Text = "Enter your e-mail address to request an evaluation license for this machine from Ixnerix Software." };
        _textBoxEmail = new TextBox { Location = new Point(15, 66), Size = new Size(350, 25) };
        _buttonRequest = new Button { Location = new Point(184, 104), Size = new Size(100, 28), Text = "&Request" };
        _buttonCancel = new Button { Location = new Point(290, 104), Size = new Size(75, 28), Text = "Cancel", DialogResult = DialogResult.Cancel };
        _buttonRequest.Click += ButtonRequestClick;
        Controls.AddRange(new Control[] { _labelTutorial, _textBoxEmail, _buttonRequest, _buttonCancel });
        AcceptButton = _buttonRequest;
        CancelButton = _buttonCancel;
        ClientSize = new Size(380, 144);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Evaluation";
    }

    /// <summary>
    /// BUTTON: requests the evaluation license and installs it when it validates
    /// </summary>
    private void ButtonRequestClick(object sender, EventArgs e)
    {
        string answer;
        try
        {
            // A new client is made on each click, with its security mode and address taken from
            // Settings.
            var gateway = new GatewaySoapClient(new BasicHttpBinding { Security = { Mode = Settings.GatewaySecurityMode } }, new EndpointAddress(Settings.GatewayAddress));
            // The ticket from GetAuth is passed on to DoCheck. The timestamp is UTC in round-trip
            // "o" format, so it reads the same under any culture.
            string ticket = gateway.GetAuth(License.Serial, License.Owner, Environment.MachineName, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
            // The request is "EVALUATE " followed by product name, machine id and the typed
            // e-mail, joined by semicolons. The e-mail is sent as typed.
            answer = gateway.DoCheck(ticket, "EVALUATE " + License.ProductName + ";" + LicenseManager.GetMachineId() + ";" + _textBoxEmail.Text);
        }
        catch (Exception ex)
        {
            // A failure in either gateway call shows its message and leaves the dialog open, with
            // nothing written.
            MessageBox.Show(ex.Message, ImageResources.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        // The answer is only written when no timer file exists yet. Otherwise it is shown as an
        // error below.
        if (!FileManager.TimerFileExists())
        {
            string file = Path.GetTempFileName();
            // A null answer becomes an empty file.
            File.WriteAllText(file, answer ?? string.Empty);
            FileManager.CopyToTimerFile(file);
            File.Delete(file);
            if (LicenseManager.ValidateLicense())
            {
                DialogResult = DialogResult.OK;
                return;
            }
            FileManager.ResetTimerFile(file);
        }
        // Reached after a failed validation and whenever a timer file already existed. The
        // gateway's answer follows the message.
        MessageBox.Show(ImageResources.LICENSE_FILE_RELEASE + answer, ImageResources.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
}
