/*
 * Starts a RemoteServer on a free loopback port and uses raw TCP clients to check three things: a
 * wrong password closes the connection, the right one keeps it open, and close drops open clients
 * and refuses new ones.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;
using YACERuntime;

namespace YACE.Tests
{
    public class RemoteServerTests
    {
        // connects, sends the password line and reads: 0 when the server ends the connection, -1 when it stays open
        static int Login(int port, string password, TcpClient client = null)
        {
            // A fresh client is made when none is passed. The 300 ms timeout turns a silent open
            // connection into the IOException that yields -1.
            client = client ?? new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            client.ReceiveTimeout = 300;
            NetworkStream stream = client.GetStream();
            byte[] line = Encoding.ASCII.GetBytes(password + "\n");
            stream.Write(line, 0, line.Length);
            try { return stream.Read(new byte[1], 0, 1); }
            catch (IOException) { return -1; }
        }

        [Fact]
        public void OpensChecksPasswordAndCloses()
        {
            using (var machine = new TestMachine())
            using (var server = new RemoteServer(machine.Computer, machine.Clock, machine.Drive8, machine.Drive9))
            using (var client = new TcpClient())
            {
                int port = TestMachine.FreePort();
                Assert.True(server.open(port, "127.0.0.1", "secret", true, 4096, true));
                Assert.Equal(0, Login(port, "wrong"));
                Assert.Equal(-1, Login(port, "secret", client));
                server.close();
                // The longer timeout gives the server time to close; a read of 0 means the client
                // saw the connection end.
                client.ReceiveTimeout = 2000;
                Assert.Equal(0, client.GetStream().Read(new byte[1], 0, 1));
                Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, port));
            }
        }
    }
}
