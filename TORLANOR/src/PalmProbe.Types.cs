/*
 * Declares the shared vocabulary for probe code: probe kinds, error codes, flash offsets of stored
 * values, event handler signatures and return codes. ProbeError carries explicit codes 0 to 6,
 * while ProbeErrors starts with Unknown, so the same names sit one higher and two communication
 * errors follow.
 */
using System;
using System.Net.Sockets;
using System.Timers;
using System.Windows.Forms;

using InTheHand.Net;
using InTheHand.Net.Sockets;

using TORLANOR.Serial;

namespace TORLANOR
{
    public enum PalmProbeType
    { PTTP = PalmProbeType.Thermistor,
      PTPP = PalmProbeType.PT1000,
      Unknown = 255, 
      PT1000 = 0, 
      Thermistor = 1 }

    /// <summary>
    /// Values are implicit from 0, so an uninitialised ProbeType reads as Unknown.
    /// </summary>
    public enum ProbeType { Unknown, PdaProbeThermistor, PdaProbePt1000, LowCostUSBProbe, BluetoothProbe, CheckingForSerialProbe, XP, SPRTAdaptor, PRT, PalmProbe };

    public enum ProbeError
    { NoError = 0,
      ReadError = 1,
      SensorError = 2,
      MaxError = 3,
      MinError = 4,
      ProbeTypeError = 5,
      CalDataError = 6
    }
    // These are the various ProbeError states.
    public enum ProbeErrors
    { Unknown,
      NoError,
      ReadError,
      SensorError,
      MaxError,
      MinError,
      ProbeTypeError,
      CalDataError,
      USBCommsError,
      BluetoothCommsError
    }
    // -------------------------------------------------------------------------------------------------------
    // Probe flash data address location
    // -------------------------------------------------------------------------------------------------------

    internal enum ProbeFlashAddress
    {
        SerialNumber = 0x1000,
        /// <summary>
        /// Alpha and A, Delta and B, Beta and C share addresses 0x1010, 0x1018 and 0x1020.
        /// </summary>
        Alpha = 0x1010,
        A = 0x1010,
        Delta = 0x1018,
        B = 0x1018,
        Beta = 0x1020,
        C = 0x1020,
        AmbientTemp = 0x1028,
        ErrorTemp = 0x1030,
        NoCalPoints = 0x1038,
        CalDate = 0x103C,
        D = 0x1040,

        // Calibration

        CalTemp1 = 0x1050,
        CalTemp2 = 0x1058,
        CalTemp3 = 0x1060,
        CalTemp4 = 0x1068,
        CalTemp5 = 0x1070,
        CalTemp6 = 0x1078,

        CalPoint1 = 0x10A0,
        CalPoint2 = 0x10A4,
        CalPoint3 = 0x10A8,
        CalPoint4 = 0x10AC,
        CalPoint5 = 0x10B0,
        CalPoint6 = 0x10B4,
    };


    public delegate void PalmProbeEventHandler(object sender, PalmProbeEventArgs e);
    public delegate void PalmProbeStartScanEventHandler(object sender, EventArgs e);
    public delegate void PalmProbeEndScanEventHandler(object sender, EventArgs e);

    // These are the various return types for PalmProbe methods that are called by external
    //  programs.
    public enum PPRetType { NoError = 0, NoProbe = 1 }

}
