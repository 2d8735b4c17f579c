/*
 * Builds topology replies from anonymous room objects, stores and parses them, then checks the
 * flat room selection list. That list holds entries of names and indentation levels in which
 * listeners and static zones nest under their room. The tests also check listener counts, the
 * group flags, lookups by udn and name with their not-found values, and the room kept for each
 * control point. All facts share one Topology field, but xUnit builds a new instance per test.
 */
using Newtonsoft.Json;
using SimplSharpTools.JsonObjects;
using Xunit;

namespace SimplSharpTools.Tests
{
    public class TopologyTests
    {
        private readonly Topology topology = new Topology();

        private static string Room(string name, string[] zones = null, string[] listeners = null)
        {
            return JsonConvert.SerializeObject(new
            {
                name,
                udn = "uuid:" + name,
                location = "http://127.0.0.1/" + name,
                staticZoneReceivers = zones ?? new string[0],
                listeners = listeners ?? new string[0]
            });
        }

        private static string Reply(params string[] rooms)
        {
            // The rooms go under data.rooms, with no room field, because topology covers the whole
            // system.
            return "{\"requestPath\":\"/V2/topology/status\",\"tag\":\"panel\",\"session\":\"s-1\",\"data\":{\"rooms\":[" + string.Join(",", rooms) + "]}}";
        }

        /// <summary>
        /// Stores first and then parses, because ParseTopology reads the stored reply.
        /// </summary>
        private void Parse(params string[] rooms)
        {
            topology.StoreState(Reply(rooms));
            topology.ParseTopology();
        }

        /// <summary>
        /// Checks both the length of the list and each entry's name and indentation, by zero-based
        /// index.
        /// </summary>
        private void AssertRoomList(params (string name, int indentation)[] entries)
        {
            Assert.Equal(entries.Length, topology.GetNumberOfRoomSelectionItems());
            for (int i = 0; i < entries.Length; i++)
            {
                Assert.Equal(entries[i].name, topology.GetRoomName(i));
                Assert.Equal(entries[i].indentation, topology.GetRoomIndentationLevel(i));
            }
        }

        [Fact]
        public void TopologyStatus_TellsAChangedReply()
        {
            Assert.Equal("""{"requestPath":"/V2/topology/status","tag":"panel","session":"s-1","update":1}""", topology.GetStatusRequest("s-1", "panel"));
            string reply = Reply(Room("Kitchen"));
            // Before anything is stored, any reply counts as changed (1). The stored reply gives
            // 0, and an added room gives 1 again.
            Assert.Equal(1, topology.CompareWithCurrentState(reply));
            topology.StoreState(reply);
            Assert.Equal(0, topology.CompareWithCurrentState(reply));
            Assert.Equal(1, topology.CompareWithCurrentState(Reply(Room("Kitchen"), Room("Study"))));
        }

        [Fact]
        public void RoomList_NestsListenersUnderTheirRoom()
        {
            // Kitchen is one of Living's listeners, so it appears only under Living at level 2 and
            // not again at level 1. That makes three items from three rooms.
            Parse(Room("Living", listeners: new[] { "Kitchen" }), Room("Kitchen"), Room("Study"));
            AssertRoomList(("Living", 1), ("Kitchen", 2), ("Study", 1));
            Assert.Equal(1, topology.GetNumberOfListeners(0));
            Assert.Equal(0, topology.GetNumberOfListeners(1));
            // Rooms with no static zones are not flagged as group lead, repeated stream, Kustom
            // stream or Kustom zone.
            Assert.Equal(0, topology.IsRoomStreamGroupLead(0));
            Assert.Equal(0, topology.IsRoomRepeatedStream(1));
            Assert.Equal(0, topology.IsRoomKustomStream("Living"));
            Assert.Equal(0, topology.IsRoomKustomZone("Kitchen"));
        }

