/*
 * Announces the program over UDP discovery and waits up to two seconds for a gateway's answer,
 * which the SetGatewayIP handler reads and prints. Then it prints a session create request and
 * reads replies from standard input until it ends. Each reply's requestPath picks a switch case,
 * and each case stores the line in one long-lived object and prints what that object now reports.
 * Most stores give back the reply's room, which is then the key for that object's getters.
 * Topology is the exception: it is compared with the stored state, then stored, then parsed, in
 * that order.
 */
using System;
using System.Threading;
using SimplSharpTools;
using SimplSharpTools.JsonObjects;

namespace Example
{
    /// <summary>
    /// Does the SIMPL+ module's part: finds the gateway, asks for a session, then hands each gateway
    /// reply read from standard input (one JSON object a line) to the class it is for.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var tools = new Tools();
            // The discovery handler sets this event. Main's only wait on it is the two-second Wait
            // below.
            var found = new ManualResetEventSlim();
            // The handler is assigned before InitialiseDiscovery and the multicast, so an answer
            // that comes back at once already has somewhere to go.
            tools.SetGatewayIP = reply =>
            {
                // The reply is a SimplSharpString, so ToString gives the raw JSON text. The
                // address and port are both read from that same text.
                string ip = tools.GetGatewayIP(reply.ToString());
                string port = tools.GetGatewayPort(reply.ToString());
                Console.WriteLine("Gateway {0} (valid {1}), port {2} (valid {3})", ip, tools.ValidateIPv4(ip), port, tools.ValidatePort(port));
                found.Set();
            };
            tools.InitialiseDiscovery();
            tools.SendDiscoveryMulticast("discover");
            // Wait returns false after 2000 ms with no answer. The program goes on to the session
            // request either way, because nothing below uses the gateway address.
            if (!found.Wait(2000))
                Console.WriteLine("No gateway answered");

            // Each object is created once, outside the read loop, so the state kept for each room
            // builds up across replies.
            var session = new Session();
            var topology = new Topology();
            var sources = new Sources();
            var transport = new Transport();
            var volume = new Volume();
            var product = new Product();
            var queue = new Queue();
            var metadata = new Metadata();
            var pins = new Pins();
            // For the tag "example" this prints {"requestPath":"/session/create","tag":"example"},
            // the exact form the tests expect for a tag.
            Console.WriteLine(session.GetCreateRequest("example"));

            string line;
            // ReadLine returns null at end of input, which is the only way the loop ends.
            while ((line = Console.ReadLine()) != null)
            {
                string path = tools.GetRequestPath(line);
                // Declared once here because the C# switch shares one scope across its cases, and
                // each per-room case assigns it.
                string room;
                switch (path)
                {
                    case "/session/create":
                        session.StoreSessionInfo(line);
                        Console.WriteLine("{0}: session {1}, tag {2}", path, session.GetSession(), session.GetTag());
                        break;
                    case "/V2/topology/status":
                        // This must run before StoreState. Once the line is stored, comparing the
                        // same line gives 0, so the reply would never count as changed.
                        int changed = topology.CompareWithCurrentState(line);
                        topology.StoreState(line);
                        // ParseTopology works from the state just stored, which is why it comes
                        // after StoreState.
                        topology.ParseTopology();
                        Console.WriteLine("{0}: changed {1}, {2} rooms", path, changed, topology.GetNumberOfRoomsInTopology());
                        // Each indentation level is two spaces. A top-level room at level 1 gets 2
                        // spaces, and a listener nested under it at level 2 gets 4.
                        for (int i = 0; i < topology.GetNumberOfRoomSelectionItems(); i++)
                            Console.WriteLine("{0}{1}", new string(' ', 2 * topology.GetRoomIndentationLevel(i)), topology.GetRoomName(i));
                        break;
                    case "/V2/sources/status":
                        // StoreState returns the room named in the reply, and that room is the key
                        // for every getter on the next line.
                        room = sources.StoreState(line);
                        // HaveAvailableSourcesChanged gives 1 the first time a room's list arrives
                        // or whenever the list differs from the previous one, and 0 when it
                        // repeats.
                        Console.WriteLine("{0} {1}: source {2}, {3} sources, changed {4}", path, room, sources.GetCurrentSourceDisplayName(room), sources.GetNumberOfSources(room), sources.HaveAvailableSourcesChanged(room));
                        break;
                    case "/V2/transport/status":
                        room = transport.StoreState(line);
                        Console.WriteLine("{0} {1}: {2}, shuffle {3}, repeat {4}", path, room, transport.GetTransportState(room), transport.GetShuffleState(room), transport.GetRepeatState(room));
                        break;
                    case "/V2/volume/status":
                        room = volume.StoreState(line);
                        Console.WriteLine("{0} {1}: volume {2}, mute {3}", path, room, volume.GetVolume(room), volume.GetMuteState(room));
                        break;
                    case "/V2/product/status":
                        room = product.StoreState(line);
                        Console.WriteLine("{0} {1}: standby {2}", path, room, product.GetStandbyState(room));
                        break;
                    case "/V2/queue/status":
                        room = queue.StoreState(line);
                        Console.WriteLine("{0} {1}: queue empty {2}", path, room, queue.IsQueueEmpty(room));
                        break;
                    case "/V2/metadata/status":
                        room = metadata.StoreState(line);
                        Console.WriteLine("{0} {1}: {2} / {3} / {4}, art {5}", path, room, metadata.GetMetadataLine1(room), metadata.GetMetadataLine2(room), metadata.GetMetadataLine3(room), metadata.GetArtworkUriMetadata(room));
                        break;
                    case "/V2/pins/status":
                        room = pins.StoreState(line);
                        // Shows only pin 0. A pin or field that is missing reads as "Empty"
                        // instead of failing.
                        Console.WriteLine("{0} {1}: first pin {2} {3}, art {4}", path, room, pins.GetId(room, 0), pins.GetName(room, 0), pins.GetArtworkUri(room, 0));
                        break;
                    default:
                        // A path not listed above is only reported, and no state is stored.
                        Console.WriteLine("{0}: unknown reply", path);
                        break;
                }
            }
        }
    }
}
