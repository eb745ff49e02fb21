/*
 * Turns a temperature reading held in Celsius into display text in the user's chosen unit, and
 * colours a control by the reading's limits. The number of decimal places comes from the settings,
 * capped per probe type. defaultReadingValue marks a reading that has no value, and it is shown as
 * dashes. ColourAndSetTextBox applies both steps to one control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

#pragma warning disable CA2225

namespace TORLANOR.ThermaPalm {
	public sealed class ItemFormatting {
		/// <summary>
		/// Marker for a missing reading; it lies below -273.15, so ColourText also shows it in
		/// grey.
		/// </summary>
		public const Decimal defaultReadingValue = -5555.55m;

		private ItemFormatting() { }

		[CLSCompliant(false)]
		public static void ColourAndSetTextBox(Decimal value, Labels label, Control controlToColour, ProbeType pt) {
			if (label == null) throw new ArgumentNullException("label");
			if (controlToColour == null) throw new ArgumentNullException("controlToColour");

			// Sets the text first and the colour second; a null label or control throws before
			// either one changes.
			controlToColour.Text = FormatForDisplay(value, pt);
			ColourText(value, label, controlToColour);
		}

		internal static int NoDecimalPlacesToDisplay(ProbeType pt) {
			var dp = Settings.NoDecimalPlaces;

			// XP and PRT probes are capped at 1 place and SPRTAdaptor at 2, while other types use
			// the setting as it is; a setting of 3 gives 2 for SPRTAdaptor and 3 for other types.
			if (pt == ProbeType.XP && dp > 1) {
				dp = 1;
			}

			if (pt == ProbeType.SPRTAdaptor && dp > 2) {
				dp = 2;
			}

			if (pt == ProbeType.PRT && dp > 1) {
				dp = 1;
			}

			return dp;
		}

		internal static InstrumentForm.ReadingUnitsType ReadingUnits {
			get {
				return Settings.Units;
			}
			set {
				Settings.Units = value;
			}
		}

		[CLSCompliant(false)]
		public static void ColourText(Decimal value, Labels label, Control controlToColour) {
			if (label == null) throw new ArgumentNullException("label");
			if (controlToColour == null) throw new ArgumentNullException("controlToColour");


			// At or below absolute zero the value counts as no reading and is greyed. Above it,
			// the text is red outside LowLimit..HighLimit and black otherwise, and the limits
			// themselves count as in range.
			if (value > (decimal)-273.15)
				if (value > label.HighLimit || value < label.LowLimit) {
					controlToColour.ForeColor = Color.Red;
					return;
				}
				else {
					controlToColour.ForeColor = Color.Black;
					return;
				}
			controlToColour.ForeColor = Color.Gray;

		}

		public static string FormatForDisplay(decimal value, ProbeType pt) {
			if (value != defaultReadingValue) {
				

				// Any place count other than 1 or 2, such as 0 or 3, falls through to the
				// whole-number format at the bottom.
				if (NoDecimalPlacesToDisplay(pt) == 2) {
					if (ReadingUnits == InstrumentForm.ReadingUnitsType.Celsius) {
						return value.ToString("##0.00") + " °C";
					}
					else if (ReadingUnits == InstrumentForm.ReadingUnitsType.Farenheit) {
						// Converts from Celsius, so 25 gives 77.00 °F; in Kelvin, 25 + 273.15
						// gives 298.15 K.
						var newValue = (9 * value / 5) + 32;
						return newValue.ToString("##0.00") + " °F";
					}
					else {
						// Any units value other than Celsius or Farenheit is shown as Kelvin.
						var newValue = value + (decimal)273.15;
						return newValue.ToString("##0.00") + " K";
					}
				}
				if (NoDecimalPlacesToDisplay(pt) == 1) {
					if (ReadingUnits == InstrumentForm.ReadingUnitsType.Celsius) {
						return value.ToString("##0.0") + "°C";
					}
					else if (ReadingUnits == InstrumentForm.ReadingUnitsType.Farenheit) {
						var newValue = (9 * value / 5) + 32;
						return newValue.ToString("##0.0") + " °F";
					}
					else {
						var newValue = value + (decimal)273.15;
						return newValue.ToString("##0.0") + " K";
					}
				}
				else {
					if (ReadingUnits == InstrumentForm.ReadingUnitsType.Celsius) {
						return value.ToString("##0") + " °C";
					}
					else if (ReadingUnits == InstrumentForm.ReadingUnitsType.Farenheit) {
						var newValue = (9 * value / 5) + 32;
						return newValue.ToString("##0") + " °F";
					}
					else {
						var newValue = value + (decimal)273.15;
						return newValue.ToString("##0") + " K";
					}
				}
			}
			else {
				// The dash placeholders follow the decimal layout and unit that a real reading
				// would use.
				if (NoDecimalPlacesToDisplay(pt) == 2) {
					if (ReadingUnits == InstrumentForm.ReadingUnitsType.Celsius)
						return "---.-- °C";
					else if (ReadingUnits == InstrumentForm.ReadingUnitsType.Farenheit)
						return "---.-- °F";
					else
						return "---.-- K";
				}
				else if (NoDecimalPlacesToDisplay(pt) == 1) {
					if (ReadingUnits == InstrumentForm.ReadingUnitsType.Celsius)
						return "---.- °C";
					else if (ReadingUnits == InstrumentForm.ReadingUnitsType.Farenheit)
						return "---.- °F";
					else
						return "---.- K";
				}
				else {
					if (ReadingUnits == InstrumentForm.ReadingUnitsType.Celsius)
						return "--- °C";
					else if (ReadingUnits == InstrumentForm.ReadingUnitsType.Farenheit)
						return "--- °F";
					else
						return "--- K";
				}
			}
		}


	}
}