        [Fact]
        public void ParseTopology_GroupWithoutListenersListsItsZonesUnderIt()
        {
            // A group with static zones but no listeners appears once at level 1 with its zones at
            // level 2, and the zones do not repeat at the top. The group is flagged as a Kustom
            // stream and each zone as a Kustom zone.
            Parse(Room("Cinema", zones: new[] { "Left", "Right" }), Room("Left"), Room("Right"));
            AssertRoomList(("Cinema", 1), ("Left", 2), ("Right", 2));
            Assert.Equal(1, topology.IsRoomKustomStream("Cinema"));
            Assert.Equal(1, topology.IsRoomKustomZone("Left"));
            Assert.Equal(0, topology.IsRoomStreamGroupLead(0));
        }

        [Fact]
        public void ParseTopology_GroupWithListenersLeadsARepeatOfItselfAndItsZones()
        {
            Parse(Room("Cinema", zones: new[] { "Left", "Right" }, listeners: new[] { "Kitchen" }), Room("Kitchen"));
            // A group with listeners appears twice. The entry at index 0 is the lead at level 1,
            // and the entry at index 1 is a repeat at level 2, with the zones at level 3 under it
            // and the listener Kitchen at level 2. The listener count of 3 is the two zones plus
            // Kitchen.
            AssertRoomList(("Cinema", 1), ("Cinema", 2), ("Left", 3), ("Right", 3), ("Kitchen", 2));
            Assert.Equal(1, topology.IsRoomStreamGroupLead(0));
            Assert.Equal(1, topology.IsRoomRepeatedStream(1));
            Assert.Equal(0, topology.IsRoomRepeatedStream(0));
            Assert.Equal(3, topology.GetNumberOfListeners(0));
        }

        [Fact]
        public void ParseTopology_GroupListeningToARoomComesBeforeItsPlainMembers()
        {
            Parse(Room("Living", listeners: new[] { "Kitchen", "Cinema" }), Room("Kitchen"), Room("Cinema", zones: new[] { "Left", "Right" }));
            // Cinema is a group, so it is listed before Kitchen even though the listeners name
            // Kitchen first. Its zones still nest one level deeper.
            AssertRoomList(("Living", 1), ("Cinema", 2), ("Left", 3), ("Right", 3), ("Kitchen", 2));
        }

        [Fact]
        public void RoomLookups_FindRoomsByUdnAndName()
        {
            Parse(Room("Living", listeners: new[] { "Kitchen" }), Room("Kitchen"));
            Assert.Equal(1, topology.ContainsUdn("uuid:Kitchen"));
            Assert.Equal(1, topology.ContainsRoomName("Kitchen"));
            // These indices are one-based positions in the selection list. Living is item 0 and
            // gives 1, and Kitchen is item 1 and gives 2.
            Assert.Equal(2, topology.GetRoomIndexFromUdn("uuid:Kitchen"));
            Assert.Equal(1, topology.GetRoomIndexFromRoomName("Living"));
            Assert.Equal("uuid:Living", topology.GetUdn("Living"));
            Assert.Equal("http://127.0.0.1/Kitchen", topology.GetLocation("Kitchen"));
            Assert.Equal(2, topology.GetNumberOfRoomsInTopology());
            // Unlike the lookups above, this takes a zero-based index in the reply's room order,
            // so 1 is Kitchen.
            Assert.Equal("Kitchen", topology.GetRoomNameFromTopology(1));
        }

        [Fact]
        public void RoomLookups_OfAnUnknownRoomGiveTheirNotFoundValues()
        {
            Parse(Room("Kitchen"));
            Assert.Equal(0, topology.ContainsUdn("uuid:Garage"));
            Assert.Equal(0, topology.ContainsRoomName("Garage"));
            // An unknown room gives these sentinel values rather than throwing: 100 for an index,
            // an empty udn and "not found" for the location.
            Assert.Equal(100, topology.GetRoomIndexFromUdn("uuid:Garage"));
            Assert.Equal(100, topology.GetRoomIndexFromRoomName("Garage"));
            Assert.Equal("", topology.GetUdn("Garage"));
            Assert.Equal("not found", topology.GetLocation("Garage"));
        }

        [Fact]
        public void ControlPointRoom_IsKeptPerControlPoint()
        {
            // A room is kept per control point number. A number never set gives null.
            topology.SetControlPointRoom(7, "Kitchen");
            Assert.Equal("Kitchen", topology.GetControlPointRoom(7));
            Assert.Null(topology.GetControlPointRoom(0));
        }
    }
}
