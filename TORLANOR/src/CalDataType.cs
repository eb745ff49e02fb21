using System;

namespace TORLANOR
{
	/// <summary>
	/// Calibration data read from the probe's flash. A PT1000 probe uses alpha, delta and beta
	/// (A, B and C are worked out from them); a thermistor probe uses A, B, C and D as read.
	/// calTemp and calPoint hold the numCalPoints calibration temperatures and their counts.
	/// </summary>
	internal class CalDataType
	{
		public double alpha;
		public double delta;
		public double beta;
		public double A;
		public double B;
		public double C;
		public double D;
		public double ambientCalTemp;
		public double errorTemp;
		public int numCalPoints;
		public Int16 CalYear;
		public byte CalMonth;
		public byte CalDay;
		public double[] calTemp = new double[6];
		public int[] calPoint = new int[6];
	}
}
