using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Breezer.Tests
{
    public class CryptographyTests
    {
        /// <summary>
        /// Reads a private control of the form by its field name. A renamed field makes GetField
        /// return null, and the test fails with a NullReferenceException rather than an assertion.
        /// </summary>
        private static T Field<T>(CryptographyForm form, string name)
        {
            return (T)typeof(CryptographyForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        [Fact]
        public void TheToolProcessesTheWordAndShowsErrors()
        {
            using (var form = new CryptographyForm())
            {
                // PerformClick does nothing for a button that can't be selected, and a button on a
                // form that was never shown can't be, so the form has to be shown first.
                form.Show();
                Field<TextBox>(form, "txt_password").Text = "secret";
                Field<TextBox>(form, "txt_clearword").Text = "loop";
                Field<Button>(form, "btn_process").PerformClick();
                string crypted = Field<TextBox>(form, "txt_crypted").Text;
                // The output is checked by decrypting it with the same password, so the test
                // doesn't depend on the exact ciphertext.
                Assert.Equal("loop", SSTCryptographer.Decrypt(crypted, "secret"));

                // In decrypt mode the input comes from txt_cryptedword, and the result goes to the
                // same txt_crypted box.
                Field<CheckBox>(form, "cbx_decrypt").Checked = true;
                Field<TextBox>(form, "txt_cryptedword").Text = crypted;
                Field<Button>(form, "btn_process").PerformClick();
                Assert.Equal("loop", Field<TextBox>(form, "txt_crypted").Text);
                // A successful run leaves the error box empty.
                Assert.Equal(string.Empty, Field<TextBox>(form, "txt_error").Text);

                // Text that isn't ciphertext leaves the output empty and puts the error in
                // txt_error.
                Field<TextBox>(form, "txt_cryptedword").Text = "not crypted";
                Field<Button>(form, "btn_process").PerformClick();
                Assert.Equal(string.Empty, Field<TextBox>(form, "txt_crypted").Text);
                Assert.Contains("Decryption Error", Field<TextBox>(form, "txt_error").Text);
            }
        }
    }
}
