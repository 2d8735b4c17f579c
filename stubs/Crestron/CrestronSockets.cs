// Stand-in for the UDP server of the Crestron SIMPL# SDK (no package of it is served): only the
// members that SimplSharpTools calls, sending and receiving real UDP datagrams.
// Setting: when MULTICAST_ADDRESS is set, a datagram meant for a multicast group goes to that
// address instead, on the same port, so that runs and tests stay on this machine.
using System;
using System.Net.Sockets;
using System.Threading;
using Crestron.SimplSharp;

namespace Crestron.SimplSharp.CrestronSockets
{
    public enum SocketErrorCodes
    {
        SOCKET_OK,
        SOCKET_OPERATION_PENDING,
        SOCKET_BIND_FAILED
    }

    public delegate void UDPServerReceiveDataCallback(UDPServer server, int numberOfBytesReceived);

    public class UDPServer : IDisposable
    {
        private UdpClient client;
        private volatile bool disposed;

        public byte[] IncomingDataBuffer { get; private set; }

        public UDPServer()
        {
        }

        /// <summary>
        /// Binds a UDP socket on address and localPort. remotePort names the port that replies come
        /// from; receiving does not depend on it.
        /// </summary>
        public SocketErrorCodes EnableUDPServer(string address, int localPort, int remotePort)
        {
            try
            {
                client = new UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(address), localPort));
            }
            catch (SocketException)
            {
                return SocketErrorCodes.SOCKET_BIND_FAILED;
            }
            return SocketErrorCodes.SOCKET_OK;
        }

        /// <summary>
        /// Receives one datagram: when it arrives, IncomingDataBuffer holds it and callback is
        /// called with its length.
        /// </summary>
        public SocketErrorCodes ReceiveDataAsync(UDPServerReceiveDataCallback callback)
        {
            // A thread of its own, so the callback waits neither for the caller nor for a pool thread.
            new Thread(() =>
            {
                System.Net.IPEndPoint sender = null;
                byte[] received;
                try
                {
                    received = client.Receive(ref sender);
                }
                catch (Exception) when (disposed)
                {
                    return;
                }
                // Disposing ends a waiting receive, with no datagram to hand on.
                if (disposed)
                    return;
                IncomingDataBuffer = received;
                callback(this, received.Length);
            }) { IsBackground = true }.Start();
            return SocketErrorCodes.SOCKET_OPERATION_PENDING;
        }

        public void SendData(byte[] data, int length, IPEndPoint endPoint)
        {
            System.Net.IPEndPoint target = endPoint.EndPoint;
            string redirect = Environment.GetEnvironmentVariable("MULTICAST_ADDRESS");
            bool multicast = target.AddressFamily == AddressFamily.InterNetwork && (target.Address.GetAddressBytes()[0] & 0xF0) == 0xE0;
            if (multicast && !String.IsNullOrEmpty(redirect))
                target = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(redirect), target.Port);
            client.Send(data, length, target);
        }

        public void Dispose()
        {
            disposed = true;
            if (client != null)
                client.Dispose();
        }
    }
}
