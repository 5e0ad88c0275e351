// Stand-in for Telepathy's Client (see Common.cs): connects in the background; Connecting holds from
// the call until the connection stands or fails, Connected while it stands.
using System;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Telepathy
{
    public class Client : Common
    {
        TcpClient connection;
        volatile bool connecting, connected;

        public bool Connecting => connecting;

        public bool Connected => connected;

        public void Connect(string ip, int port)
        {
            if (connecting || connected) return;
            connecting = true;
            var tcp = new TcpClient();
            connection = tcp;
            new Thread(() =>
            {
                try
                {
                    tcp.Connect(ip, port);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Telepathy client: " + ip + ":" + port + ": " + e.Message);
                    if (connection == tcp) connecting = false;
                    return;
                }
                connected = true;
                connecting = false;
                ReceiveLoop(0, tcp);
                if (connection == tcp) connected = false;
            }) { IsBackground = true }.Start();
        }

        public bool Send(byte[] data)
        {
            return connected && SendMessage(connection, data);
        }

        public void Disconnect()
        {
            connecting = false;
            connected = false;
            connection?.Close();
        }
    }
}
