using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows.Forms;

public sealed partial class CryptographyForm : Form {
  /// <summary>
  ///     Designer variable used to keep track of non-visual components.
  /// </summary>
  private IContainer components;

  private CheckBox cbx_decrypt;
  private TextBox txt_password;
  private TextBox txt_clearword;
  private TextBox txt_cryptedword;
  private Button btn_process;
  private Button btn_copy;
  private Button btn_paste;
  private SplitContainer splitContainer1;
  private LinkLabel linkLabel1;
  private TextBox txt_error;
  private TextBox txt_crypted;

  /// <summary>
  ///     Default constructor.
  /// </summary>
  public CryptographyForm() {
    InitializeComponent();
  }

  /// <summary>
  ///     Releases the unmanaged resources used by the CryptographyForm and
  ///     optionally releases the managed resources.
  /// </summary>
  /// <param name="disposing">
  ///     true to release both managed and unmanaged resources;
  ///     false to release only unmanaged resources.
  /// </param>
  protected override void Dispose(bool disposing) {
    if (disposing && null != components)
      components.Dispose();
    base.Dispose(disposing);
  }
}

/// <summary>
///     A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
internal sealed class Resources2 {
  #region Static Cultural Variables

  /// <summary>
  ///     Returns the cached ResourceManager instance used by this class.
  /// </summary>
  private static ResourceManager resourceMan;

  /// <summary>
  ///     Overrides the current thread's CurrentUICulture property for all
  ///     resource lookups using this strongly typed resource class.
  /// </summary>
  private static CultureInfo resourceCulture;

  #endregion
}

namespace Ixnerix.Cryptography.Properties {
  [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")
  ]
  internal sealed class Settings : ApplicationSettingsBase {
    private static Settings defaultInstance =
      (Settings)
        SettingsBase.Synchronized(
          new Settings());

    public static Settings Default => defaultInstance;
  }
}
