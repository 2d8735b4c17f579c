/*
 * Helpers for reading JSON fields, re-encoding text, validating IPv4 addresses and ports, and
 * finding a gateway by UDP multicast discovery. InitialiseDiscovery creates the UDP server and the
 * multicast endpoint that SendDiscoveryMulticast later sends through, so it must run first. Each
 * incoming datagram reaches DataReceived, which hands JSON messages with a matching service field
 * to the SetGatewayIP delegate and then re-arms the receive. GetGatewayIP and GetGatewayPort then
 * pull the address and port out of such a message.
 */
using System;
using Crestron.SimplSharp;                          				// For Basic SIMPL# Classes
using System.Text;
using Crestron.SimplSharp.Net;
using Crestron.SimplSharp.CrestronIO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Crestron.SimplSharp.CrestronSockets;
using SimplSharpTools.JsonObjects;

namespace SimplSharpTools
{
    public class Tools
    {
        private UDPServer udpServer;
        private Crestron.SimplSharp.IPEndPoint multicastEndpoint;

        public Tools()
        {
        }

        public string GetRequestPath(string receivedJson)
        {
            JObject obj = JObject.Parse(receivedJson);
            // Returns null when the key is missing, and malformed JSON throws from JObject.Parse.
            return (string)obj["requestPath"];
        }

        public string ProcessText(string input)
        {
            // Each char is taken as one byte, so a string holding raw UTF-8 bytes as chars decodes
            // to real text, e.g. chars 0xC3,0xA9 become "é". Any char above 255 makes
            // Convert.ToByte throw OverflowException.
            byte[] byteArr = new byte[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                byteArr[i] = Convert.ToByte(input[i]);
            }
            string encodedText = System.Text.Encoding.UTF8.GetString(byteArr, 0, byteArr.Length);
            return HttpUtility.HtmlEncode(encodedText);

        }
        public int ValidateIPv4(string ipString)
        {
            if (String.IsNullOrEmpty(ipString))
            {
                return 0;
            }

            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return 0;
            }

            for (int i = 0; i < splitValues.Length; i++)
            {
                try
                {
                    var octet = int.Parse(splitValues[i]);
                    if (octet > 255 || octet < 0)
                        return 0;

                }
                catch
                {
                    return 0;
                }
            }
            return 1;
        }
        public int ValidatePort(string portString)
        {
            int portNum;
            try {
                // Null, empty or non-numeric input throws and returns 0.
                portNum = int.Parse(portString);
            }catch {
                return 0;
            }
            // Accepts 1025 through 65535 inclusive; anything at or below 1024 returns 0.
            return ((portNum < 1025 || portNum > 65535) ? 0 : 1);
        
        }

        /// <summary>
        /// Assigned by the caller and invoked with the whole received discovery message, not just
        /// the address.
        /// </summary>
        public SimplPGatewayIpDelegate SetGatewayIP { get; set; }

        public void InitialiseDiscovery()
        {
            // Disposes the previous server so a repeated call does not leave an older one in use.
            if (udpServer != null)
                udpServer.Dispose();

            // Set the multicast address and mDNS port
            var multicastAddress = IPAddress.Parse("224.0.0.251");
            int mdnsPort = 5353;
            multicastEndpoint = new Crestron.SimplSharp.IPEndPoint(multicastAddress, mdnsPort);

            // Set the local port
            int localPort = 54542;

            // Create and configure the UDP server for multicast
            udpServer = new UDPServer();
            var errorEnable = udpServer.EnableUDPServer("0.0.0.0", localPort, mdnsPort);

            if (errorEnable == SocketErrorCodes.SOCKET_OK) {
                // Start receiving data
                var errorRx = udpServer.ReceiveDataAsync(DataReceived);
                // An asynchronous receive normally reports SOCKET_OPERATION_PENDING. Either way
                // the result is only printed.
                if (errorRx == SocketErrorCodes.SOCKET_OPERATION_PENDING)
                {
                    CrestronConsole.PrintLine("All good >> errorRx: {0}", errorRx.ToString());
                }
                else
                {
                    CrestronConsole.PrintLine("Something wrong? >> errorRx: {0}", errorRx.ToString());

                }
            }
            else
            {
                CrestronConsole.PrintLine("Error enabling socket >> errorEnable: {0}", errorEnable.ToString());

            }


        }

        private void DataReceived(UDPServer server, int numberOfBytesReceived)
        {


            // Convert the incoming data to a string
            string receivedMessage = System.Text.Encoding.ASCII.GetString(server.IncomingDataBuffer, 0, numberOfBytesReceived);
            CrestronConsole.PrintLine("Data received {0} bytes: {1}", numberOfBytesReceived, receivedMessage);        
            if (IsDiscoveryResponse(receivedMessage)){
                // Without an assigned delegate the discovery reply is dropped after being printed.
                if (SetGatewayIP != null) { 
                    CrestronConsole.PrintLine("found discovery response!");
                    SetGatewayIP(receivedMessage);
                }
            }
            // Receive again, so a datagram that is not the reply does not end discovery.
            server.ReceiveDataAsync(DataReceived);
        }

        /// <summary>
        /// Relies on udpServer and multicastEndpoint set by InitialiseDiscovery.
        /// </summary>
        public void SendDiscoveryMulticast(string mDnsMessage)
        {

            // Convert the response string to bytes
            var responseBytes = System.Text.Encoding.ASCII.GetBytes(mDnsMessage);

            // Send the response to the multicast address and port
            udpServer.SendData(responseBytes, responseBytes.Length, multicastEndpoint);
        }

        public bool IsDiscoveryResponse(string incomingMsg)
        {
            string serviceType;
            try
            {
                JObject obj = JObject.Parse(incomingMsg);
                // A missing "service" key gives null, and a non-object or malformed message throws
                // and returns false.
                serviceType = (string)obj["service"];
            }
            catch
            {
                return false;
            }
            // Either of the two service values counts as a discovery reply.
            if(serviceType == "peldevio-gateway" || serviceType == "peldevio-gateway-ds"){
                return true;
            }

            return false;
        }

        public string GetGatewayIP(string discoveryMsg)
        {
            JObject obj = JObject.Parse(discoveryMsg);
            // Not guarded like IsDiscoveryResponse, so malformed JSON throws here.
            return (string)obj["address"];
        }

        public string GetGatewayPort(string discoveryMsg)
        {
            JObject obj = JObject.Parse(discoveryMsg);
            // A numeric JSON port such as 8080 comes back as the string "8080".
            return (string)obj["port"];
        }

    }

}
