/*
 * Holds edition feature switches as public constants, plus a shared Default instance created by
 * the static constructor. Because the switches are const, their values are compiled into each
 * place that reads them rather than looked up at run time. As set here, the Express edition is on,
 * most optional features are off, and nag screens and file rating are enabled.
 */
namespace Ixnerix.Breezer {
    using Ixnerix.Breezer.Services;
    using System.Collections.Specialized;

    public class HardcodedEditionParameters {

        private const string reverseEngineeringIsABadPractice = "or not?";

        public const bool Pad = true;
        public const bool IsExpressEdition = true;
        public const bool IsProfessionalEdition = false;

        public const bool IsAdvancedSpectrumAnalyzerEnabled = false;
        public const bool IsLayeredPlayerAvailable = false;
        public const bool IsExportToCsvEnabled = false;
        public const bool IsNagScreenEnabled = true;
        public const bool IsNagScreenEnabledOnApplicationClose = true;
        public const bool IsBatchPlayAvailable = false;
        public const bool IsASIOSupported = false;
        public const bool IsFileRatingSupported = true;
        public const bool IsFileTaggingSupported = false;
        public const bool AreRecycleLoopsSupported = false;
        
        private static BitVector32 fingerprint;
        private static HardcodedEditionParameters instance;

        /// <summary>
        /// Builds the Default instance and the fingerprint value once, on first use of the type.
        /// </summary>
        static HardcodedEditionParameters() {
            HardcodedEditionParameters.instance = new HardcodedEditionParameters();
            HardcodedEditionParameters.fingerprint = new BitVector32(780);
        }

        public static HardcodedEditionParameters Default {
            get {
                return HardcodedEditionParameters.instance;
            }
        }

        public HardcodedEditionParameters() {}
    }
}
