using System;
using System.ServiceModel;
using System.Text;
using forms = System.Windows.Forms;

using m = Ixnerix.Shared.Licensing.LicenseManager;

namespace Ixnerix.Shared.Licensing
{
	/// <summary>
	/// Entry point per le logiche di licenza, accessibile da tutte le applicazioni
	/// </summary>
	public static class Gateway
	{
		#region Trial

		/// <summary>
		/// Ritorna i giorni ancora disponibili del periodo di prova
		/// </summary>
		/// <returns>Giorni restanti di prova</returns>
		public static Int32 GetTrialDaysRemaining()
		{
			return m.GetDaysLeft();
		}
		#endregion Trial

		#region General

		/// <summary>
		/// Controlla lo stato della licenza, se l'applicazione non è abilitata mostra la form di licenza
		/// </summary>
		public static void CheckLicense(bool forceDialogAlsoIfInGracePeriod = false)
		{
			// The license check may show the license form. Passing true shows it even during the
			// grace period.
			m.CheckLicense(forceDialogAlsoIfInGracePeriod);
			switch (m.GetStatus())
			{
				case LicenseStatus.Trial:
				case LicenseStatus.Full:
				case LicenseStatus.Expired:
				case LicenseStatus.Unknown:
				case LicenseStatus.BetaPeriodEnded:
					break;
			}
		}

		/// <summary>
		/// Effettua il controllo degli aggiornamenti
		/// </summary>
		public static void CheckForUpdates()
		{
			Updater.CheckForUpdates(true);
		}

		/// <summary>
		/// Determina se l'applicazione è attivata
		/// </summary>
		/// <returns>true se l'applicazione è attivata</returns>
		public static bool IsActivated()
		{
			return m.IsApplicationActivated();
		}

		/// <summary>
		/// Restituisce una stringa che descrive lo stato di attivazione per il
		/// debug della licenza
		/// </summary>
		public static string GenerateDebugStream()
		{
			return m.GenerateActivationStateStreamForDebugging();
		}

		/// <summary>
		/// Restituisce un intero che indica lo stato della licenza
		/// </summary>
		/// <returns>Stato</returns>
		public static Int32 GetLicenseStatus()
		{
			// This returns the enum's numeric value, so callers depend on the order of the
			// LicenseStatus members.
			return Convert.ToInt32(m.GetStatus());
		}

		/// <summary>
		/// Restituisce una stringa che indica il codice del prodotto
		/// </summary>
		/// <returns>Stringa</returns>
		public static string GetProductCode()
		{
			return LicenseManager.GetProductInstance().ProductCode;
		}

		/// <summary>
		/// Restituisce il percorso dove viene pubblicato l'eseguibile dell'applicativo
		/// </summary>
		/// <returns>Percorso http</returns>
		public static string GetIdentityUri()
		{
			return LicenseManager.GetIdentityUri();
		}

		/// <summary>
		/// Restituisce la data di compilazione dell'applicativo
		/// </summary>
		public static DateTime GetCompilationTimestamp()
		{
			return LicenseManager.GetCompilationTimestamp();
		}
		#endregion General
	}

	/// <summary>
	/// This dialog resets the license after the user enters a time-limited encrypted code. Callers
	/// read Resetted after it closes.
	/// </summary>
	public class LicenseReset : forms.Form
	{
		#region Private fields

		/// <summary>
		/// This stays false until a code passes validation, and it goes back to false after a
		/// rejected attempt.
		/// </summary>
		private bool _resetted;
		private System.ComponentModel.IContainer components;
		private forms.Button _btnReset;
		private forms.Button _btnCancel;
		private forms.Label _lblDescription;
		private forms.TextBox _txtCode;
		private forms.Label _lblCode;
		private forms.Panel _pnlConfiguration;
		private forms.Label _lblTitle;
		private forms.Label _lblSubTitle;

		#endregion Private fields

		#region Ctors, Overrided methods

