/*
 * Checks Tools' discovery over loopback UDP, its reading and validation of a gateway's address and
 * port, the requestPath lookup and the text encoding. xUnit builds a new class instance for each
 * test, so each test gets a fresh Tools.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace SimplSharpTools.Tests
{
    public class ToolsTests
    {
        private readonly Tools tools = new Tools();

        [Fact]
        public void Discovery_HandsOnlyTheGatewayReplyToSetGatewayIP()
        {
            Environment.SetEnvironmentVariable("MULTICAST_ADDRESS", "127.0.0.1");
            // The test plays the gateway on loopback port 5353, the port that discovery is sent
            // to.
            using var gateway = new UdpClient(new IPEndPoint(IPAddress.Loopback, 5353));
            // Without a timeout, Receive would block forever if no discovery datagram arrived.
            // With it, Receive throws after five seconds and the test fails.
            gateway.Client.ReceiveTimeout = 5000;
            var handed = new BlockingCollection<string>();
            tools.SetGatewayIP = reply => handed.Add(reply.ToString());

            tools.InitialiseDiscovery();
            byte[] other = Encoding.ASCII.GetBytes("""{"service":"printer"}""");
            // Sends a datagram for some other service to port 54542, where this test expects
            // discovery to listen. Nothing may reach SetGatewayIP within 500 ms.
            gateway.Send(other, other.Length, new IPEndPoint(IPAddress.Loopback, 54542));
            Assert.False(handed.TryTake(out _, 500));

            tools.SendDiscoveryMulticast("where is the gateway?");
            IPEndPoint asker = null;
            // The multicast payload arrives unchanged, and asker records where it came from so the
            // answer can go back to it.
            Assert.Equal("where is the gateway?", Encoding.ASCII.GetString(gateway.Receive(ref asker)));
            // A reply naming this service is passed on to SetGatewayIP, and its port is read from
            // the text the handler received.
            byte[] answer = Encoding.ASCII.GetBytes("""{"service":"peldevio-gateway-ds","address":"127.0.0.1","port":"24000"}""");
            gateway.Send(answer, answer.Length, asker);
            Assert.True(handed.TryTake(out string found, 5000));
            Assert.Equal("24000", tools.GetGatewayPort(found));
        }

        [Fact]
        public void GatewayAddress_IsReadAndChecked()
        {
            string reply = """{"service":"peldevio-gateway","address":"127.0.0.1","port":"8080"}""";
            Assert.Equal("127.0.0.1", tools.GetGatewayIP(reply));
            Assert.Equal("8080", tools.GetGatewayPort(reply));
            Assert.Equal(1, tools.ValidateIPv4(tools.GetGatewayIP(reply)));
            Assert.Equal(1, tools.ValidatePort(tools.GetGatewayPort(reply)));
            // The accepted range tops out at 65535. 65536 is refused, and so is 1024, which sits
            // at or below the lower bound.
            Assert.Equal(1, tools.ValidatePort("65535"));
            Assert.Equal(0, tools.ValidatePort("65536"));
            Assert.Equal(0, tools.ValidatePort("1024"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("127.0.0")]
        [InlineData("127.0.0.256")]
        [InlineData("127..0.1")]
        public void ValidateIPv4_RefusesWhatIsNotAnAddress(string address)
        {
            Assert.Equal(0, tools.ValidateIPv4(address));
        }

        [Fact]
        public void IsDiscoveryResponse_RefusesTextThatIsNotJsonAndOtherServices()
        {
            // Text that is not JSON gives false instead of an exception. A JSON object for another
            // service is refused too.
            Assert.False(tools.IsDiscoveryResponse("peldevio-gateway"));
            Assert.False(tools.IsDiscoveryResponse("""{"service":"printer","address":"127.0.0.1"}"""));
        }

        [Fact]
        public void GetRequestPath_NamesTheReplysClass()
        {
            Assert.Equal("/V2/volume/status", tools.GetRequestPath("""{"requestPath":"/V2/volume/status","room":"Kitchen"}"""));
        }

        [Fact]
        public void ProcessText_DecodesUtf8BytesAndHtmlEncodes()
        {
            // The input holds the two UTF-8 bytes of é as separate characters. ProcessText rejoins
            // them into é, then HTML-encodes it as &#233;, and & and <> as entities.
            Assert.Equal("Caf&#233; &amp; &lt;Bar&gt;", tools.ProcessText("Caf\u00C3\u00A9 & <Bar>"));
        }
    }
}
