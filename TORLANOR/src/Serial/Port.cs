using System;
using System.Runtime.InteropServices;
namespace TORLANOR.Serial{
	/// <summary>
	/// A serial port opened through the system calls in CommAPI; hPort is its handle.
	/// </summary>
	internal class Port : IDisposable{
		private readonly string portName;
		private readonly DetailedPortSettings portSettings;
		private IntPtr hPortValue = CommAPI.INVALID_HANDLE_VALUE;
		private bool rtsEnable;

		public int RThreshold;
		public int SThreshold;

		/// <summary>
		/// The buffer sizes are the system's own; they are not set here.
		/// </summary>
		public Port(string PortName, DetailedPortSettings InitialSettings, int RxBufferSize, int TxBufferSize){
			portName = PortName;
			portSettings = InitialSettings;
		}

		public IntPtr hPort{
			get { return hPortValue; }
		}

		public bool IsOpen{
			get { return hPortValue != CommAPI.INVALID_HANDLE_VALUE; }
		}

		/// <summary>
		/// Opens the port and applies the settings; false when the port can't be opened.
		/// </summary>
		public bool Open(){
			if (IsOpen)
				return true;
			hPortValue = CommAPI.CreateFile(portName, CommAPI.GENERIC_READ | CommAPI.GENERIC_WRITE, 0, IntPtr.Zero, CommAPI.OPEN_EXISTING, 0, IntPtr.Zero);
			if (!IsOpen)
				return false;
			rtsEnable = portSettings.RTSControl == RTSControlFlows.enable;
			if (!SetPortDCB()){
				Close();
				return false;
			}
			return true;
		}

		public void Close(){
			if (IsOpen)
				CommAPI.CloseHandle(hPortValue);
			hPortValue = CommAPI.INVALID_HANDLE_VALUE;
		}

		public void Dispose(){
			Close();
		}

		/// <summary>
		/// Applies the settings to the open port; RTS stays as RTSEnable last set it.
		/// </summary>
		public bool SetPortDCB(){
			DetailedPortSettings s = portSettings;
			DCB dcb = new DCB();
			dcb.DCBlength = (UInt32)Marshal.SizeOf(typeof(DCB));
			dcb.BaudRate = (UInt32)s.BasicSettings.BaudRate;
			dcb.ByteSize = s.BasicSettings.ByteSize;
			dcb.Parity = (byte)s.BasicSettings.Parity;
			dcb.StopBits = (byte)s.BasicSettings.StopBits;
			dcb.ErrorChar = (sbyte)s.ErrorChar;
			RTSControlFlows rts = s.RTSControl;
			if (rts == RTSControlFlows.enable || rts == RTSControlFlows.disable)
				rts = rtsEnable ? RTSControlFlows.enable : RTSControlFlows.disable;
			dcb.Flags = 1u											// fBinary
				| (s.BasicSettings.Parity != Parity.none ? 1u << 1 : 0)
				| (s.OutCTS ? 1u << 2 : 0)
				| (s.OutDSR ? 1u << 3 : 0)
				| ((UInt32)s.DTRControl << 4)
				| (s.DSRSensitive ? 1u << 6 : 0)
				| (s.TxContinueOnXOff ? 1u << 7 : 0)
				| (s.OutX ? 1u << 8 : 0)
				| (s.InX ? 1u << 9 : 0)
				| (s.ErrorChar != '\0' ? 1u << 10 : 0)
				| (s.DiscardNulls ? 1u << 11 : 0)
				| ((UInt32)rts << 12)
				| (s.AbortOnError ? 1u << 14 : 0);
			return CommAPI.SetCommState(hPortValue, ref dcb);
		}

		/// <summary>
		/// Raises (true) or drops (false) the RTS line.
		/// </summary>
		public bool RTSEnable{
			get { return rtsEnable; }
			set{
				rtsEnable = value;
				if (IsOpen)
					CommAPI.EscapeCommFunction(hPortValue, value ? CommEscapes.SETRTS : CommEscapes.CLRRTS);
			}
		}
	}
}
