/*
 * Compile-time edition feature switches plus an expiration moment, exposed through one shared
 * instance built in the static constructor.
 */
using System;

namespace Ixnerix.Breezer {
	public class HardcodedEditionParameters {
		const string reverseEngineeringIsABadPractice = "or not?";
		public const bool IsBeta = true;
		public const bool Pad = true;
		public const bool IsExpressEdition = false;
		public const bool IsProfessionalEdition = true;
		public const bool IsAdvancedSpectrumAnalyzerEnabled = true;
		public const bool IsLayeredPlayerAvailable = true;
		public const bool IsExportToCsvEnabled = true;
		public const bool IsNagScreenEnabled = false;
		public const bool IsNagScreenEnabledOnApplicationClose = true;
		public const bool IsBatchPlayAvailable = true;
		public const bool IsASIOSupported = true;
		public const bool IsFileRatingSupported = true;
		public const bool IsFileTaggingSupported = true;
		public const bool IsHarmonicsAnalyzerSupported = true;

		/// <summary>
		/// The Z suffix marks the parsed text as UTC, and DateTime.Parse returns it converted to
		/// local time.
		/// </summary>
		public static DateTime ExpirationDate;


		static HardcodedEditionParameters() {
			ExpirationDate = DateTime.Parse("2013-06-01 0:00:00Z");

			// Built after ExpirationDate is set, so Default already holds this object when any
			// static member is first used.
			instance = new HardcodedEditionParameters();
		}

		private static HardcodedEditionParameters instance;

		public static HardcodedEditionParameters Default {
			get { return instance; }
		}
	}
}
