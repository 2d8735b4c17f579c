// Stand-in for the Crestron SIMPL# SDK (no package of it is served): only the members that
// SimplSharpTools calls. The control processor's own SDK replaces this file there.
using System;

namespace Crestron.SimplSharp
{
    /// <summary>
    /// Text handed to a SIMPL+ module.
    /// </summary>
    public class SimplSharpString
    {
        private readonly string text;

        private SimplSharpString(string text)
        {
            this.text = text;
        }

        public static implicit operator SimplSharpString(string text)
        {
            return new SimplSharpString(text);
        }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>
    /// The processor's console, here standard output.
    /// </summary>
    public static class CrestronConsole
    {
        public static void PrintLine(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }
    }

    public class IPAddress
    {
        internal readonly System.Net.IPAddress Address;

        private IPAddress(System.Net.IPAddress address)
        {
            Address = address;
        }

        public static IPAddress Parse(string ipString)
        {
            return new IPAddress(System.Net.IPAddress.Parse(ipString));
        }
    }

    public class IPEndPoint
    {
        internal readonly System.Net.IPEndPoint EndPoint;

        public IPEndPoint(IPAddress address, int port)
        {
            EndPoint = new System.Net.IPEndPoint(address.Address, port);
        }
    }
}

namespace Crestron.SimplSharp.Net
{
    public static class HttpUtility
    {
        public static string HtmlEncode(string text)
        {
            return System.Net.WebUtility.HtmlEncode(text);
        }
    }
}

// Named by a using in src/Tools.cs; nothing in it is called.
namespace Crestron.SimplSharp.CrestronIO
{
}
