/*
 * Runs a dedicated receiver thread that reads carriage-return-terminated text lines from either a
 * serial port or a USB session. It can replace their time with the PC clock, appends them to a log
 * file and raises events for recognized messages. Callers construct the object, call Start, then
 * use SetActiveOrInactive, StartLog and StopLog; each posts a request through shared fields and
 * lowLevelEvent and blocks until the receiver thread sets highLevelEvent. Data and disconnect
 * callbacks only signal events, so all port and file work happens on the receiver thread.
 * AbortAsync or Dispose stops the thread and closes the wait handles.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Text;
using System.Threading;
using Zennetia.Usb;

namespace Zennetia.Tdc
{
	public class LiveUplinkCommunication : IDisposable
	{
		/// <summary>
		/// Request kinds passed from the public synchronous methods to the receiver thread; None
		/// means no request is pending.
		/// </summary>
		private enum ActionType
		{
			None,
			StartLog,
			StopLog,
			ChangeActiveStatus
		}

		/// <summary>
		/// Selecting this port name makes MainProc use the USB session or look up the cable's
		/// virtual serial port, instead of opening a named port.
		/// </summary>
		public const string TSC5A_PORT_NAME = "TSC-5A USB Cable";

		/// <summary>
		/// Set by AbortAsync and polled by the receiver loop and the event helpers, which post
		/// nothing once it is true.
		/// </summary>
		private volatile bool aborted;

		/// <summary>
		/// Prevents closing the wait handles twice; read and written only under
		/// synchronousFunctionLockObject.
		/// </summary>
		private bool eventsClosedFlag;

		/// <summary>
		/// Manual reset, so once set it stays signaled for the receiver loop and for any caller
		/// blocked in a synchronous method.
		/// </summary>
		private ManualResetEvent abortedEvent;

		/// <summary>
		/// Set by the receiver thread after it finishes a request, releasing the waiting caller.
		/// </summary>
		private AutoResetEvent highLevelEvent;

		/// <summary>
		/// Set by a synchronous method to wake the receiver thread for pendingAction.
		/// </summary>
		private AutoResetEvent lowLevelEvent;

		/// <summary>
		/// Auto reset, so several arrivals before the receiver wakes collapse into one wake-up;
		/// this is why the data case drains every complete line.
		/// </summary>
		private AutoResetEvent dataAvailableEvent;

		/// <summary>
		/// Set on a USB surprise disconnect and also handed to the serial port watcher.
		/// </summary>
		private AutoResetEvent disconnectEvent;

		/// <summary>
		/// Serializes the synchronous methods so only one request is in flight, because
		/// pendingAction and its parameters are single shared fields.
		/// </summary>
		private object synchronousFunctionLockObject;

		private LiveUplinkCommunication.ActionType pendingAction;

		/// <summary>
		/// Reset to false before each request is handled and read by the caller after
		/// highLevelEvent.
		/// </summary>
		private bool requestSuccesful;

		/// <summary>
		/// Requested link state; the actual state is the local linkActive in MainProc.
		/// </summary>
		private bool activeStatus;

		private string logFile;

		private bool appendToFile;

		/// <summary>
		/// Circular buffer for USB bytes, allocated at the start of MainProc. writePointer is
		/// advanced by the USB callback and readPointer by the receiver thread; equal pointers mean
		/// there are no unread bytes.
		/// </summary>
		private byte[] dataBuffer;

		private const int SIZE_OF_CIRCULAR_BUFFER = 10000;

		private int readPointer;

		private int writePointer;

		private string selectedPort;

		private ISynchronizeInvoke sync;

		private Thread receiverThread;

		private UplinkMessageSetFormat messageFormat;

		/// <summary>
		/// Reset on each activation, so the first recognized message afterwards raises
		/// HandleUplinkConnected again.
		/// </summary>
		private volatile bool reportedUplinkConnected;

		private volatile bool usePcTime;

		public LiveUplinkReceiverConnected HandleUplinkConnected;

		public LiveUplinkReceiverPortError HandlePortOpenError;

		public LiveUplinkReceiverPortError HandlePortReadError;

		public LiveUplinkReceiverLogStatus HandleLogOpened;

		public LiveUplinkReceiverLogStatus HandleLogClosed;

		public LiveUplinkReceiverLogStatus HandleLogError;

		public LiveUplinkReceiverRawMessageReceived HandleMessageReceived;

		/// <summary>
		/// Posted through sync, while HandleMessageReceived runs directly on the receiver thread.
		/// </summary>
		public LiveUplinkReceiverRawMessageReceived HandleMessageReceivedSynchronized;

		public LiveUplinkReceiverUsePcTimeChanged HandleUsePcTimeChanged;

		public string SelectedPort
		{
			get
			{
				return this.selectedPort;
			}
		}

		/// <summary>
		/// Reports none until a message has been recognized since the last activation; after that,
		/// it reports the format flags accumulated with |= over all messages so far.
		/// </summary>
		public UplinkMessageSetFormat DetectedMessageFormat
		{
			get
			{
				UplinkMessageSetFormat result;
				if (!this.reportedUplinkConnected)
				{
					result = UplinkMessageSetFormat.none;
				}
				else
				{
					result = this.messageFormat;
				}
				return result;
			}
		}

		/// <summary>
		/// True when the USB layer reports the cable, or when any WMI serial port has a PNPDeviceID
		/// starting with the cable's vendor and product prefix; any exception during the query
		/// yields false.
		/// </summary>
		public static bool IsTSC5AConnected
		{
			get
			{
				bool result;
				if (UsbSession.IsTSC5AConnected)
				{
					result = true;
				}
				else
				{
					try
					{
						string arg = string.Format(CultureInfo.InvariantCulture, "USB\\VID_{0}&PID_{1}", new object[]
						{
							"1d97",
							"0005"
						});
						ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_SerialPort");
						foreach (ManagementObject current in managementObjectSearcher.Get())
						{
							string a = current.GetPropertyValue("PNPDeviceID").ToString();
							if (a.StartsWith(arg, StringComparison.OrdinalIgnoreCase))
							{
								result = true;
								return result;
							}
						}
					}
					catch (Exception)
					{
					}
					result = false;
				}
				return result;
			}
		}

		public bool UsePcTime
		{
			get
			{
				return this.usePcTime;
			}
			// The change event is raised only when the value actually changes; the receiver thread
			// reads the new value on the next line.
			set
			{
				if (this.usePcTime != value)
				{
					this.usePcTime = value;
					this.OnUsePcTimeChanged();
				}
			}
		}

		/// <summary>
		/// Builds the thread without starting it and creates every wait handle unsignaled. If sync
		/// is null, BeginInvoke throws NullReferenceException in the helpers, which is caught, so
		/// posted events are dropped.
		/// </summary>
		public LiveUplinkCommunication(ISynchronizeInvoke sync, string port)
		{
			this.sync = sync;
			this.selectedPort = port;
			this.CreateThread();
			this.aborted = false;
			this.synchronousFunctionLockObject = new object();
			this.abortedEvent = new ManualResetEvent(false);
			this.highLevelEvent = new AutoResetEvent(false);
			this.lowLevelEvent = new AutoResetEvent(false);
			this.dataAvailableEvent = new AutoResetEvent(false);
			this.disconnectEvent = new AutoResetEvent(false);
			this.messageFormat = UplinkMessageSetFormat.none;
		}

		private void CreateThread()
		{
			this.receiverThread = new Thread(new ThreadStart(this.MainProc));
			this.receiverThread.Name = "TSUR Receiver";
			// A foreground thread, so the process cannot exit until the thread ends through
			// AbortAsync or Dispose.
			this.receiverThread.IsBackground = false;
		}

		public void Start()
		{
			// Running is zero, so this throws once the Unstarted flag is cleared, meaning Start
			// was already called.
			if ((this.receiverThread.ThreadState & ThreadState.Unstarted) == ThreadState.Running)
			{
				throw new InvalidOperationException();
			}
			this.receiverThread.Start();
		}

		/// <summary>
		/// Called only on the receiver thread after dataBuffer exists, because BytesReceived writes
		/// into that buffer.
		/// </summary>
		private UsbSession CreateUsbSession()
		{
			UsbSession usbSession = new UsbSession("0005", 9600);
			usbSession.BytesReceived += new SiLabsUSB.BytesReceivedHandler(this.usbSession_BytesReceived);
			usbSession.SurpriseDisconnect += new SiLabsUSB.DeviceChangedHandler(this.usbSession_SurpriseDisconnect);
			return usbSession;
		}

		/// <summary>
		/// Receiver loop. An empty serialPortName means USB session mode for the whole run;
		/// otherwise a SerialPort is used. Nothing is opened until a ChangeActiveStatus request
		/// activates the link.
		/// </summary>
		private void MainProc()
		{
			this.dataBuffer = new byte[10000];
			this.readPointer = 0;
			this.writePointer = 0;
			bool linkActive = false;
			UsbSession tsc5aUsbSession = null;
			SerialPort serialPort = null;
			SerialPortWatcher serialPortWatcher = null;
			string serialPortName = string.Empty;
			// For the cable name without a direct USB session, the cable's virtual serial port is
			// searched for, and the last match wins. If nothing matches, the query fails, or a USB
			// session is reported, the name stays empty and USB session mode is used.
			if (this.selectedPort == "TSC-5A USB Cable" && !UsbSession.IsTSC5AConnected)
			{
				try
				{
					string deviceIdPrefix = string.Format(CultureInfo.InvariantCulture, "USB\\VID_{0}&PID_{1}", "1d97", "0005");
					ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_SerialPort");
					foreach (ManagementObject port in managementObjectSearcher.Get())
					{
						string pnpDeviceId = port.GetPropertyValue("PNPDeviceID").ToString();
						if (pnpDeviceId.StartsWith(deviceIdPrefix, StringComparison.OrdinalIgnoreCase))
						{
							serialPortName = port.GetPropertyValue("DeviceID").ToString();
						}
					}
				}
				catch (Exception)
				{
				}
			}
			else if (this.selectedPort != "TSC-5A USB Cable")
			{
				serialPortName = this.selectedPort;
			}
			if (serialPortName.Length > 0)
			{
				// 9600 baud, 8 data bits, no parity, one stop bit; the port is created here but
				// opened only on activation.
				serialPort = new SerialPort(serialPortName, 9600, Parity.None, 8, StopBits.One);
				serialPort.Handshake = Handshake.None;
				serialPort.RtsEnable = true;
				serialPort.DataReceived += new SerialDataReceivedEventHandler(this.serialPort_DataReceived);
				// With a zero timeout, SerialPort.ReadLine throws TimeoutException at once when no
				// full line is buffered; ReadLine below turns this into an empty string that ends
				// the drain loop.
				serialPort.ReadTimeout = 0;
				// The CR terminator matches the byte 13 that the USB path scans for.
				serialPort.NewLine = "\r";
				serialPortWatcher = new SerialPortWatcher(this.disconnectEvent);
			}
			StreamWriter streamWriter = null;
			// WaitAny returns the lowest signaled index, so abort comes before requests, requests
			// before data, and data before disconnect. Index 0 has no case; the loop condition
			// sees aborted and exits.
			WaitHandle[] waitHandles = new WaitHandle[]
			{
				this.abortedEvent,
				this.lowLevelEvent,
				this.dataAvailableEvent,
				this.disconnectEvent
			};
			while (!this.aborted)
			{
				switch (WaitHandle.WaitAny(waitHandles))
				{
				case 1:
					// Stays false if the handler throws, and the blocked caller returns this
					// value.
					this.requestSuccesful = false;
					switch (this.pendingAction)
					{
					case LiveUplinkCommunication.ActionType.ChangeActiveStatus:
						try
						{
							// Already being in the requested state counts as success, and the port
							// is not touched.
							if (this.activeStatus != linkActive)
							{
								if (this.activeStatus)
								{
									if (serialPortName.Length == 0)
									{
										if (tsc5aUsbSession == null)
										{
											tsc5aUsbSession = this.CreateUsbSession();
										}
									}
									else if (!serialPort.IsOpen)
									{
										serialPort.Open();
									}
									linkActive = true;
									this.requestSuccesful = true;
									this.reportedUplinkConnected = false;
								}
								else
								{
									linkActive = false;
									if (serialPortName.Length == 0)
									{
										if (tsc5aUsbSession != null)
										{
											tsc5aUsbSession.Dispose();
											tsc5aUsbSession = null;
										}
									}
									else if (serialPort.IsOpen)
									{
										serialPort.Close();
									}
									this.requestSuccesful = true;
								}
							}
							else
							{
								this.requestSuccesful = true;
							}
						}
						catch (Exception)
						{
							// Open failures leave linkActive false, because it is set only after
							// the open succeeds, and requestSuccesful stays false.
							this.OnPortOpenError(this.selectedPort);
						}
						break;
					case LiveUplinkCommunication.ActionType.StartLog:
						try
						{
							// An open log is closed first, so a second StartLog switches to the
							// new file.
							if (streamWriter != null)
							{
								streamWriter.Close();
								streamWriter = null;
							}
							FileMode mode = FileMode.Create;
							if (this.appendToFile)
							{
								mode = FileMode.Append;
							}
							// FileShare.Read lets other programs read the log while it is written;
							// AutoFlush pushes each line to the file immediately.
							FileStream stream = new FileStream(this.logFile, mode, FileAccess.Write, FileShare.Read);
							streamWriter = new StreamWriter(stream)
							{
								AutoFlush = true
							};
							this.OnLogOpened();
							this.requestSuccesful = true;
						}
						catch
						{
							// On failure the writer is dropped and LogError is raised; the request
							// reports false.
							if (streamWriter != null)
							{
								try
								{
									streamWriter.Close();
								}
								catch (Exception)
								{
								}
							}
							streamWriter = null;
							this.OnLogError();
						}
						break;
					case LiveUplinkCommunication.ActionType.StopLog:
						// Succeeds even when no log is open; LogClosed is raised only when one was
						// open.
						if (streamWriter != null)
						{
							try
							{
								streamWriter.Close();
							}
							catch (Exception)
							{
							}
							streamWriter = null;
							this.OnLogClosed();
						}
						this.requestSuccesful = true;
						break;
					}
					// Clearing the request before setting highLevelEvent lets the caller return
					// and the next request reuse the fields.
					this.pendingAction = LiveUplinkCommunication.ActionType.None;
					this.highLevelEvent.Set();
					break;
				case 2:
				{
					// Keeps reading lines while the link is active and stops at the first empty
					// string, which means no complete line is left or the serial read returned
					// nothing. While inactive, the wake-up is consumed without reading.
					while (linkActive && !this.aborted)
					{
						string line;
						if (serialPortName.Length == 0)
						{
							line = string.Empty;
							StringBuilder stringBuilder = new StringBuilder(this.dataBuffer.Length);
							// Scans from readPointer up to writePointer for CR (13). Without a CR
							// the line stays empty and readPointer is unchanged, so a partial
							// message is kept for later. Each byte becomes one char.
							for (int i = 0; i < this.dataBuffer.Length; i++)
							{
								// Wraps the index at most once; for example, readPointer 9998 and
								// i 5 give 10003 - 10000 = 3.
								int bufferIndex = this.readPointer + i;
								if (bufferIndex >= this.dataBuffer.Length)
								{
									bufferIndex -= this.dataBuffer.Length;
								}
								if (bufferIndex == this.writePointer)
								{
									break;
								}
								if (this.dataBuffer[bufferIndex] == 13)
								{
									line = stringBuilder.ToString();
									// Moves past the CR with wrap-around; for example, a CR at
									// 9999 sets readPointer to 0.
									this.readPointer = (bufferIndex + 1) % this.dataBuffer.Length;
									break;
								}
								stringBuilder.Append((char)this.dataBuffer[bufferIndex]);
							}
						}
						else
						{
							line = this.ReadLine(serialPort);
						}
						if (line.Length != 0)
						{
							UplinkMessageSetFormat uplinkMessageSetFormat = UplinkMessageSet.DetermineFormat(line);
							// PC time replacement applies only to the two tsur400 formats; other
							// lines pass through unchanged.
							if (this.usePcTime && (uplinkMessageSetFormat == UplinkMessageSetFormat.tsur400Normal || uplinkMessageSetFormat == UplinkMessageSetFormat.tsur400Diag))
							{
								line = UplinkMessageSet.ReplaceTsur400TimeWithPCTime(line, uplinkMessageSetFormat);
							}
							if (streamWriter != null)
							{
								try
								{
									// The stripped CR is added back so the log keeps the line
									// separation.
									streamWriter.Write(line + "\r");
								}
								catch (Exception)
								{
									// A write failure closes and drops the log and raises
									// LogError; reception continues without logging.
									try
									{
										streamWriter.Close();
									}
									catch (Exception)
									{
									}
									streamWriter = null;
									this.OnLogError();
								}
							}
							// Unrecognized lines are still logged, but raise no events.
							if (uplinkMessageSetFormat != UplinkMessageSetFormat.none)
							{
								this.messageFormat |= uplinkMessageSetFormat;
								if (!this.reportedUplinkConnected)
								{
									this.reportedUplinkConnected = true;
									this.OnUplinkConnected(this.selectedPort);
								}
								this.OnRawMessageReceived(line, uplinkMessageSetFormat);
							}
						}
						else
						{
							break;
						}
					}
					break;
				}
				case 3:
					// In USB mode any disconnect notice ends the link. In serial mode the link
					// ends only if it is active and the port name has disappeared from the system
					// list, so other device changes are ignored.
					if (serialPortName.Length == 0)
					{
						linkActive = false;
						if (tsc5aUsbSession != null)
						{
							tsc5aUsbSession.Dispose();
							tsc5aUsbSession = null;
						}
						this.OnPortReadError(this.selectedPort);
					}
					else if (linkActive && Array.IndexOf<string>(SerialPort.GetPortNames(), serialPortName) < 0)
					{
						linkActive = false;
						try
						{
							if (serialPort.IsOpen)
							{
								serialPort.Close();
							}
						}
						catch (Exception)
						{
						}
						this.OnPortReadError(this.selectedPort);
					}
					break;
				}
			}
			// After abort, releases the watcher, then the session or port, then the log; close
			// errors are ignored.
			if (serialPortWatcher != null)
			{
				serialPortWatcher.Dispose();
				serialPortWatcher = null;
			}
			if (serialPortName.Length == 0)
			{
				if (tsc5aUsbSession != null)
				{
					tsc5aUsbSession.Dispose();
					tsc5aUsbSession = null;
				}
			}
			else
			{
				try
				{
					if (serialPort.IsOpen)
					{
						serialPort.Close();
					}
				}
				catch (Exception)
				{
				}
				serialPort = null;
			}
			if (streamWriter != null)
			{
				try
				{
					streamWriter.Close();
				}
				catch (Exception)
				{
				}
				streamWriter = null;
			}
		}

		/// <summary>
		/// Copies each chunk into the circular buffer in at most two parts. For example,
		/// writePointer 9990 with 25 bytes puts 10 bytes at 9990..9999 and 15 at 0..14, and
		/// writePointer becomes 10015 % 10000 = 15.
		/// </summary>
		private void usbSession_BytesReceived(SiLabsUSB.BytesReceivedEventArgs args)
		{
			int firstPartLength;
			if (this.dataBuffer.Length >= this.writePointer + args.ReceivedBytes.Length)
			{
				firstPartLength = args.ReceivedBytes.Length;
			}
			else
			{
				firstPartLength = this.dataBuffer.Length - this.writePointer;
			}
			Array.Copy(args.ReceivedBytes, 0, this.dataBuffer, this.writePointer, firstPartLength);
			if (firstPartLength < args.ReceivedBytes.Length)
			{
				Array.Copy(args.ReceivedBytes, firstPartLength, this.dataBuffer, 0, args.ReceivedBytes.Length - firstPartLength);
			}
			this.writePointer = (this.writePointer + args.ReceivedBytes.Length) % this.dataBuffer.Length;
			this.dataAvailableEvent.Set();
		}

		/// <summary>
		/// Only signals; the disconnect is handled on the receiver thread in case 3.
		/// </summary>
		private void usbSession_SurpriseDisconnect(object sender)
		{
			this.disconnectEvent.Set();
		}

		/// <summary>
		/// Only signals; the receiver thread does the reading.
		/// </summary>
		private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			this.dataAvailableEvent.Set();
		}

		/// <summary>
		/// Returns an empty string when the port is closed, no full line is buffered or a read
		/// fails. The three listed read failures also raise HandlePortReadError.
		/// </summary>
		private string ReadLine(SerialPort serialPort)
		{
			string result = string.Empty;
			if (serialPort.IsOpen)
			{
				try
				{
					result = serialPort.ReadLine();
				}
				catch (TimeoutException)
				{
				}
				catch (UnauthorizedAccessException)
				{
					this.OnPortReadError(this.selectedPort);
				}
				catch (InvalidOperationException)
				{
					this.OnPortReadError(this.selectedPort);
				}
				catch (IOException)
				{
					this.OnPortReadError(this.selectedPort);
				}
			}
			return result;
		}

		/// <summary>
		/// Posts the synchronized handler first and then runs the direct one on this thread, so the
		/// direct handler may finish before the posted one runs.
		/// </summary>
		private void OnRawMessageReceived(string message, UplinkMessageSetFormat format)
		{
			this.OnRawMessageReceivedSynchronized(message, format);
			this.OnRawMessageReceivedNoSync(message, format);
		}

		/// <summary>
		/// Posts through BeginInvoke without waiting. InvalidOperationException and
		/// NullReferenceException from posting are ignored, and nothing is posted after abort; the
		/// other On helpers follow the same pattern.
		/// </summary>
		private void OnRawMessageReceivedSynchronized(string message, UplinkMessageSetFormat format)
		{
			if (this.HandleMessageReceivedSynchronized != null)
			{
				try
				{
					if (!this.aborted)
					{
						this.sync.BeginInvoke(this.HandleMessageReceivedSynchronized, new object[]
						{
							this,
							message,
							format
						});
					}
				}
				catch (InvalidOperationException)
				{
				}
				catch (NullReferenceException)
				{
				}
			}
		}

		/// <summary>
		/// Runs on the receiver thread, so a slow handler delays reading further lines.
		/// </summary>
		private void OnRawMessageReceivedNoSync(string message, UplinkMessageSetFormat format)
		{
			if (this.HandleMessageReceived != null)
			{
				try
				{
					if (!this.aborted)
					{
						this.HandleMessageReceived(this, message, format);
					}
				}
				catch (InvalidOperationException)
				{
				}
				catch (NullReferenceException)
				{
				}
			}
		}

		/// <summary>
		/// Passes the format flags accumulated at the time of posting.
		/// </summary>
		private void OnUplinkConnected(string portName)
		{
			if (this.HandleUplinkConnected != null)
			{
				try
				{
					if (!this.aborted)
					{
						this.sync.BeginInvoke(this.HandleUplinkConnected, new object[]
						{
							this,
							portName,
							this.messageFormat
						});
					}
				}
				catch (InvalidOperationException)
				{
				}
				catch (NullReferenceException)
				{
				}
			}
		}

		private void OnLogOpened()
		{
			this.OnLogStatus(this.HandleLogOpened);
		}

		private void OnLogClosed()
		{
			this.OnLogStatus(this.HandleLogClosed);
		}

		private void OnLogError()
		{
			this.OnLogStatus(this.HandleLogError);
		}

		/// <summary>
		/// Shared by the three log notifications; each handler receives only the sender.
		/// </summary>
		private void OnLogStatus(LiveUplinkReceiverLogStatus logStatusDelegate)
		{
			if (logStatusDelegate != null)
			{
				try
				{
					if (!this.aborted)
					{
						this.sync.BeginInvoke(logStatusDelegate, new object[]
						{
							this
						});
					}
				}
				catch (InvalidOperationException)
				{
				}
				catch (NullReferenceException)
				{
				}
			}
		}

		private void OnPortOpenError(string portName)
		{
			if (this.HandlePortOpenError != null)
			{
				try
				{
					if (!this.aborted)
					{
						this.sync.BeginInvoke(this.HandlePortOpenError, new object[]
						{
							this,
							portName
						});
					}
				}
				catch (InvalidOperationException)
				{
				}
				catch (NullReferenceException)
				{
				}
			}
		}

		private void OnPortReadError(string portName)
		{
			if (this.HandlePortReadError != null)
			{
				try
				{
					if (!this.aborted)
					{
						this.sync.BeginInvoke(this.HandlePortReadError, new object[]
						{
							this,
							portName
						});
					}
				}
				catch (InvalidOperationException)
				{
				}
				catch (NullReferenceException)
				{
				}
			}
		}

		/// <summary>
		/// Posted from whichever thread set UsePcTime.
		/// </summary>
		private void OnUsePcTimeChanged()
		{
			if (this.HandleUsePcTimeChanged != null)
			{
				try
				{
					if (!this.aborted)
					{
						this.sync.BeginInvoke(this.HandleUsePcTimeChanged, new object[]
						{
							this
						});
					}
				}
				catch (InvalidOperationException)
				{
				}
				catch (NullReferenceException)
				{
				}
			}
		}

		/// <summary>
		/// Blocks until the receiver thread handles the request. Waiting also on abortedEvent
		/// releases the caller if an abort happens meanwhile, and then the current requestSuccesful
		/// is returned. It returns false at once after abort. It must not be called on the receiver
		/// thread, for example from HandleMessageReceived, because that thread would be waiting for
		/// itself.
		/// </summary>
		public bool StartLog(string logFile, bool appendToFile)
		{
			WaitHandle[] waitHandles = new WaitHandle[]
			{
				this.abortedEvent,
				this.highLevelEvent
			};
			bool result = false;
			lock (this.synchronousFunctionLockObject)
			{
				if (!this.aborted)
				{
					// Parameters are written before lowLevelEvent is set, so the receiver sees
					// them when it wakes.
					this.pendingAction = LiveUplinkCommunication.ActionType.StartLog;
					this.logFile = logFile;
					this.appendToFile = appendToFile;
					this.lowLevelEvent.Set();
					WaitHandle.WaitAny(waitHandles);
					result = this.requestSuccesful;
				}
			}
			return result;
		}

		public bool StopLog()
		{
			WaitHandle[] waitHandles = new WaitHandle[]
			{
				this.abortedEvent,
				this.highLevelEvent
			};
			bool result = false;
			lock (this.synchronousFunctionLockObject)
			{
				if (!this.aborted)
				{
					// Same handshake as StartLog, with no parameters.
					this.pendingAction = LiveUplinkCommunication.ActionType.StopLog;
					this.lowLevelEvent.Set();
					WaitHandle.WaitAny(waitHandles);
					result = this.requestSuccesful;
				}
			}
			return result;
		}

		/// <summary>
		/// True when the link is already in the requested state or the change succeeded; false when
		/// opening fails.
		/// </summary>
		public bool SetActiveOrInactive(bool activeStatus)
		{
			WaitHandle[] waitHandles = new WaitHandle[]
			{
				this.abortedEvent,
				this.highLevelEvent
			};
			bool result = false;
			lock (this.synchronousFunctionLockObject)
			{
				if (!this.aborted)
				{
					this.pendingAction = LiveUplinkCommunication.ActionType.ChangeActiveStatus;
					this.activeStatus = activeStatus;
					this.lowLevelEvent.Set();
					WaitHandle.WaitAny(waitHandles);
					result = this.requestSuccesful;
				}
			}
			return result;
		}

		/// <summary>
		/// Blocks until the receiver thread ends, if it was started, then closes the wait handles
		/// under the lock so no synchronous call is still waiting on them. Later calls do nothing.
		/// </summary>
		public void AbortAsync()
		{
			if (!this.aborted)
			{
				this.aborted = true;
				try
				{
					this.abortedEvent.Set();
				}
				catch (Exception)
				{
				}
				// A cleared Unstarted flag means Start was called, so there is a thread to join.
				if ((this.receiverThread.ThreadState & ThreadState.Unstarted) == 0)
				{
					this.receiverThread.Join();
				}
				lock (this.synchronousFunctionLockObject)
				{
					if (!this.eventsClosedFlag)
					{
						this.eventsClosedFlag = true;
						this.abortedEvent.Close();
						this.highLevelEvent.Close();
						this.lowLevelEvent.Close();
						this.dataAvailableEvent.Close();
						this.disconnectEvent.Close();
					}
				}
			}
		}

		/// <summary>
		/// Nothing happens when disposing is false.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.AbortAsync();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
		}
	}
}
