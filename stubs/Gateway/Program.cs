// Stand-in for the audio gateway's answer to discovery: it listens on 127.0.0.1:5353, the port
// that Tools sends discovery to, and answers every datagram with its own address and the control
// port given as its first argument. Usage: Gateway PORT
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Gateway
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string answer = new JObject
            {
                ["service"] = "peldevio-gateway",
                ["address"] = "127.0.0.1",
                ["port"] = args[0]
            }.ToString(Formatting.None);
            byte[] answerBytes = Encoding.ASCII.GetBytes(answer);

            using (var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 5353)))
            {
                Console.WriteLine("Gateway answering discovery on 127.0.0.1:5353");
                while (true)
                {
                    IPEndPoint asker = null;
                    socket.Receive(ref asker);
                    socket.Send(answerBytes, answerBytes.Length, asker);
                }
            }
        }
    }
}
