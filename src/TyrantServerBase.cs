using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.Concurrent;
using System.Text;
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System.Xml.Serialization;

public abstract class TyrantServer<I, O> : MonoBehaviour
	where I : TyrantMessage, new()
	where O : TyrantMessage, new()
{
	protected int port;

	public List<TyrantServerClient> clients;
	public List<TyrantServerClient> disconnectList;
	public TcpListener server;
	public ServerSettings serverSettings;
	private bool serverStarted;


	public List<TyrantServerClient> clientsToConnect;

	private AsyncCallback callbackRead;
	private AsyncCallback callbackWrite;
	private List<byte> byteList;

	private ConcurrentQueue<Tuple<TyrantServerClient, byte[]>>
		byteArrayQueue; //input in byte array form to be converted to messages later

	public int frame;
	public int countQueued; //debug

	protected MasterServerSettings masterServerSettings;
	protected EventLog networkingLog;
	
	// guards against a corrupt or malicious frame declaring a bogus payload length
	// (binary mode's prefix below is a raw 4-byte int32, not written by BinaryWriter's 7-bit
	// preceded length, so without a cap a single bad frame could either stall a
	// client's read loop forever or allocate gigabytes) - see BeginRead
	public const int MaxMessageBytes = 32 * 1024 * 1024;

	protected abstract void SetPort();
	protected abstract void OnIncomingMessage(TyrantServerClient c, I message);

	private void Awake()
	{
		GameTypeLibrary.UseDisk =
			false; //required for game type library so it can run outside of the data directory
		frame = 0;
		Application.targetFrameRate = 60;
		clients = new List<TyrantServerClient>();
		disconnectList = new List<TyrantServerClient>();
		clientsToConnect = new List<TyrantServerClient>();
		if (byteArrayQueue == null)
		{
			byteArrayQueue = new ConcurrentQueue<Tuple<TyrantServerClient, byte[]>>();
		}
	}


	private void Start()
	{
		// Start needs a "Settings" object with MasterServerSettings in the scene.
		masterServerSettings = GameObject.Find("Settings").GetComponent<MasterServerSettings>();
		serverSettings = masterServerSettings.serverSettings;
		if (serverSettings.networkingLogEnabled)
		{
			// in the Logs folder, beside the lobby servers' logs
			networkingLog = new EventLog(Path.Combine(Path.GetDirectoryName(Application.consoleLogPath), GetType().Name + "-networking.log"));
		}

		// Subclasses read serverSettings here, so this must run after it is assigned and before
		// the listener binds the port.
		SetPort();

		try
		{
			server = new TcpListener(IPAddress.Any, port);
			server.Start();
			StartListening();
			// Set only if the listener started. Otherwise FixedUpdate returns early every frame.
			serverStarted = true;
		}
		catch (Exception e)
		{
			Debug.Log("Socket error: " + e.Message);
		}
	}

	protected virtual void OnClientDisconnect(TyrantServerClient c)
	{
	}

	protected virtual bool OnClientConnect(TyrantServerClient c)
	{
		return true;
	}


	protected void StartListening()
	{
		server.BeginAcceptTcpClient(AcceptTcpClient, server);
	}

	protected void Broadcast(O message, TyrantServerClient client)
	{
		List<TyrantServerClient> list = new List<TyrantServerClient>();
		list.Add(client);

		Broadcast(message, list);
	}
	
	private void WriteString(O message, BinaryWriter writer)
	{
		writer.Write(message.ToXML());
	}
	
	private void WriteBytes(O message, BinaryWriter writer, TyrantServerClient client)
	{
		// the server is the single authority for outgoing message counters
		message.serverMessageCounter = client.serverMessageCounter;
		// Each message carries the value before the increment. The byte wraps, so 255 is sent and
		// the next message gets 0.
		client.serverMessageCounter++;
		if(client.serverMessageCounter <= 0)//handle wrap around
		{
			client.serverMessageCounter = 0;
		}

		byte[] data = message.ToByteArray();
		// Binary frame: a 4-byte length in BitConverter's machine byte order, then the payload.
		// BeginRead reads it back the same way.
		writer.Write(BitConverter.GetBytes(data.Length));

		writer.Write(data);
	}

	protected void Broadcast(O message, List<TyrantServerClient> clients)
	{
		foreach (TyrantServerClient client in clients)
		{
			if (client.tcp != null)
			{
				// The writer is not disposed, because disposing a BinaryWriter closes the client's
				// NetworkStream.
				BinaryWriter writer = new BinaryWriter(client.tcp.GetStream());
				try
				{
					// The counter advances only in binary mode.
					if (serverSettings.stringMessages)
					{
						WriteString(message, writer);
					}
					else
					{
						WriteBytes(message, writer, client);
					}
				}
				catch (Exception e)
				{
					// A failed write is logged and the remaining clients still receive the
					// message.
					Debug.Log("PROBLEM");
					Debug.Log("Write error - e:" + e.Message + " " + e.StackTrace + " to client " + client.clientName);
				}
				finally
				{
					writer.Flush();
				}
			}
		}
	}

	public void SendTo(O message, TyrantServerClient client)
	{
		LogNetworking("<send>", message, "</send>");
		Broadcast(message, client);
	}
	
	public void BroadcastToEveryone(O message)
	{
		LogNetworking("<send>", message, "</send>");
		Broadcast(message, clients);
	}
	
	private void LogNetworking(string open, TyrantMessage message, string close)
	{
		if (networkingLog != null && masterServerSettings.serverSettings.networkingLogEnabled)
		{
			networkingLog.Log(open + message.ToXML() + close);
		}
	}
    
	
	protected void AcceptTcpClient(IAsyncResult ar)
	{
		// one failed accept loses only that client: the server goes on listening for the next
		try
		{
			TyrantServerClient c = new TyrantServerClient(((TcpListener) ar.AsyncState).EndAcceptTcpClient(ar));

			Debug.Log("adding tsc to clientsToConnect " + c.tcp);
			// this runs on a pool thread while FixedUpdate takes the list's clients on the main thread
			lock (clientsToConnect) clientsToConnect.Add(c);
		}
		catch (SocketException e)
		{
			Debug.Log("accept error: " + e.Message);
		}

		// Called even after a failed accept, so listening continues.
		StartListening();
	}


	private I ReadBytes(BinaryReader reader)
	{
		int dataSize = BitConverter.ToInt32(reader.ReadBytes(4), 0);
		
		byte[] data = reader.ReadBytes(dataSize);
		return (I) new I().LoadFromByteArray(data);
	}

	private I ReadString(BinaryReader reader)
	{
		string xml = reader.ReadString();
		return (I) new I().LoadFromXML(xml);
	}
	
	private bool BeginRead(TyrantServerClient tsc)
	{
		// the whole 4-byte length prefix isn't necessarily delivered in one
		// read, or at all - reading it synchronously here could block
		// FixedUpdate's client pass on a slow/partial send from one client
		// while every other client waits behind it. a short wait for the prefix
		// to arrive costs less than desyncing the stream, so just hold off
		// until at least 4 bytes are readable and try again next frame
		if (tsc.tcp.Available < 4)
		{
			return true;
		}

		NetworkStream nStream = tsc.tcp.GetStream();
		
		byte[] prefixBytes = new byte[4];
		int prefixRead = 0;
		
		// string mode leaves its prefix in the stream, below
		while (prefixRead < 4 && !serverSettings.stringMessages)
		{
			int got = nStream.Read(prefixBytes, prefixRead, 4 - prefixRead);
			
			if (got <= 0)
			{
				return false;
			}
			
			prefixRead += got;
		}
		
		int dataSize = BitConverter.ToInt32(prefixBytes, 0);
		
		if (serverSettings.stringMessages)
		{
			// BinaryWriter.Write(string)'s 7-bit length, peeked from the 4 bytes there: the whole
			// frame, length too, is read as one message for ReadString (a length up to the cap takes 4 bytes at most)
			MemoryStream head = new MemoryStream(prefixBytes, 0, tsc.tcp.Client.Receive(prefixBytes, SocketFlags.Peek));
			// Peek leaves the prefix in the stream. For example, a 300-byte string has the prefix
			// bytes 0xAC 0x02, so Position is 2 and dataSize is 302.
			dataSize = new BinaryReader(head).Read7BitEncodedInt() + (int) head.Position;
		}
		
		// Zero, negative, or above 33,554,432 bytes drops the client.
		if (dataSize <= 0 || dataSize > MaxMessageBytes)
		{
			Debug.Log("dropping " + tsc.clientName + ": a message of " + dataSize + " bytes isn't one of ours");
			return false;
		}
		
		// Set before BeginRead so FixedUpdate neither starts a second read on this stream nor
		// peeks it.
		tsc.streamBeingReadFrom = true;
		
		Debug.Log("begin read of " + dataSize  + " size packet");
		StateObject so = new StateObject(dataSize);
		so.tsc = tsc;
		nStream.BeginRead(so.buffer, 0, so.bufferSize, OnReadComplete, so);
		return true;
	}

	private void OnReadComplete(IAsyncResult ar)
	{
		Debug.Log("read complete");
		try
		{
			StateObject so = (StateObject) ar.AsyncState;
			int bytesRead = so.tsc.tcp.GetStream().EndRead(ar);
			if (bytesRead == 0)
			{
				// the client closed mid-message: stop reading, and FixedUpdate's connection check drops it
				so.tsc.streamBeingReadFrom = false;
				return;
			}

			if (bytesRead > 0)
			{
				for (int i = 0; i < bytesRead; i++)
				{
					so.receivedBytes.Add(so.buffer[i]);
				}

				Debug.Log(so.receivedBytes.Count + " / " + so.fullPacketLength);
			}

			Debug.Log("testing if statement " + (so.receivedBytes.Count >= so.fullPacketLength) + " " +
			          so.receivedBytes.Count + " / " + so.fullPacketLength);

			if (so.receivedBytes.Count < so.fullPacketLength)
			{
				// For example, a 1300-byte message is read as 512, 512, then 276 bytes, so no
				// bytes of the next message are taken.
				int remainingBytes = so.fullPacketLength - so.receivedBytes.Count;
				int bufferSize = so.bufferSize;
				if (remainingBytes < bufferSize)
				{
					bufferSize = remainingBytes; //keep from over reading
				}

				Debug.Log("buffersize:" + bufferSize);
				so.buffer = new byte[bufferSize];
				so.tsc.tcp.GetStream().BeginRead(so.buffer, 0, bufferSize, OnReadComplete, so);
			}
			else
			{
				Debug.Log("fullMessage toArray");
				byte[] bytes = so.receivedBytes.ToArray();
				Debug.Log("adding to byte array queue");
				var messageTuple = Tuple.Create(so.tsc, bytes);
				if (messageTuple == null)
				{
					Debug.Log("messageTuple null");
				}

				byteArrayQueue.Enqueue(messageTuple);
				// The flag is cleared only after the message is queued, so the next read cannot
				// overtake it.
				so.tsc.streamBeingReadFrom = false;

				Debug.Log("added to byte array queue count: " + byteArrayQueue.Count + " on frame " + frame);
				countQueued = byteArrayQueue.Count;
			}
		}
		catch (Exception e)
		{
			Debug.Log("PROBLEM 2");
			Debug.Log(e);
			// the read is over: FixedUpdate checks the client again, dropping it if its connection failed
			((StateObject) ar.AsyncState).tsc.streamBeingReadFrom = false;
		}
	}

	public virtual void FixedUpdate()
	{
		// The frame counter restarts at 0 on overflow.
		frame++;
		if (frame < 0)
			frame = 0;

		if (!serverStarted)
		{
			Debug.Log("server isn't started...returning");
			return;
		}


		// held against AcceptTcpClient adding to the list on its pool thread
		lock (clientsToConnect)
		for (int i = clientsToConnect.Count - 1; i >= 0; i--)
		{
			TyrantServerClient c = clientsToConnect[i];
			if (c == null)
			{
				Debug.Log("c is null 1");
				break;
			}

			// a client the subclass turns away is closed, not served
			if (OnClientConnect(c))
				clients.Add(c);
			else
				c.tcp.Close();
			clientsToConnect.RemoveAt(i);
		}


		for (int i = clients.Count - 1; i >= 0; i--)
		{
			TyrantServerClient tyrantServerClient = clients[i];
			if (tyrantServerClient == null)
			{
				Debug.Log("c is null 2");
				break;
			}

			// IsConnected's blocking peek would wait forever if a pending read took the bytes it saw
			if (!tyrantServerClient.streamBeingReadFrom && !IsConnected(tyrantServerClient.tcp))
			{
				disconnectList.Add(tyrantServerClient);
				continue;
			}
			else
			{
				if (tyrantServerClient.tcp.GetStream().DataAvailable && !tyrantServerClient.streamBeingReadFrom)
				{
					bool keepGoing;
					try
					{
						keepGoing = BeginRead(tyrantServerClient);
					}
					catch (Exception e)
					{
						Debug.Log("read error from " + tyrantServerClient.clientName + ": " + e.Message);
						keepGoing = false;
					}

					if (!keepGoing)
					{
						disconnectList.Add(tyrantServerClient);
					}
				}
			}

			
			
			
		}

		if (byteArrayQueue.Count > 0)
		{
			// Drains the whole queue, including messages that arrive during the loop. Messages
			// from clients already in disconnectList are still dispatched this frame.
			while (byteArrayQueue.TryDequeue(out var messageTuple))
			{
				Debug.Log("byte array dequeued " + byteArrayQueue.Count);
				byte[] data = messageTuple.Item2;
				TyrantServerClient c = messageTuple.Item1;

				I message = new I();
				try
				{
					message = serverSettings.stringMessages ? ReadString(new BinaryReader(new MemoryStream(data))) : (I) message.LoadFromByteArray(data);
				}
				catch (Exception e)
				{
					Debug.Log("dropping " + c.clientName + ": unreadable " + data.Length + "-byte message (" + e.Message + ")");
					// an undeserializable frame means we've lost track of where this
					// stream is - drop the whole connection rather than kill the server
					if (!disconnectList.Contains(c))
					{
						disconnectList.Add(c);
					}
					continue;
				}

				LogNetworking("<process>", message, "</process>");
				try
				{
					OnIncomingMessage(c, message);
				}
				catch (Exception e)
				{
					// A handler exception is logged, the client stays connected, and the next
					// message is processed.
					Debug.LogException(e);
				}
			}
		}

		//handle disconnect
		for (int i = disconnectList.Count - 1; i >= 0; i--)
		{
			TyrantServerClient member = disconnectList[i];
			// OnClientDisconnect runs last, when the client is already closed and removed from
			// clients.
			member.tcp.Close();
			clients.Remove(disconnectList[i]);
			disconnectList.RemoveAt(i);
			OnClientDisconnect(member);
		}
	}


	protected bool IsConnected(TcpClient c)
	{
		try
		{
			if (c != null && c.Client != null && c.Client.Connected)
			{
				// A zero-wait poll reports readable both when data waits and when the peer has
				// closed. A 0-byte peek means it closed.
				if (c.Client.Poll(0, SelectMode.SelectRead))
				{
					return (c.Client.Receive(new byte[1], SocketFlags.Peek) != 0);
				}

				return true;
			}
			else
			{
				return false;
			}
		}
		catch
		{
			return false;
		}
	}
}