		/// <summary>
		/// Costruttore
		/// </summary>
		public LicenseReset()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Restituisce lo stato del ripristino della licenza
		/// </summary>
		public bool Resetted
		{
			get
			{
				return this._resetted;
			}
		}
		/// <summary>
		/// Gestisce l'evento di caricamento della form
		/// </summary>
		private void LicenseReset_Load(object sender, EventArgs e)
		{
			this.LoadEvents();
		}

		/// <summary>
		/// Gestisce gli eventi delle form
		/// </summary>
		private void LoadEvents()
		{
			// The click handler is attached here and not in InitializeComponent. Attaching it in
			// both places would run the reset twice per click.
			this._btnReset.Click += new EventHandler(_btnReset_Click);
		}

		/// <summary>
		/// Gestisce l'evento di click sul pulsante di ripristino
		/// </summary>
		private void _btnReset_Click(object sender, EventArgs e)
		{
			if (this.IsEncodedCodeValid())
			{
				// Resetted is set only after Deactivate returns.
				this.Deactivate();
				forms.MessageBox.Show("Licenza resettata con successo.\nPer rendere effettiva la modifica dovrai chiudere e riavviare la procedura.", "Licenza ripristinata", forms.MessageBoxButtons.OK, forms.MessageBoxIcon.Information);
				this._resetted = true;
				// Chiudo la form
				this.Close();
			}
			else
			{
				this._resetted = false;
				// Answering No closes the dialog with Resetted still false. Yes keeps it open so
				// the user can paste a new code.
				if (forms.MessageBox.Show("Il codice inserito non è corretto.\nSei sicuro di voler annullare il ripristino della licenza?", "Licenza non ripristinata", forms.MessageBoxButtons.YesNo, forms.MessageBoxIcon.Error) == forms.DialogResult.No)
				{
					// Chiudo la form
					this.Close();
				}
			}
		}

