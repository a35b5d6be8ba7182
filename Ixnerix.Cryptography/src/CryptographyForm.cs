using System;
using System.Windows.Forms;

public sealed partial class CryptographyForm {
  /// <summary>
  ///     The tool's start: runs the form.
  /// </summary>
  [STAThread]
  private static void Main() {
    Application.EnableVisualStyles();
    Application.Run(new CryptographyForm());
  }

  /// <summary>
  ///     Encrypts the clear word with the password, or decrypts the crypted word when
  ///     "decrypt" is checked; the result goes to txt_crypted, an error to txt_error.
  /// </summary>
  private void btn_process_Click(object sender, EventArgs e) {
    txt_error.Text = string.Empty;
    txt_crypted.Text = string.Empty;
    try {
      txt_crypted.Text = cbx_decrypt.Checked
        ? SSTCryptographer.Decrypt(txt_cryptedword.Text, txt_password.Text)
        : SSTCryptographer.Encrypt(txt_clearword.Text, txt_password.Text);
    }
    catch (Exception ex) {
      txt_error.Text = ex.Message;
    }
  }

  /// <summary>
  ///     Copies the result to the clipboard.
  /// </summary>
  private void btn_copy_Click(object sender, EventArgs e) {
    if (txt_crypted.Text.Length > 0)
      Clipboard.SetText(txt_crypted.Text);
  }

  /// <summary>
  ///     Pastes the clipboard's text into the word that Process reads.
  /// </summary>
  private void btn_paste_Click(object sender, EventArgs e) {
    if (!Clipboard.ContainsText())
      return;
    if (cbx_decrypt.Checked)
      txt_cryptedword.Text = Clipboard.GetText();
    else
      txt_clearword.Text = Clipboard.GetText();
  }
}