public class TyrantServerClient : TyrantSerializable
{
	public TcpClient tcp;
	/// <summary>
	/// Written from both pool threads and the main thread; true while an async read is in flight.
	/// </summary>
	public bool streamBeingReadFrom;
	public bool isLobby;
	public string clientName;
	public int playerId;
	// server-authored outgoing message counter for this client - see
	// TyrantServer<I, O>.WriteBytes
	public byte serverMessageCounter;

	public TyrantServerClient(TcpClient clientSocket)
	{
		clientName = "Guest";
		streamBeingReadFrom = false;
		tcp = clientSocket;
	}
}

public class StateObject
{
	public TyrantServerClient tsc;

	public const int BufferSize = 512; // Size of receive buffer.  
	public int bufferSize;
	public byte[] buffer = new byte[BufferSize]; // Receive buffer. 
	public List<byte> receivedBytes = new List<byte>(); // Received data.
	public StringBuilder sb = new StringBuilder(); // Received data string. 
	public int fullPacketLength;

	/// <summary>
	/// A message shorter than 512 bytes gets a buffer of exactly its length. For example, a
	/// 100-byte message gets a 100-byte buffer.
	/// </summary>
	public StateObject(int packetLength)
	{
		fullPacketLength = packetLength;
		bufferSize = BufferSize;
		if (packetLength < BufferSize)
		{
			bufferSize = packetLength;
			buffer = new byte[packetLength];
		}
	}
}
