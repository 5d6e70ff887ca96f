using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Asks a time server for the current time (SNTP, RFC 4330), away from the main thread: the answer, or the failure,
/// comes back on the thread that asked the server.
/// </summary>
public static class NTPTime
{
	#region Constants

	private const string DEBUG_TAG = "NTPTime";
	// The time server to ask: a setting (the NTP_SERVER environment variable), this machine unless it is set.
	private static readonly string NTP_SERVER = System.Environment.GetEnvironmentVariable("NTP_SERVER") ?? "localhost";
	private const int NTP_PORT = 123;
	private const int NTP_PACKET_SIZE = 48;
	private const byte NTP_CLIENT_REQUEST = 0x1B; // Leap indicator 0, version 3, mode 3 (client)
	private const int TRANSMIT_TIMESTAMP_OFFSET = 40;
	private const float DEFAULT_TIMEOUT = 5f;

	private static readonly DateTime NTP_EPOCH = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	#endregion

	#region Methods

	/// <summary>
	/// Requests the time; onResponseReceived gets it in UTC. A timeout of 0 waits the default time.
	/// </summary>
	public static void RequestInternetTime(Action<DateTime> onResponseReceived, Action onFailure, float timeout)
	{
		int timeoutMilliseconds = (int)((timeout > 0f ? timeout : DEFAULT_TIMEOUT) * 1000f);

		Thread thread = new Thread(() => Request(onResponseReceived, onFailure, timeoutMilliseconds));
		thread.IsBackground = true;
		thread.Start();
	}

	private static void Request(Action<DateTime> onResponseReceived, Action onFailure, int timeoutMilliseconds)
	{
		DateTime time;

		try
		{
			time = GetTime(timeoutMilliseconds);
		}
		catch (Exception e)
		{
			Debudge.LogWarning(DEBUG_TAG, "No time from " + NTP_SERVER + ": " + e.Message);

			if (onFailure != null)
			{
				onFailure();
			}
			return;
		}

		if (onResponseReceived != null)
		{
			onResponseReceived(time);
		}
	}

	private static DateTime GetTime(int timeoutMilliseconds)
	{
		byte[] data = new byte[NTP_PACKET_SIZE];
		data[0] = NTP_CLIENT_REQUEST;

		IPAddress[] addresses = Dns.GetHostAddresses(NTP_SERVER);
		IPEndPoint endPoint = new IPEndPoint(addresses[0], NTP_PORT);

		using (Socket socket = new Socket(endPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
		{
			socket.SendTimeout = timeoutMilliseconds;
			socket.ReceiveTimeout = timeoutMilliseconds;
			socket.Connect(endPoint);
			socket.Send(data);

			if (socket.Receive(data) < NTP_PACKET_SIZE)
			{
				throw new InvalidOperationException("short answer");
			}
		}

		// Transmit timestamp: seconds and fraction of a second since 1900, big-endian
		ulong seconds = ReadBigEndian(data, TRANSMIT_TIMESTAMP_OFFSET);
		ulong fraction = ReadBigEndian(data, TRANSMIT_TIMESTAMP_OFFSET + 4);
		ulong milliseconds = seconds * 1000UL + fraction * 1000UL / 0x100000000UL;

		return NTP_EPOCH.AddMilliseconds(milliseconds);
	}

	private static ulong ReadBigEndian(byte[] data, int offset)
	{
		return (ulong)data[offset] << 24 | (ulong)data[offset + 1] << 16 | (ulong)data[offset + 2] << 8 | data[offset + 3];
	}

	#endregion
}
