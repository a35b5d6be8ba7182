using System;
using System.Security.Cryptography;
using System.Windows.Forms;


namespace Ixnerix.Shared.Licensing
{
    /// <summary>
    /// Represents the license associated with the running application.
    /// </summary>
    static public class License
    {

        #region variables and Initialization
        public const string ProProductName = "Ixnerix Breezer 2013 Professional";
        public const string ExProductName = "Ixnerix Breezer 2013 Express";


        static string Grade = "NON";
        static string ownerEmail = String.Empty;
        static string owner = "-";
        static string serial = "-";
        static DateTime serviceableTill = new DateTime(2015, 1, 1);
        static DateTime serial_generated_on = new DateTime(2000, 1, 1);
        static string licensedProductName = String.Empty;
        static bool activated = false;
        static private string timerFileName = string.Empty;


        static private bool licEval = false;
        static string LicenseInfo = string.Empty;
        static bool beta = false;
        static private DateTime LastValidated = new DateTime(2014, 9, 1);
        static private string _productName;
        static DateTime killdate;

        /// <summary>
        /// Static field initializers run before this body, so LicenseInfo and the timer file name
        /// are built from the initial beta and LastValidated values. Later setter calls never
        /// rebuild LicenseInfo.
        /// </summary>
        static License()
        {
            // The edition starts as Professional. IsProEdition stays true until SetProductName
            // assigns a different name.
            _productName = ProProductName;
            if (string.IsNullOrEmpty(_productName))
                throw new ApplicationException("Unable to read manifest ");

            LicenseInfo += String.Format("Product Name: {0}{1}{1}", _productName, beta == true ? " (Beta)" : String.Empty);
            // The "Valid thru" line is left out only when LastValidated equals DateTime.MaxValue.
            LicenseInfo += LastValidated == DateTime.MaxValue ? "" : "Valid thru: " + LastValidated.ToShortDateString() + System.Environment.NewLine;

            timerFileName = string.Empty;

            // The file name gets a prefix only for beta builds. The result is "ryr.st" normally
            // and "ambyryr.st" when beta is set.
            if (IsBeta)
                timerFileName = "amby";

            timerFileName += "ryr.st";

            // This is the default cutoff date. It holds until the public KillAfter setter replaces
            // it.
            KillAfter = new DateTime(2022, 1, 1);

        }


        /// <summary>
        /// Reports if professional version.
        /// </summary>
        static public bool IsProEdition
        {
            get
            {
                // This is an exact, case-sensitive match. Any name other than the two constants
                // makes both edition checks false.
                return _productName == ProProductName;
            }
        }


        /// <summary>
        /// Reports if Express Edition
        /// </summary>
        static public bool IsExpressEdition
        {
            get
            {
                return _productName == ExProductName;
            }
        }

        #region maunal Property Setting
        static public string OwnerEmail
        {
            get
            {
                return ownerEmail;

            }
            set
            {
                ownerEmail = value;
            }
        }


        /// <summary>
        /// Reports the key that was used to derive the <see cref="License"/> object.
        /// </summary>
        /// <value>The <see cref="String"/> value representing the serial key to this license.</value>
        static public string Serial
        {
            get
            {
                return serial;
            }
        }

        /// <summary>
        /// The value is stored as given, with no validation, so null or empty strings pass through.
        /// The other internal setters behave the same way.
        /// </summary>
        static internal void SetSerial(string _serial)
        {
            serial = _serial;
        }

        /// <summary>
        /// Returns the name of the owner.
        /// </summary>
        /// <value>The <see cref="String"/> value representing the name of the owner.</value>
        static public string Owner
        {
            get
            {
                return owner;
            }
        }

        static internal void SetOwner(string v)
        {
            owner = v;
        }

        /// <summary>
        /// Returns the name of the product.
        /// </summary>
        /// <value>The <see cref="String"/> value representing the name of the product.</value>
        static public string LicensedProductName
        {
            get
            {
                return licensedProductName;
            }
        }
        static internal void SetLicensedProductName(string v)
        {
            licensedProductName = v;
        }

        /// <summary>
        /// Reports the date to which version deliveries will be serviced.
        /// </summary>
        /// <value>The <see cref="DateTime"/> representing the date to which version deliveries will be serviced.</value>
        static public DateTime ServiceableTill
        {
            get
            {
                return serviceableTill;
            }
        }
        static internal void SetServiceableTill(DateTime v)
        {
            serviceableTill = v;
        }

        /// <summary>
        /// Reports the date the serial of this license was generated.
        /// </summary>
        /// <value>The <see cref="DateTime"/> representing the serial generation date.</value>
        static public DateTime LicenseGeneratedOn
        {
            get
            {
                return serial_generated_on;
            }
        }
        static internal void SetLicenseGeneratedOn(DateTime v)
        {
            serial_generated_on = v;
        }

        /// <summary>
        /// Returns the <see cref="DateTime"/> date until which the license key allows the owner to use.
        /// </summary>
        /// <value>The <see cref="DateTime"/> representing the permissible date of application use.</value>
        static public DateTime ValidUntil
        {
            get
            {
                // LastValidated has no setter here, so this value stays at its initial date.
                return LastValidated;

            }
        }

        /// <summary>
        /// Reports the name of the licensed Product.
        /// </summary>
        static public string ProductName
        {
            get
            {
                return _productName;
            }
        }
        static internal void SetProductName(string v)
        {
            _productName = v;
        }


        /// <summary>
        /// Returns the name of the licensed application or library.
        /// </summary>
        /// <value>The <see cref="String"/> value representing the name of the licensed application.</value>
        static public string ProductFamily
        {
            get
            {
                // This returns "NON" until SetProductFamily is called.
                return Grade;
            }
        }
        static internal void SetProductFamily(string v)
        {
            Grade = v;
        }


        static public int MaxRunCount
        {
            get
            {
                // This is a fixed limit that no setter can change.
                return 8000;
            }
        }

        static public int TrialDays
        {
            get
            {
                // This is a fixed trial length in days that no setter can change.
                return 20;
            }
        }

        static public bool IsBeta
        {
            get
            {
                // beta is never reassigned here, so this value stays false.
                return beta;
            }
        }

        static public string TimerFilename
        {
            get
            {
                // The value is fixed once the static constructor has run.
                return timerFileName;
            }
        }
        #endregion

        static public bool Activated
        {
            get
            {
                return activated;
            }
        }
        static internal void SetActivated(bool v)
        {
            activated = v;
        }
        static public DateTime KillAfter
        {
            get { return killdate; }
            set { killdate = value; }
        }
        #endregion
    }
}
