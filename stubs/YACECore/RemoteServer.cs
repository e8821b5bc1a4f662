// Stand-in for the engine's TCP remote control server: listens, accepts clients and checks their password line; no commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace YACERuntime
{
    internal class CoreServer
    {
        public ulong Handle;
        readonly TcpListener m_listener;
        readonly string m_password;
        readonly int m_tcpBuffer;
        readonly bool m_tcpNoDelay;
        readonly List<TcpClient> m_clients = new List<TcpClient>();
        readonly Thread m_thread;

        public CoreServer(IPAddress address, int port, string password, int tcpBuffer, bool tcpNoDelay)
        {
            m_listener = new TcpListener(address, port);
            m_listener.Start();
            m_password = password ?? "";
            m_tcpBuffer = tcpBuffer;
            m_tcpNoDelay = tcpNoDelay;
            m_thread = new Thread(Accept) { IsBackground = true, Name = "YACE remote server" };
            m_thread.Start();
            Handle = Handles.Add(this);
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    client.NoDelay = m_tcpNoDelay;
                    if (m_tcpBuffer > 0) client.ReceiveBufferSize = client.SendBufferSize = m_tcpBuffer;
                    lock (m_clients) m_clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        // a client's first line is the password: a wrong one ends the connection, a right one keeps it open until the client leaves
        void Serve(TcpClient client)
        {
            try
            {
                var reader = new StreamReader(client.GetStream());
                if (reader.ReadLine() == m_password)
                    while (reader.ReadLine() != null) { }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            lock (m_clients) m_clients.Remove(client);
            client.Close();
        }

        public void Close()
        {
            m_listener.Stop();
            m_thread.Join();
            lock (m_clients) foreach (TcpClient client in m_clients) client.Close();
            Handles.Remove(Handle);
        }
    }

    internal static unsafe partial class NativeMethods
    {
        internal static ulong openServer(ulong hComputer, ulong hClock, ulong hDiscDrive1, ulong hDiscDrive2, string address, int port, string password, int autopause, int tcpBuffer, int tcpNoDelay)
        {
            if (!IPAddress.TryParse(address ?? "", out IPAddress ipAddress) || port < 0 || port > 0xFFFF) return 0;
            try
            {
                return new CoreServer(ipAddress, port, password, tcpBuffer, tcpNoDelay != 0).Handle;
            }
            catch (SocketException)
            {
                return 0;
            }
        }

        internal static void closeServer(ulong hServer)
        {
            CoreServer server = Handles.Get<CoreServer>(hServer);
            if (server != null) server.Close();
        }
    }
}
