/*
 * Declares shared definitions for the Pipe namespace: a set of log levels, integer result codes
 * for server and client operations, and the delegate signatures for abort, receive and thread-log
 * events. Nothing here holds state or runs logic; the values only gain meaning where other code
 * raises or compares them.
 */
using System.IO.Pipes;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Diagnostics;


namespace weltarel.Michigan.Jlc.Pipe 
{
	/// <summary>
	/// Implicit values run Fatal = 0, Error = 1, Warn = 2, Info = 3, Debug = 4 and Unknown = 5;
	/// inserting a member in the middle renumbers every member after it.
	/// </summary>
	public enum LogType
	{
		Fatal,
		Error,
		Warn,
		Info,
		Debug,
		Unknown,
	}

	/// <summary>
	/// Define of Error Code
	/// </summary>
	public static class ErrorCode
	{
		/// <summary>
		/// 0 means success, and every other code is positive: server codes run from 10 to 46 and
		/// client codes from 50 to 65, so the two ranges do not overlap.
		/// </summary>
		public const int Success 							= 0x00000000;

		/// <summary>
		/// The bases equal the first code of each range, but the codes below are written as
		/// literals and do not refer to them, so changing a base moves no code.
		/// </summary>
		private const int Base_Server						= 10;
		private const int Base_Client 						= 50;

		/// <summary>
		/// The first number in each name equals the constant's value, which makes logged numbers
		/// easy to match to names. Several names share a suffix such as RequestTiming or Exception,
		/// but their values stay distinct.
		/// </summary>
		public const int Server_10_15_InitializeSecurityDescriptor 	= 10;
		public const int Server_11_15_OutOfMemoryException			= 11;
		public const int Server_12_15_SetSecurityDescriptorDacl		= 12;
		public const int Server_13_15_CreateNamedPipe				= 13;
		public const int Server_14_04_InvalidParameter				= 14;
		public const int Server_15_04_RequestTiming					= 15;

		public const int Server_16_15_RequestTiming				 	= 16;
		public const int Server_17_15_Exception						= 17;
		public const int Server_18_15_OutOfMemoryException			= 18;
		public const int Server_19_15_ThreadStateException			= 19;
		public const int Server_20_15_InvalidOperationException		= 20;
		public const int Server_21_15_SecurityException				= 21;
		public const int Server_22_15_ArgumentNullException			= 22;
		public const int Server_23_15_Exception						= 23;
		public const int Server_24_15_OutOfMemoryException			= 24;
		public const int Server_25_15_ThreadStateException			= 25;
		public const int Server_26_15_Exception						= 26;
		public const int Server_27_15_ThreadStart					= 27;

		public const int Server_28_15_ConnectNamedPipe 				= 28;
		public const int Server_29_04_InvalidParameter				= 29;
		public const int Server_30_15_RequestTiming					= 30;
		public const int Server_31_15_RequestTiming 				= 31;
		public const int Server_32_15_ObjectDisposedException		= 32;
		public const int Server_33_15_NotSupportedException			= 33;
		public const int Server_34_15_IOException					= 34;
		public const int Server_35_15_WriteFile						= 35;
		public const int Server_36_04_InvalidParameter 				= 36;
		public const int Server_37_04_InvalidParameter 				= 37;
		public const int Server_38_11_ArgumentNullException 		= 38;
		public const int Server_39_11_ArgumentException 			= 39;
		public const int Server_40_11_OutOfMemoryException 			= 40;
		public const int Server_41_Exception		 				= 41;
		public const int Server_42_FailedReadFile	 				= 42;
		public const int Server_43_Exception		 				= 43;
		public const int Server_44_FailedDisconnectedNamedPipe 		= 44;
		public const int Server_45_Exception		 				= 45;
		public const int Server_46_ExceptionRecvMain              = 46;

		public const int Client_50_04_InvalidParameter				= 50;
		public const int Client_51_04_RequestTiming					= 51;
		public const int Client_52_15_CreateFile					= 52;
		public const int Client_53_15_Exception						= 53;

		public const int Client_54_04_InvalidParameter				= 54;
		public const int Client_55_15_RequestTiming					= 55;
		public const int Client_56_15_WriteFile						= 56;
		public const int Client_57_15_ReadFile						= 57;
		public const int Client_58_15_ObjectDisposedException 		= 58;
		public const int Client_59_15_NotSupportedException			= 59;
		public const int Client_60_15_IOException					= 60;
		public const int Client_61_15_Exception						= 61;

		public const int Client_62_15_Close							= 62;
		public const int Client_63_15_Close							= 63;
		public const int Client_64_15_NotSupportedException			= 64;
		public const int Client_65_15_ObjectDisposedException		= 65;
	};

	/// <summary>
	/// AbortEventHandler carries only the sender, while the receive and thread-log handlers also
	/// receive an argument object; changing these signatures affects every handler attached to
	/// events of these types.
	/// </summary>
	public delegate void AbortEventHandler(object sender);
	public delegate void RecvEventHandler(object sender, RecvEventArgs args);
	public delegate void ThreadLogEventHandler(object sender, ThreadLogEventArgs args);
}
