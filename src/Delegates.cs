/*
 * Declares a delegate that passes a gateway IP as a SimplSharpString.
 */
namespace SimplSharpTools
{
    public delegate void SimplPGatewayIpDelegate(Crestron.SimplSharp.SimplSharpString gatewayIP);
}
