using System.Windows.Forms;

public sealed partial class CryptographyForm {
  #region Windows Form Designer generated code

  /// <summary>
  ///     Lays out the fields: the words and the password above the split, the result, its
  ///     buttons and the error below it.
  /// </summary>
  private void InitializeComponent() {
    cbx_decrypt = new CheckBox();
    txt_password = new TextBox();
    txt_clearword = new TextBox();
    txt_cryptedword = new TextBox();
    btn_process = new Button();
    btn_copy = new Button();
    btn_paste = new Button();
    splitContainer1 = new SplitContainer();
    linkLabel1 = new LinkLabel();
    txt_error = new TextBox();
    txt_crypted = new TextBox();
    var lbl_password = new Label { AutoSize = true, Location = new System.Drawing.Point(12, 15), Text = "Password:" };
    var lbl_clearword = new Label { AutoSize = true, Location = new System.Drawing.Point(12, 44), Text = "Clear word:" };
    var lbl_cryptedword = new Label { AutoSize = true, Location = new System.Drawing.Point(12, 73), Text = "Crypted word:" };
    ((System.ComponentModel.ISupportInitialize)(splitContainer1)).BeginInit();
    splitContainer1.Panel1.SuspendLayout();
    splitContainer1.Panel2.SuspendLayout();
    splitContainer1.SuspendLayout();
    SuspendLayout();
    //
    // txt_password
    //
    txt_password.Location = new System.Drawing.Point(110, 12);
    txt_password.Name = "txt_password";
    txt_password.Size = new System.Drawing.Size(340, 23);
    txt_password.TabIndex = 0;
    txt_password.UseSystemPasswordChar = true;
    //
    // txt_clearword
    //
    txt_clearword.Location = new System.Drawing.Point(110, 41);
    txt_clearword.Name = "txt_clearword";
    txt_clearword.Size = new System.Drawing.Size(340, 23);
    txt_clearword.TabIndex = 1;
    //
    // txt_cryptedword
    //
    txt_cryptedword.Location = new System.Drawing.Point(110, 70);
    txt_cryptedword.Name = "txt_cryptedword";
    txt_cryptedword.Size = new System.Drawing.Size(340, 23);
    txt_cryptedword.TabIndex = 2;
    //
    // cbx_decrypt
    //
    cbx_decrypt.AutoSize = true;
    cbx_decrypt.Location = new System.Drawing.Point(110, 102);
    cbx_decrypt.Name = "cbx_decrypt";
    cbx_decrypt.TabIndex = 3;
    cbx_decrypt.Text = "decrypt";
    cbx_decrypt.UseVisualStyleBackColor = true;
    //
    // btn_process
    //
    btn_process.Location = new System.Drawing.Point(360, 98);
    btn_process.Name = "btn_process";
    btn_process.Size = new System.Drawing.Size(90, 27);
    btn_process.TabIndex = 4;
    btn_process.Text = "Process";
    btn_process.UseVisualStyleBackColor = true;
    btn_process.Click += new System.EventHandler(btn_process_Click);
    //
    // linkLabel1
    //
    linkLabel1.AutoSize = true;
    linkLabel1.Location = new System.Drawing.Point(12, 8);
    linkLabel1.Name = "linkLabel1";
    linkLabel1.TabIndex = 5;
    linkLabel1.Text = "Result:";
    //
    // txt_crypted
    //
    txt_crypted.Location = new System.Drawing.Point(12, 28);
    txt_crypted.Name = "txt_crypted";
    txt_crypted.Size = new System.Drawing.Size(340, 60);
    txt_crypted.TabIndex = 6;
    txt_crypted.ReadOnly = true;
    txt_crypted.Multiline = true;
    txt_crypted.ScrollBars = ScrollBars.Vertical;
    //
    // btn_copy
    //
    btn_copy.Location = new System.Drawing.Point(360, 28);
    btn_copy.Name = "btn_copy";
    btn_copy.Size = new System.Drawing.Size(90, 27);
    btn_copy.TabIndex = 7;
    btn_copy.Text = "Copy";
    btn_copy.UseVisualStyleBackColor = true;
    btn_copy.Click += new System.EventHandler(btn_copy_Click);
    //
    // btn_paste
    //
    btn_paste.Location = new System.Drawing.Point(360, 61);
    btn_paste.Name = "btn_paste";
    btn_paste.Size = new System.Drawing.Size(90, 27);
    btn_paste.TabIndex = 8;
    btn_paste.Text = "Paste";
    btn_paste.UseVisualStyleBackColor = true;
    btn_paste.Click += new System.EventHandler(btn_paste_Click);
    //
    // txt_error
    //
    txt_error.Location = new System.Drawing.Point(12, 96);
    txt_error.Name = "txt_error";
    txt_error.Size = new System.Drawing.Size(438, 23);
    txt_error.TabIndex = 9;
    txt_error.ReadOnly = true;
    txt_error.ForeColor = System.Drawing.Color.Firebrick;
    //
    // splitContainer1
    //
    splitContainer1.Dock = DockStyle.Fill;
    splitContainer1.Location = new System.Drawing.Point(0, 0);
    splitContainer1.Name = "splitContainer1";
    splitContainer1.Orientation = Orientation.Horizontal;
    splitContainer1.Panel1.Controls.AddRange(new Control[] { lbl_password, txt_password, lbl_clearword, txt_clearword, lbl_cryptedword, txt_cryptedword, cbx_decrypt, btn_process });
    splitContainer1.Panel2.Controls.AddRange(new Control[] { linkLabel1, txt_crypted, btn_copy, btn_paste, txt_error });
    splitContainer1.Size = new System.Drawing.Size(464, 270);
    splitContainer1.SplitterDistance = 134;
    splitContainer1.TabIndex = 0;
    //
    // CryptographyForm
    //
    AcceptButton = btn_process;
    AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
    AutoScaleMode = AutoScaleMode.Font;
    ClientSize = new System.Drawing.Size(464, 270);
    Controls.Add(splitContainer1);
    FormBorderStyle = FormBorderStyle.FixedSingle;
    MaximizeBox = false;
    Name = "CryptographyForm";
    StartPosition = FormStartPosition.CenterScreen;
    Text = "Ixnerix Cryptography";
    splitContainer1.Panel1.ResumeLayout(false);
    splitContainer1.Panel1.PerformLayout();
    splitContainer1.Panel2.ResumeLayout(false);
    splitContainer1.Panel2.PerformLayout();
    ((System.ComponentModel.ISupportInitialize)(splitContainer1)).EndInit();
    splitContainer1.ResumeLayout(false);
    ResumeLayout(false);
  }

  #endregion
}
