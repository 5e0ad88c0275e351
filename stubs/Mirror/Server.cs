// Stand-in for Telepathy's Server (see Common.cs): listens on a port on every interface; each client
// that connects gets a connection id, which Send addresses.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Telepathy
{
    public class Server : Common
    {
        TcpListener listener;
        readonly ConcurrentDictionary<int, TcpClient> connections = new ConcurrentDictionary<int, TcpClient>();
        int lastConnectionId;

        public bool Active => listener != null;

        public bool Start(int port)
        {
            if (Active) return false;
            var started = new TcpListener(IPAddress.Any, port);
            started.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            try
            {
                // A port in use fails here with false; Telepathy binds on its listener thread, so
                // its Start returns true.
                started.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("Telepathy server: port " + port + ": " + e.Message);
                return false;
            }
            listener = started;
            new Thread(() => Accept(started)) { IsBackground = true }.Start();
            return true;
        }

        void Accept(TcpListener from)
        {
            try
            {
                while (true)
                {
                    TcpClient connection = from.AcceptTcpClient();
                    int id = Interlocked.Increment(ref lastConnectionId);
                    connections[id] = connection;
                    new Thread(() =>
                    {
                        ReceiveLoop(id, connection);
                        connections.TryRemove(id, out _);
                    }) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }

        public bool Send(int connectionId, byte[] data)
        {
            return connections.TryGetValue(connectionId, out TcpClient connection) && SendMessage(connection, data);
        }

        // stops listening and closes every connection
        public void Stop()
        {
            if (!Active) return;
            listener.Stop();
            listener = null;
            // Entries stay until each receive thread removes its own; Telepathy's Stop clears the
            // table at once.
            foreach (TcpClient connection in connections.Values) connection.Close();
        }
    }
}
