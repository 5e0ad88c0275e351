// Stand-in for Telepathy, the TCP transport that comes with Mirror: messages over TCP, each framed by
// its length (4 bytes, big-endian) so that one Send arrives as one Data message. What arrives, and each
// connection's start and end, waits in a thread-safe queue until GetNextMessage takes it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;

namespace Telepathy
{
    public enum EventType
    {
        Connected,
        Data,
        Disconnected
    }

    public struct Message
    {
        public readonly int connectionId;
        public readonly EventType eventType;
        public readonly byte[] data;

        public Message(int connectionId, EventType eventType, byte[] data)
        {
            this.connectionId = connectionId;
            this.eventType = eventType;
            this.data = data;
        }
    }

    public abstract class Common
    {
        // the largest message either side sends or takes; a larger one that arrives ends the connection
        public int MaxMessageSize = 16 * 1024;

        protected readonly ConcurrentQueue<Message> receiveQueue = new ConcurrentQueue<Message>();

        public bool GetNextMessage(out Message message)
        {
            return receiveQueue.TryDequeue(out message);
        }

        // writes one framed message; callers on several threads may send on one connection
        protected bool SendMessage(TcpClient connection, byte[] data)
        {
            if (data.Length > MaxMessageSize) return false;
            byte[] frame = new byte[4 + data.Length];
            frame[0] = (byte)(data.Length >> 24);
            frame[1] = (byte)(data.Length >> 16);
            frame[2] = (byte)(data.Length >> 8);
            frame[3] = (byte)data.Length;
            Buffer.BlockCopy(data, 0, frame, 4, data.Length);
            try
            {
                lock (connection) connection.GetStream().Write(frame, 0, frame.Length);
                return true;
            }
            catch (Exception)
            {
                connection.Close();
                return false;
            }
        }

        // queues Connected, then each message that arrives, then Disconnected when the connection ends
        protected void ReceiveLoop(int connectionId, TcpClient connection)
        {
            receiveQueue.Enqueue(new Message(connectionId, EventType.Connected, null));
            try
            {
                NetworkStream stream = connection.GetStream();
                byte[] header = new byte[4];
                while (ReadFully(stream, header))
                {
                    int size = header[0] << 24 | header[1] << 16 | header[2] << 8 | header[3];
                    if (size < 0 || size > MaxMessageSize) break;
                    byte[] data = new byte[size];
                    if (!ReadFully(stream, data)) break;
                    receiveQueue.Enqueue(new Message(connectionId, EventType.Data, data));
                }
            }
            catch (Exception)
            {
                // closed by either side
            }
            connection.Close();
            receiveQueue.Enqueue(new Message(connectionId, EventType.Disconnected, null));
        }

        static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) <= 0) return false;
            }
            return true;
        }
    }
}
