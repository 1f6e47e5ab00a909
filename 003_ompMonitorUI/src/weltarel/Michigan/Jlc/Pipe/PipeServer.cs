/*
 * Runs the server end of a single-instance, overlapped Windows named pipe. Create opens the pipe
 * handle, Start launches a receive thread, SendResponse writes replies on the same handle, and
 * Stop signals and joins that thread. The receive thread handles one client at a time: it waits
 * for a connection, reads chunks into an accumulated stream, raises eventRecvCommand with a fresh
 * copy, and when the client goes away raises eventAbortCommand and waits for the next client.
 * Callers and the thread share the pipe handle and m_ExitEvent, which Stop sets and the thread
 * polls between short waits. Create must succeed before Start, and SendResponse writes only while
 * the receive thread is alive.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Windows.Forms;
using System.IO;

namespace weltarel.Michigan.Jlc.Pipe
{
	/// <summary>
	/// IsInvalid serves as the "no pipe yet" state: Create requires it to be true and Start
	/// requires it to be false.
	/// </summary>
	public class PipeServer : PipeBase
	{
		/// <summary>
		/// Null until Start runs, and reset to null by Stop after the join; SendResponse refuses to
		/// write unless this thread is alive.
		/// </summary>
		private Thread							m_RecvThread			= null;
		private string							m_sFullName				= String.Empty;
		private string							m_sShortName			= String.Empty;
		/// <summary>
		/// Only Stop sets this event, and the thread polls it with WaitOne(0). As an
		/// AutoResetEvent, the first poll that sees it also clears it, so one Stop ends one thread.
		/// </summary>
		private AutoResetEvent					m_ExitEvent				= new AutoResetEvent(false);


		/// <summary>
		/// Raised on the receive thread after each completed read; while no handler is attached,
		/// received bytes keep piling up in the accumulation stream instead of being cleared.
		/// </summary>
		public event RecvEventHandler			eventRecvCommand		= null;
		public event ThreadLogEventHandler		eventThreadLog			= null;
		/// <summary>
		/// Raised on the receive thread when a client session ends without Stop, and also when no
		/// client connects within 60 seconds, which also ends the thread.
		/// </summary>
		public event AbortEventHandler			eventAbortCommand		= null;

		public string FullName
		{
			get{ return m_sFullName;}
		}
		/// <summary>
		/// Text after the last '-' of the full name, used as the log prefix; for "pipe-Worker" this
		/// is "Worker", and a name without '-' is used whole.
		/// </summary>
		public string ShortName
		{
			get{ return m_sShortName;}
		}
		
		public PipeServer() : base()
		{
		}
		/// <summary>
		/// Stops the receive thread before closing the handle, so the thread is no longer using it.
		/// A failed close returns false; otherwise the result of Stop decides. An exception is
		/// logged and turns into false.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			try
			{
				LogEvent(ThreadLogEventArgs.Info("ReleaseHandle(PipeServer)"));
				PipeResult r = Stop();
				if( false == CloseHandle(this.handle) )
				{
					return false;
				}
				return r.Result;
			}
			catch(Exception ex)
			{
				LogEvent(ThreadLogEventArgs.Info("ReleaseHandle(PipeServer)[Exception]:Message" + ex.Message + ",StackTrace" + ex.StackTrace));
				return false;
			}
		}

		/// <summary>
		/// Uses the SINGLENULL delimiter.
		/// </summary>
		public PipeResult Create(string sPipeName)
		{
			return Create(sPipeName, PipeBase.Delimiter.SINGLENULL);
		}

		public PipeResult Create(string sPipeName, PipeBase.Delimiter delimiter)
		{
			PipeResult					r							= new PipeResult();

			try
			{
				if( null == sPipeName )
				{
					r = r.SetError(ErrorCode.Server_14_04_InvalidParameter, string.Format("PipeServer::Invalid parameter."));
					return r;
				}
				// A valid handle means an earlier Create succeeded, so this call is refused rather
				// than replacing the open handle.
				if( false == this.IsInvalid )
				{
					r = r.SetError(ErrorCode.Server_15_04_RequestTiming, string.Format("PipeServer::Request timing."));
					return r;
				}

				SECURITY_DESCRIPTOR		SecurityDescriptor	= new SECURITY_DESCRIPTOR();
				ZeroMemory(ref SecurityDescriptor);

				// Local users may open the pipe for reading and writing; network logons are denied.
				RawSecurityDescriptor	PipeSecurityDescriptor	= new RawSecurityDescriptor(
					"D:(D;;GA;;;NU)(A;;GA;;;SY)(A;;GA;;;BA)(A;;GA;;;S-1-3-4)(A;;0x12019b;;;WD)");
				// Converts the descriptor to its binary form and copies it into unmanaged memory
				// so that SECURITY_ATTRIBUTES can point at it.
				byte[]					SecurityDescriptor_Bin	= new byte[PipeSecurityDescriptor.BinaryLength];
				PipeSecurityDescriptor.GetBinaryForm(SecurityDescriptor_Bin, 0);

				IntPtr SecurityDescriptor_Ptr =  System.Runtime.InteropServices.Marshal.AllocCoTaskMem(SecurityDescriptor_Bin.Length);
				System.Runtime.InteropServices.Marshal.Copy(SecurityDescriptor_Bin, 0, SecurityDescriptor_Ptr, SecurityDescriptor_Bin.Length);

				SECURITY_ATTRIBUTES		aSECURITY_ATTRIBUTES= new SECURITY_ATTRIBUTES();

				aSECURITY_ATTRIBUTES.nLength = Marshal.SizeOf(SecurityDescriptor);
				aSECURITY_ATTRIBUTES.lpSecurityDescriptor = SecurityDescriptor_Ptr;
				// Non-zero makes the pipe handle inheritable by child processes.
				aSECURITY_ATTRIBUTES.bInheritHandle = 1;

				IntPtr aSECURITY_ATTRIBUTES_Ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(aSECURITY_ATTRIBUTES));
				System.Runtime.InteropServices.Marshal.StructureToPtr(aSECURITY_ATTRIBUTES,aSECURITY_ATTRIBUTES_Ptr,true);

				// The call below opens the pipe duplex with overlapped I/O, so the receive thread
				// can wait with timeouts. It allows a single instance and uses SIZE_NAMEDPIPEBUF
				// bytes for both the in and out buffers.
				this.m_Delimiter = delimiter;
				
				// Pipe mode 0x00000008: PIPE_REJECT_REMOTE_CLIENTS
				this.handle = CreateNamedPipe(sPipeName, (uint)(PIPE_ACCESS_DUPLEX | FILE_FLAG_OVERLAPPED), 
					0x00000008, 1, SIZE_NAMEDPIPEBUF, SIZE_NAMEDPIPEBUF, 0, aSECURITY_ATTRIBUTES_Ptr);

				// Both unmanaged blocks are freed as soon as CreateNamedPipe returns, whether or
				// not it succeeded.
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(SecurityDescriptor_Ptr);
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(aSECURITY_ATTRIBUTES_Ptr);

				// On failure the handle stays invalid and the names stay unset, so Create can be
				// called again.
				if( INVALID_HANDLE_VALUE == this.handle.ToInt32() )
				{
					int nError = Marshal.GetLastWin32Error();
					r = r.SetError(ErrorCode.Server_13_15_CreateNamedPipe, string.Format("Win32::CreateNamedPipe failed. CODE:{0}", nError));
					return r;
				}
				m_sFullName = sPipeName;
				int nPos = sPipeName.LastIndexOf('-');
				m_sShortName = -1 < nPos ? sPipeName.Substring(nPos + 1) : sPipeName;

				return r;
			}
			catch( OutOfMemoryException ex)
			{
				r = r.SetError(ErrorCode.Server_11_15_OutOfMemoryException, ex);
				return r;
			}
			catch(Exception ex)
			{
				r = r.SetError(ErrorCode.Server_17_15_Exception, ex);
				return r;
			}
		}


		public PipeResult Start()
		{
			PipeResult					r							= new PipeResult();

			try
			{
				if( true == this.IsInvalid )
				{
					r = r.SetError(ErrorCode.Server_16_15_RequestTiming, string.Format("PipeServer::Request timing."));
					return r;
				}

				// A second Start while the thread is running returns success and does not start
				// another thread.
				if( null != this.m_RecvThread && this.m_RecvThread.IsAlive )
				{
					return r;
				}

				// A new Thread is a foreground thread by default, so it keeps the process alive
				// until RecvMain returns.
				this.m_RecvThread = new Thread(new ThreadStart(RecvMain));
				this.m_RecvThread.Start();
				Thread.Sleep(50);

				return r;
			}
			catch( OutOfMemoryException ex)
			{
				r = r.SetError(ErrorCode.Server_18_15_OutOfMemoryException, ex);
				return r;
			}
			catch( ThreadStateException ex)
			{
				r = r.SetError(ErrorCode.Server_19_15_ThreadStateException, ex);
				return r;
			}
			catch( InvalidOperationException ex)
			{
				r = r.SetError(ErrorCode.Server_20_15_InvalidOperationException, ex);
				return r;
			}
			catch( System.Security.SecurityException ex)
			{
				r = r.SetError(ErrorCode.Server_21_15_SecurityException, ex);
				return r;
			}
			catch( ArgumentNullException ex)
			{
				r = r.SetError(ErrorCode.Server_22_15_ArgumentNullException, ex);
				return r;
			}
			catch(Exception ex)
			{
				r = r.SetError(ErrorCode.Server_23_15_Exception, ex);
				return r;
			}
		}

		public PipeResult Stop()
		{
			PipeResult					r							= new PipeResult();
			try
			{
				// If there is no thread, or it has already returned (for example after the
				// 60-second connection wait), the event is not set. Otherwise it would stay
				// signalled, and the next thread would exit at its first poll.
				if( null == this.m_RecvThread )
				{
					return r;
				}
				else if( false == this.m_RecvThread.IsAlive )
				{
					return r;
				}

				this.m_ExitEvent.Set();

				LogEvent(ThreadLogEventArgs.Info("Stop: Join(Start)"));
				// Join has no timeout. The thread sees the event within about 100 ms while it
				// waits for a client and within about 20 ms while a read is pending, but not while
				// a handler it raised is still running. Stop must therefore not be called from
				// inside one of those handlers.
				this.m_RecvThread.Join();
				LogEvent(ThreadLogEventArgs.Info("Stop: Join(End)"));

				this.m_RecvThread = null;

				return r;
			}
			catch( OutOfMemoryException ex)
			{
				r = r.SetError(ErrorCode.Server_24_15_OutOfMemoryException, ex);
				return r;
			}
			catch( ThreadStateException ex)
			{
				r = r.SetError(ErrorCode.Server_25_15_ThreadStateException, ex);
				return r;
			}
			catch(Exception ex)
			{
				r = r.SetError(ErrorCode.Server_26_15_Exception, ex);
				return r;
			}
		}

		/// <summary>
		/// Writes the whole stream to the connected client as one overlapped write and blocks until
		/// that write completes. It fails without writing if the receive thread is not running.
		/// </summary>
		public PipeResult SendResponse(Stream Response)
		{
			PipeResult				r							= new PipeResult();

			try
			{
				if( null == Response )
				{
					r = r.SetError(ErrorCode.Server_37_04_InvalidParameter, string.Format("PipeServer::Invalid parameter."));
					return r;
				}
				else if( null == this.m_RecvThread )
				{
					r = r.SetError(ErrorCode.Server_30_15_RequestTiming, string.Format("PipeServer::Request timing."));
					return r;
				}
				else if( false == this.m_RecvThread.IsAlive)
				{
					r = r.SetError(ErrorCode.Server_31_15_RequestTiming, string.Format("PipeServer::Request timing."));
					return r;
				}

				// The stream is rewound and read from position 0, so its whole content is sent
				// whatever its current position: a 10-byte stream positioned at 7 still sends 10
				// bytes.
				uint				lengthToWrite	= (uint)Response.Length;
				byte[]				buffer			= new byte[lengthToWrite];

				uint				numBytesWritten		= 0;
				bool				res					= true;

				int n;
				Response.Seek(0, System.IO.SeekOrigin.Begin);
				for(n=0; n < lengthToWrite; n++)
				{
					buffer[n] = (byte)Response.ReadByte();
				}

				OVERLAPPED	sOverLap	= new OVERLAPPED();	ZeroMemory(ref sOverLap);
				// A manual-reset event, created unsignalled, which the system signals when the
				// overlapped write finishes.
				IntPtr	hEvent		= CreateEvent(IntPtr.Zero, true, false, null);	
				sOverLap.EventHandle = hEvent;

				IntPtr sOverLap_Ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(sOverLap));
				System.Runtime.InteropServices.Marshal.StructureToPtr(sOverLap,sOverLap_Ptr,true);

				// The bytes are copied into HGlobal memory so that the write has a fixed address
				// while it is in flight.
				IntPtr buffmem = System.Runtime.InteropServices.Marshal.AllocHGlobal(buffer.Length);
				System.Runtime.InteropServices.Marshal.Copy(buffer,0,buffmem,buffer.Length);

				res = WriteFile(this.handle, buffmem, lengthToWrite, out numBytesWritten, sOverLap_Ptr);
				// When the write completes at once with every byte written, everything is released
				// immediately.
				if( true == res && lengthToWrite == numBytesWritten)
				{
					// Transmission succeeded, free event buffer object
					CloseHandle(sOverLap.EventHandle);

					System.Runtime.InteropServices.Marshal.FreeCoTaskMem(sOverLap_Ptr);
					System.Runtime.InteropServices.Marshal.FreeHGlobal(buffmem);
					return r;
				}
				else
				{
					int nError = Marshal.GetLastWin32Error();
					if( false == res && nError != ERROR_IO_PENDING )
					{
						r = r.SetError(ErrorCode.Server_35_15_WriteFile, string.Format("Win32::WriteFile failed. CODE:{0}", nError));

						CloseHandle(sOverLap.EventHandle);

						System.Runtime.InteropServices.Marshal.FreeCoTaskMem(sOverLap_Ptr);
						System.Runtime.InteropServices.Marshal.FreeHGlobal(buffmem);

						return r;
					}

					// The wait is unbounded (uint.MaxValue) because the buffer and the OVERLAPPED
					// block must not be freed while the system may still be using them.
					WaitForSingleObject(sOverLap.EventHandle, uint.MaxValue);

					CloseHandle(sOverLap.EventHandle);
					System.Runtime.InteropServices.Marshal.FreeCoTaskMem(sOverLap_Ptr);
					System.Runtime.InteropServices.Marshal.FreeHGlobal(buffmem);

					return r;
				}
			}
 			catch( System.ObjectDisposedException ex)
			{
				r = r.SetError(ErrorCode.Server_32_15_ObjectDisposedException, ex);
				return r;
			}
			catch( NotSupportedException ex)
			{
				r = r.SetError(ErrorCode.Server_33_15_NotSupportedException, ex);
				return r;
			}
			catch( System.IO.IOException ex)
			{
				r = r.SetError(ErrorCode.Server_34_15_IOException, ex);
				return r;
			}
			catch (ArgumentNullException ex)
			{
				r = r.SetError(ErrorCode.Server_38_11_ArgumentNullException, ex);
				return r;
			}
			catch (ArgumentException ex)
			{
				r = r.SetError(ErrorCode.Server_39_11_ArgumentException, ex);
				return r;
			}
			catch (OutOfMemoryException ex)
			{
				r = r.SetError(ErrorCode.Server_40_11_OutOfMemoryException, ex);
				return r;
			}
		}

		/// <summary>
		/// Receive thread body. The outer loop serves one client per pass: connect, read until
		/// failure or Stop, decide on the abort event, disconnect, then renew the events. It
		/// returns only on Stop, on the 60-second connection timeout, or on an exception.
		/// </summary>
		private void RecvMain()
		{
			byte[]					buffer						= new byte[SIZE_NAMEDPIPEBUF];
			bool					result						= true;
			uint					numBytesRead				= 0;

			OVERLAPPED				operlapStructConnect		= new OVERLAPPED();
			OVERLAPPED				operlapStructWrite			= new OVERLAPPED();

			// Auto-reset events: hUpperEvent is for ConnectNamedPipe and hInnerEvent for ReadFile.
			// Both are closed and recreated after each client.
			IntPtr					hUpperEvent					= CreateEvent(IntPtr.Zero, false, false, null);
			IntPtr					hInnerEvent					= CreateEvent(IntPtr.Zero, false, false, null);

			// Holds received bytes across reads until a receive handler consumes them.
			MemoryStream			msData						= new MemoryStream();

			LogEvent(ThreadLogEventArgs.Info("Server thread started."));

			try
			{
					while(true)
					{
						ZeroMemory(ref operlapStructConnect);
						ZeroMemory(ref operlapStructWrite);
						ResetEvent(hUpperEvent);
						ResetEvent(hInnerEvent);
						operlapStructConnect.EventHandle = hUpperEvent;
						operlapStructWrite.EventHandle	 = hInnerEvent;

						IntPtr	operlapStructConnect_Ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(operlapStructConnect));
						System.Runtime.InteropServices.Marshal.StructureToPtr(operlapStructConnect,operlapStructConnect_Ptr,true);

						// A client that connected before this call gives ERROR_PIPE_CONNECTED, and the event is not signalled
						bool	bConnected	= ( false == ConnectNamedPipe(this.handle, operlapStructConnect_Ptr) && ERROR_PIPE_CONNECTED == Marshal.GetLastWin32Error() );
						// A 60-second limit, used both for the client connection wait and as the
						// idle deadline checked after the session.
						const int layoverMSec = 60000;
						DateTime tStart = DateTime.Now;
						DateTime tEnd   = tStart.AddMilliseconds(layoverMSec);
						while(true)
						{
							if( this.m_ExitEvent.WaitOne(0,false))
							{
								CloseHandle(operlapStructConnect.EventHandle);
								CloseHandle(operlapStructWrite.EventHandle);

								System.Runtime.InteropServices.Marshal.FreeCoTaskMem(operlapStructConnect_Ptr);
								LogEvent(ThreadLogEventArgs.Debug("ExistEvent"));
								return;
							}

							// Polls every 100 ms, so exit requests and the connection deadline are
							// checked between waits.
							if( bConnected || WAIT_OBJECT_0 == WaitForSingleObject(operlapStructConnect.EventHandle, 100) )
							{
								LogEvent(ThreadLogEventArgs.Debug("Client connected."));
								ResetEvent(	operlapStructConnect.EventHandle);
								break;
							}
							// With no client within 60 seconds, the thread raises the abort event
							// and returns, so Start must be called again to accept clients.
							if(DateTime.Now > tEnd)
							{
								CloseHandle(operlapStructConnect.EventHandle);
								CloseHandle(operlapStructWrite.EventHandle);

								System.Runtime.InteropServices.Marshal.FreeCoTaskMem(operlapStructConnect_Ptr);
								LogEvent(ThreadLogEventArgs.Debug("Abort event call."));
								if( null != eventAbortCommand )
								{
									eventAbortCommand(this);
								}
								return;
							}
						}

						// pending marks a ReadFile still in flight. Abort records that the client
						// went away, for the decision made after the session.
						bool							pending					= false;
						IntPtr							overlapPtr				= IntPtr.Zero;
						IntPtr							buf						= IntPtr.Zero;
						// The idle deadline starts at connection time and is pushed forward after
						// each delivered receive event.
						tStart = DateTime.Now;
						tEnd   = tStart.AddMilliseconds(layoverMSec);
						bool							Abort					= false;

						while(true)
						{
							if( this.m_ExitEvent.WaitOne(0,false))
							{
								LogEvent(ThreadLogEventArgs.Info("Stop request, server exit."));
								DisconnectNamedPipe(this.handle);
								CloseHandle(operlapStructConnect.EventHandle);
								CloseHandle(operlapStructWrite.EventHandle);

								System.Runtime.InteropServices.Marshal.FreeCoTaskMem(operlapStructConnect_Ptr);

								return;
							}

							if( true == pending )
							{
								bool	pendingBreak = false;
								while(true)
								{
									if( this.m_ExitEvent.WaitOne(0,false))
									{
										LogEvent(ThreadLogEventArgs.Info("Stop request, server exit."));
										DisconnectNamedPipe(this.handle);
										CloseHandle(operlapStructConnect.EventHandle);
										CloseHandle(operlapStructWrite.EventHandle);

										System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);
										System.Runtime.InteropServices.Marshal.FreeCoTaskMem(overlapPtr);

										System.Runtime.InteropServices.Marshal.FreeCoTaskMem(operlapStructConnect_Ptr);
										return;
									}
									// Polls the read event every 20 ms with no deadline, so a
									// connected client that sends nothing is waited on until data
									// arrives, the client disconnects, or Stop is called.
									if( WAIT_OBJECT_0 == WaitForSingleObject( operlapStructWrite.EventHandle, 20 ) )
									{
										LogEvent(ThreadLogEventArgs.Debug("EVENT recieved."));
										// False here means the read failed, which is treated as a
										// client disconnect.
										result = GetOverlappedResult( this.handle, overlapPtr, out numBytesRead, false );
										if (!result)
										{
											LogEvent(ThreadLogEventArgs.Debug("Disconnected."));
											System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);
											System.Runtime.InteropServices.Marshal.FreeCoTaskMem(overlapPtr);
											Abort = true;
											break;
										}
										ResetEvent(operlapStructWrite.EventHandle);
										pending = false;
										result  = true;
										pendingBreak = true;
										break;
									}
								}
								// pendingBreak stays false only when the read failed, and that
								// ends the session loop.
								if(pendingBreak == false)
								{
									break;
								}
							}
							else
							{
								// Make read buffer, prepare for overlapped operation
								try
								{
									// Prepares a fresh OVERLAPPED with the read event and zeroes
									// the managed buffer before each read.
									ZeroMemory(ref operlapStructWrite);
									ResetEvent(hInnerEvent);
									operlapStructWrite.EventHandle	 = hInnerEvent;

									ZeroMemory(ref buffer);
									numBytesRead = (uint)buffer.Length;

									try
									{
										// A new OVERLAPPED block and unmanaged buffer are made for
										// each read; the processing block below frees both once
										// the read is done.
										overlapPtr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(operlapStructWrite));
										System.Runtime.InteropServices.Marshal.StructureToPtr(operlapStructWrite,overlapPtr,true);

										buf = System.Runtime.InteropServices.Marshal.AllocHGlobal(buffer.Length);
										System.Runtime.InteropServices.Marshal.Copy(buffer,0,buf,buffer.Length);
									}
									catch( Exception ex)
									{
										this.LogEvent(ThreadLogEventArgs.Error(ErrorCode.Server_41_Exception, ex));
										break;
									}

									// ReadFile can complete at once, with numBytesRead already
									// filled in, or report ERROR_IO_PENDING and finish in the
									// pending branch.
									result = ReadFile( this.handle, buf, (uint)buffer.Length, out numBytesRead, overlapPtr );
									if (!result)
									{
										if (Marshal.GetLastWin32Error() == ERROR_IO_PENDING)
										{
											// The next iteration enters the pending branch and
											// waits for this read.
											pending = true;
											continue;
										}
										// Client has disappeared
										LogEvent(ThreadLogEventArgs.Debug("Disconnected."));
										System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);
										System.Runtime.InteropServices.Marshal.FreeCoTaskMem(overlapPtr);
										Abort = true;
										break;
									}

									ResetEvent(operlapStructWrite.EventHandle);
									pending = false;
								}
								catch( Exception ex)
								{
									this.LogEvent(ThreadLogEventArgs.Error(ErrorCode.Server_45_Exception, ex));
									System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);
									System.Runtime.InteropServices.Marshal.FreeCoTaskMem(overlapPtr);
									break;
								}
							}

							{
								try
								{
									// Copies only the bytes actually read from unmanaged memory
									// before freeing it; a zero-byte read copies nothing but still
									// raises the event.
									if( 0 < numBytesRead )
									{
										Marshal.Copy(buf,buffer,0,(int)numBytesRead);
									}
									System.Runtime.InteropServices.Marshal.FreeHGlobal(buf);
									System.Runtime.InteropServices.Marshal.FreeCoTaskMem(overlapPtr);
									if(result)
									{
										if( 0 < numBytesRead )
										{
											for( int n=0; n < numBytesRead; n++ )
											{
												msData.WriteByte(buffer[n]);
											}
										}

										// The handler gets a separate copy, rewound to 0, holding
										// every byte accumulated so far, so clearing msData
										// afterwards does not affect what it received.
										MemoryStream newStream = new MemoryStream();
										msData.Seek(0,System.IO.SeekOrigin.Begin);
										for(int n=0; n < msData.Length; n++)
										{
											newStream.WriteByte((byte)msData.ReadByte());
										}
										newStream.Seek(0,System.IO.SeekOrigin.Begin);

										RecvEventArgs	retArgs = new RecvEventArgs(newStream);
										// msData is cleared only when a handler ran. With a
										// handler, reads of 5 and then 3 bytes give two events of
										// 5 and 3 bytes; without one, msData grows to 8 and no
										// event is raised.
										if( null != eventRecvCommand )
										{
											LogEvent(ThreadLogEventArgs.Debug("Recieved event call."));
											eventRecvCommand(this, retArgs);
											msData.SetLength(0);
											msData.Position = 0;
											tStart = DateTime.Now;
											tEnd   = tStart.AddMilliseconds(layoverMSec);
										}
									}
								}
								catch( Exception ex)
								{
									this.LogEvent(ThreadLogEventArgs.Error(ErrorCode.Server_43_Exception, ex));
									break;
								}
							}
						}
	
						// After the session ends, decides whether to raise the abort event now,
						// based on unread data, a zero-byte write probe and the idle deadline.
						bool	ret = false;
						bool	bAbortCalled = false;
						uint	numBytesWritten = 0, bytesRead = 0, totalBytesAvail = 0, bytesLeft = 0;
						if( this.handle != (IntPtr)INVALID_HANDLE_VALUE && eventAbortCommand != null )
						{
							try
							{
								// If the peek fails or throws, the available byte count is treated
								// as zero.
								bool ret2 = PeekNamedPipe(this.handle, IntPtr.Zero, 0, out bytesRead, out totalBytesAvail, out bytesLeft);
								if(false == ret2)
								{
									totalBytesAvail = 0;
								}
							}
							catch(Exception)
							{
								totalBytesAvail = 0;
							}
							ret=WriteFile(this.handle, IntPtr.Zero, 0, out numBytesWritten, IntPtr.Zero);
							// Fires only when no data is waiting, the zero-length synchronous
							// write fails, and the 60-second idle deadline has passed.
							if (0 == totalBytesAvail && false == ret && tEnd < DateTime.Now)
							{
								LogEvent(ThreadLogEventArgs.Debug("Abort event call."));
								eventAbortCommand(this);
								bAbortCalled = true;
							}
						}
						else if(Abort == true && eventAbortCommand != null)
						{
							// Because this branch also needs a handler, it fires only when the
							// handle is invalid and the read loop set Abort.
							LogEvent(ThreadLogEventArgs.Debug("Abort event call."));
							eventAbortCommand(this);
							bAbortCalled = true;
						}

						LogEvent(ThreadLogEventArgs.Debug("Now, disconnect named pipe."));

						// Disconnect and wait for another client connection
						if( DisconnectNamedPipe(this.handle) == false )
						{
							// A failed disconnect is only logged; the loop still goes on to wait
							// for the next client.
							int nError = Marshal.GetLastWin32Error();
							LogEvent(ThreadLogEventArgs.Fatal(ErrorCode.Server_44_FailedDisconnectedNamedPipe, string.Format("Disconnect namaed pipe failed [WIN32:{0}], exit.", nError), null));
						}
						LogEvent(ThreadLogEventArgs.Debug("Now, DisconnectNamedPipe(End)."));
  
						CloseHandle(operlapStructConnect.EventHandle);
						CloseHandle(operlapStructWrite.EventHandle);
						// The next client waits on new events
						hUpperEvent = CreateEvent(IntPtr.Zero, false, false, null);
						hInnerEvent = CreateEvent(IntPtr.Zero, false, false, null);
						System.Runtime.InteropServices.Marshal.FreeCoTaskMem(operlapStructConnect_Ptr);
						LogEvent(ThreadLogEventArgs.Debug("Now, FreeCoTaskMem(End)."));

						// Together with the branches above, this makes the abort event fire
						// exactly once for each session that ends without Stop, whenever a handler
						// is attached.
						if( null != eventAbortCommand && false == bAbortCalled )
						{
							eventAbortCommand(this);
						}
						LogEvent(ThreadLogEventArgs.Debug("Now, eventAbortCommand(End)."));
					}//while(true)
			}
			catch(Exception ex)
			{
				// An exception escaping the loop is logged as fatal and ends the thread without
				// raising the abort event.
				LogEvent(ThreadLogEventArgs.Fatal(ErrorCode.Server_46_ExceptionRecvMain, string.Format("RecvMain Exception:{0}", ex.Message), ex));
			}
		}

		/// <summary>
		/// Prefixes the message with the short name between ■ marks and changes args in place:
		/// "Client connected." for pipe "Worker" becomes "■Worker■ Client connected.". Before
		/// Create the prefix is "■■ ". Nothing happens without a log handler.
		/// </summary>
		private void LogEvent(ThreadLogEventArgs args)
		{
			if( null != eventThreadLog )
			{
				string sAppend = string.Format("■{0}■ ", this.ShortName);
				string sMessage = sAppend + args.Message;
				args.Message = sMessage;
				eventThreadLog(this, args);
			}
		}
	}
}
