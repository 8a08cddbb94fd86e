using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

/// <summary>
/// A client's connection to a server of the lobby protocol, framed as the servers frame their
/// messages: a 4-byte length, then the LobbyMessage bytes.
/// </summary>
public class LobbyConnection : TcpClient
{
    // Bytes arrived but not yet a whole message.
    private readonly List<byte> received = new List<byte>();

    public LobbyConnection(string ip, int port) : base(ip, port)
    {
    }

    public void Send(LobbyMessage message)
    {
        Write(GetStream(), message);
    }

    /// <summary>Writes one message in this framing to any stream, a server's own connections too.</summary>
    public static void Write(Stream stream, LobbyMessage message)
    {
        byte[] data = message.ToByteArray();
        stream.Write(BitConverter.GetBytes(data.Length));
        stream.Write(data);
    }

    /// <summary>The messages that have arrived whole; takes only what has arrived, so the frame never waits on the network.</summary>
    public List<LobbyMessage> Receive()
    {
        int available = Available;
        if (available > 0)
        {
            byte[] chunk = new byte[available];
            int read = GetStream().Read(chunk, 0, available);
            received.AddRange(new ArraySegment<byte>(chunk, 0, read));
        }
        List<LobbyMessage> messages = new List<LobbyMessage>();
        while (received.Count >= 4)
        {
            int length = BitConverter.ToInt32(received.GetRange(0, 4).ToArray(), 0);
            if (received.Count < 4 + length)
            {
                break;
            }
            byte[] data = received.GetRange(4, length).ToArray();
            received.RemoveRange(0, 4 + length);
            messages.Add((LobbyMessage)new LobbyMessage().LoadFromByteArray(data));
        }
        return messages;
    }
}