		/// <summary>
		/// Controlla che il codice inserito dall'utente corrisponda a quello generato
		/// partendo dalla data corrente
		/// </summary>
		/// <returns>true se il codice inserito corrisponde</returns>
		private bool IsEncodedCodeValid()
		{
			bool toRet = false;
			string decodedDate = string.Empty;

			// Decifro il codice, se la chiave è stata modificata il codice decifrato non ha senso.
			try
			{
				// If decryption throws, the user sees an error and the method returns false. A
				// code made with another key may decrypt without throwing, but then it fails the
				// date parse.
				decodedDate = SSTCryptographer.Decrypt(this._txtCode.Text, "<reset-code-key>");
			}
			catch (Exception)
			{
				forms.MessageBox.Show("Il codice immesso non è corretto.", "Errore", forms.MessageBoxButtons.OK, forms.MessageBoxIcon.Error);
				return toRet;
			}
			// Controllo che la data corrisponda ad oggi
			try
			{
				System.Globalization.CultureInfo usCi = System.Globalization.CultureInfo.InvariantCulture;

				// Controllo che la data sia corretta
				String dtFormat = "ddMMyyyyHHmmss";
				// The decrypted text must match this pattern exactly: 14 digits, day before month,
				// with a 24-hour clock. Any extra character or other layout throws and lands in
				// the catch below.
				DateTime dt = DateTime.ParseExact(decodedDate, dtFormat, usCi);
				// The code is accepted only if its timestamp lies within three days of the local
				// clock in either direction. A code made 72 hours earlier still passes, one made
				// 73 hours earlier is rejected.
				if (dt < DateTime.Now.AddDays(-3) || dt > DateTime.Now.AddDays(3))
				{
					forms.MessageBox.Show("Il codice immesso non è più valido, ricrea e ricopia\nil codice prima di immetterlo nel campo di testo.", "Errore", forms.MessageBoxButtons.OK, forms.MessageBoxIcon.Error);
					return false;
				}
			}
			catch
			{
				forms.MessageBox.Show("Il codice immesso non è più valido, ricrea e ricopia\nil codice prima di immetterlo nel campo di testo.", "Errore", forms.MessageBoxButtons.OK, forms.MessageBoxIcon.Error);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Disattiva la licenza
		/// </summary>
		private void Deactivate()
		{
			try
			{
				// The installation date and the license key are both cleared before the status is
				// reset. The running application picks up the change only after a restart, as the
				// message to the user says.
				Settings.ClearValue(LicenseManager.GetInstallationDateKey());
				Settings.ClearValue(LicenseManager.GetLicenseKey());
				LicenseManager.ResetStatus();
			}
			catch (Exception ex)
			{
				// Any failure while clearing is shown to the user and not rethrown, so the caller
				// still goes on as if the reset ran.
				forms.MessageBox.Show("Impossibile effettuare il ripristino della licenza.\n" + ex.Message, "Errore", forms.MessageBoxButtons.OK, forms.MessageBoxIcon.Error);
				return;
			}
		}

		/// <summary>
		/// Disegna lo sfondo della form con un gradiente verticale
		/// </summary>
		protected override void OnPaintBackground(forms.PaintEventArgs e)
		{
			// The gradient fills the whole client area on every background paint. The brush is
			// disposed after each use.
			using (System.Drawing.Drawing2D.LinearGradientBrush brush =
					new System.Drawing.Drawing2D.LinearGradientBrush(
					new System.Drawing.Rectangle(0, 0, ClientSize.Width, ClientSize.Height),
						System.Drawing.Color.White, System.Drawing.Color.WhiteSmoke,
						System.Drawing.Drawing2D.LinearGradientMode.Vertical))
			{
				e.Graphics.FillRectangle(brush, new System.Drawing.Rectangle(0, 0, ClientSize.Width, ClientSize.Height));
			}
		}

		/// <summary>
		/// Gestisce la distruzione della form
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The container may be null when no designer components were created.
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion Ctors, Overrided methods
		#region Form initialization and properties

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseReset));
			this._btnReset = new forms.Button();
			this._btnCancel = new forms.Button();
			this._lblDescription = new forms.Label();
			this._txtCode = new forms.TextBox();
			this._lblCode = new forms.Label();
			this._pnlConfiguration = new forms.Panel();
			this._lblSubTitle = new forms.Label();
			this._lblTitle = new forms.Label();
			this._pnlConfiguration.SuspendLayout();
			this.SuspendLayout();
			// 
			// _btnReset
			// 
			this._btnReset.Anchor = ((forms.AnchorStyles)((forms.AnchorStyles.Bottom | forms.AnchorStyles.Right)));
			this._btnReset.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._btnReset.Location = new System.Drawing.Point(274, 339);
			this._btnReset.Name = "_btnReset";
			this._btnReset.Size = new System.Drawing.Size(87, 27);
			this._btnReset.TabIndex = 0;
			this._btnReset.Text = "Ok";
			this._btnReset.UseVisualStyleBackColor = true;
			// 
			// _btnCancel
			// 
			this._btnCancel.Anchor = ((forms.AnchorStyles)((forms.AnchorStyles.Bottom | forms.AnchorStyles.Right)));
			this._btnCancel.DialogResult = forms.DialogResult.Cancel;
			this._btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._btnCancel.Location = new System.Drawing.Point(369, 339);
			this._btnCancel.Name = "_btnCancel";
			this._btnCancel.Size = new System.Drawing.Size(87, 27);
			this._btnCancel.TabIndex = 1;
			this._btnCancel.Text = "Annulla";
			this._btnCancel.UseVisualStyleBackColor = true;
			// 
			// _lblDescription
			// 
			this._lblDescription.BackColor = System.Drawing.Color.Transparent;
			this._lblDescription.Location = new System.Drawing.Point(12, 72);
			this._lblDescription.Name = "_lblDescription";
			this._lblDescription.Size = new System.Drawing.Size(444, 115);
			this._lblDescription.TabIndex = 2;
			this._lblDescription.Text = resources.GetString("lblDescription1.Text");
			// 
			// _txtCode
			// 
			this._txtCode.Anchor = ((forms.AnchorStyles)((((forms.AnchorStyles.Top | forms.AnchorStyles.Bottom | forms.AnchorStyles.Left)
						| forms.AnchorStyles.Right))));
			this._txtCode.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._txtCode.Location = new System.Drawing.Point(12, 223);
			this._txtCode.Multiline = true;
			this._txtCode.Name = "_txtCode";
			this._txtCode.Size = new System.Drawing.Size(444, 99);
			this._txtCode.TabIndex = 3;
			// 
			// _lblCode
			// 
			this._lblCode.AutoSize = true;
			this._lblCode.BackColor = System.Drawing.Color.Transparent;
			this._lblCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._lblCode.Location = new System.Drawing.Point(9, 199);
			this._lblCode.Name = "_lblCode";
			this._lblCode.Size = new System.Drawing.Size(159, 15);
			this._lblCode.TabIndex = 4;
			this._lblCode.Text = "Codice di ripristino licenza";
			// 
			// _pnlConfiguration
			// 
			this._pnlConfiguration.BackColor = System.Drawing.Color.White;
			this._pnlConfiguration.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_pnlConfiguration.BackgroundImage")));
			this._pnlConfiguration.BackgroundImageLayout = forms.ImageLayout.None;
			this._pnlConfiguration.Controls.Add(this._lblSubTitle);
			this._pnlConfiguration.Controls.Add(this._lblTitle);
			this._pnlConfiguration.Dock = forms.DockStyle.Top;
			this._pnlConfiguration.Location = new System.Drawing.Point(0, 0);
			this._pnlConfiguration.Name = "_pnlConfiguration";
			this._pnlConfiguration.Size = new System.Drawing.Size(470, 96);
			this._pnlConfiguration.TabIndex = 8;
			// 
			// _lblSubTitle
			// 
			this._lblSubTitle.AutoSize = true;
			this._lblSubTitle.BackColor = System.Drawing.Color.Transparent;
			this._lblSubTitle.Location = new System.Drawing.Point(14, 45);
			this._lblSubTitle.Name = "_lblSubTitle";
			this._lblSubTitle.Size = new System.Drawing.Size(98, 15);
			this._lblSubTitle.TabIndex = 8;
			this._lblSubTitle.Text = "Ripristino licenza";
			// 
			// _lblTitle
			// 
			this._lblTitle.AutoSize = true;
			this._lblTitle.BackColor = System.Drawing.Color.Transparent;
			this._lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._lblTitle.ForeColor = System.Drawing.Color.Black;
			this._lblTitle.Location = new System.Drawing.Point(8, 9);
			this._lblTitle.Name = "_lblTitle";
			this._lblTitle.Size = new System.Drawing.Size(295, 37);
			this._lblTitle.TabIndex = 1;
			this._lblTitle.Text = "Ixnerix Software";
			// 
			// LicenseReset
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.CancelButton = this._btnCancel;
			this.ClientSize = new System.Drawing.Size(470, 380);
			this.Controls.Add(this._lblDescription);
			this.Controls.Add(this._pnlConfiguration);
			this.Controls.Add(this._lblCode);
			this.Controls.Add(this._txtCode);
			this.Controls.Add(this._btnCancel);
			this.Controls.Add(this._btnReset);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "LicenseReset";
			this.ShowInTaskbar = false;
			this.StartPosition = forms.FormStartPosition.CenterScreen;
			this.Text = "Ripristino licenza";
			this.Load += new EventHandler(this.LicenseReset_Load);
			this._pnlConfiguration.ResumeLayout(false);
			this._pnlConfiguration.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion Form initialization and properties
	}
}
