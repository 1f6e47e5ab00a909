using System;
using System.Runtime.InteropServices;

namespace weltarel.Michigan.Jlc.Pipe
{
	/// <summary>
	/// 名前付きパイプのハンドルと Win32 (kernel32) の宣言
	/// </summary>
	public abstract class PipeBase : SafeHandle
	{
		public enum Delimiter
		{
			SINGLENULL,
		}

		protected const int		PIPE_ACCESS_DUPLEX			= 0x00000003;
		protected const int		FILE_FLAG_OVERLAPPED		= 0x40000000;
		protected const int		ERROR_IO_PENDING			= 997;
		protected const int		ERROR_PIPE_CONNECTED		= 535;
		protected const uint	WAIT_OBJECT_0				= 0x00000000;
		protected const int		INVALID_HANDLE_VALUE		= -1;
		protected const int		SIZE_NAMEDPIPEBUF			= 131072;

		protected Delimiter		m_Delimiter					= Delimiter.SINGLENULL;

		[StructLayout(LayoutKind.Sequential)]
		protected struct SECURITY_DESCRIPTOR
		{
			public byte		revision;
			public byte		size;
			public short	control;
			public IntPtr	owner;
			public IntPtr	group;
			public IntPtr	sacl;
			public IntPtr	dacl;
		}

		[StructLayout(LayoutKind.Sequential)]
		protected struct SECURITY_ATTRIBUTES
		{
			public int		nLength;
			public IntPtr	lpSecurityDescriptor;
			public int		bInheritHandle;
		}

		[StructLayout(LayoutKind.Sequential)]
		protected struct OVERLAPPED
		{
			public IntPtr	Internal;
			public IntPtr	InternalHigh;
			public int		Offset;
			public int		OffsetHigh;
			public IntPtr	EventHandle;
		}

		protected PipeBase() : base((IntPtr)INVALID_HANDLE_VALUE, true)
		{
		}

		public override bool IsInvalid
		{
			get{ return this.handle == IntPtr.Zero || this.handle == (IntPtr)INVALID_HANDLE_VALUE;}
		}

		protected static void ZeroMemory(ref SECURITY_DESCRIPTOR sd)
		{
			sd = new SECURITY_DESCRIPTOR();
		}

		protected static void ZeroMemory(ref OVERLAPPED ov)
		{
			ov = new OVERLAPPED();
		}

		protected static void ZeroMemory(ref byte[] buffer)
		{
			Array.Clear(buffer, 0, buffer.Length);
		}

		[DllImport("kernel32", SetLastError = true)]
		protected static extern IntPtr CreateNamedPipe(string lpName, uint dwOpenMode, uint dwPipeMode, uint nMaxInstances,
			uint nOutBufferSize, uint nInBufferSize, uint nDefaultTimeOut, IntPtr lpSecurityAttributes);

		[DllImport("kernel32", SetLastError = true)]
		protected static extern bool ConnectNamedPipe(IntPtr hNamedPipe, IntPtr lpOverlapped);

		[DllImport("kernel32", SetLastError = true)]
		protected static extern bool ReadFile(IntPtr hFile, IntPtr lpBuffer, uint nNumberOfBytesToRead,
			out uint lpNumberOfBytesRead, IntPtr lpOverlapped);

		[DllImport("kernel32", SetLastError = true)]
		protected static extern bool WriteFile(IntPtr hFile, IntPtr lpBuffer, uint nNumberOfBytesToWrite,
			out uint lpNumberOfBytesWritten, IntPtr lpOverlapped);

		[DllImport("kernel32", SetLastError = true)]
		protected static extern bool GetOverlappedResult(IntPtr hFile, IntPtr lpOverlapped, out uint lpNumberOfBytesTransferred, bool bWait);

		[DllImport("kernel32", SetLastError = true)]
		protected static extern bool PeekNamedPipe(IntPtr hNamedPipe, IntPtr lpBuffer, uint nBufferSize, out uint lpBytesRead,
			out uint lpTotalBytesAvail, out uint lpBytesLeftThisMessage);

		[DllImport("kernel32", SetLastError = true)]
		protected static extern bool DisconnectNamedPipe(IntPtr hNamedPipe);

		[DllImport("kernel32", SetLastError = true)]
		protected static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

		[DllImport("kernel32", SetLastError = true)]
		protected static extern bool ResetEvent(IntPtr hEvent);

		[DllImport("kernel32", SetLastError = true)]
		protected static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

		[DllImport("kernel32", SetLastError = true)]
		protected static extern bool CloseHandle(IntPtr hObject);
	}
}
