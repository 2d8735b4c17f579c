/*
 * Checks the per-room state classes against exact JSON strings. Their request builders must emit
 * fields in a fixed order, because each assertion compares whole strings. StoreState parses a
 * reply, keeps it under the reply's room and returns that room, and the getters read the kept data
 * back by room. A later reply for the same room replaces the earlier one. ResetStates drops every
 * room, after which a getter throws KeyNotFoundException. Product's RoomStateStored is the
 * exception and gives 0 instead. Each fact builds its own object, so no state passes between
 * tests.
 */
using System.Collections.Generic;
using SimplSharpTools.JsonObjects;
using Xunit;

namespace SimplSharpTools.Tests
{
    public class RoomStateTests
    {
        /// <summary>
        /// Builds a reply with the payload under dataKey. The payload is usually "data", but
        /// Metadata expects "metadata". The $$ raw string keeps single braces literal, and only
        /// {{...}} interpolates. For example,
        /// Reply("/V2/queue/status","Kitchen","{\"queue_length\":0}") gives
        /// {"requestPath":"/V2/queue/status","tag":"panel","session":"s-1","room":"Kitchen","data":{"queue_length":0}}.
        /// </summary>
        private static string Reply(string path, string room, string data, string dataKey = "data")
        {
            return $$"""{"requestPath":"{{path}}","tag":"panel","session":"s-1","room":"{{room}}","{{dataKey}}":{{data}}}""";
        }

        [Fact]
        public void Session_IsCreatedStoredAndDestroyed()
        {
            var session = new Session();
            // The create request carries only the path and the tag, with no session yet.
            Assert.Equal("""{"requestPath":"/session/create","tag":"panel"}""", session.GetCreateRequest("panel"));
            // The reply's extra data fields are ignored. Only the session and tag are kept for the
            // getters below.
            session.StoreSessionInfo("""{"requestPath":"/session/create","tag":"panel","data":{"locale":"en","filter":[]},"session":"s-1"}""");
            Assert.Equal("s-1", session.GetSession());
            Assert.Equal("panel", session.GetTag());
            // The destroy request takes the session and tag as arguments, and here they are fed
            // back from the stored values.
            Assert.Equal("""{"requestPath":"/session/destroy","session":"s-1","tag":"panel"}""", session.GetDestroyRequest(session.GetSession(), session.GetTag()));
        }

        [Fact]
        public void Sources_ListTheRoomsSourcesAndSelectOne()
        {
            var sources = new Sources();
            // Status requests end with "update":1 after the room. Sources, Transport, Volume and
            // Queue put the session before the tag.
            Assert.Equal("""{"requestPath":"/V2/sources/status","session":"s-1","tag":"panel","room":"Kitchen","update":1}""", sources.GetStatusRequest("s-1", "panel", "Kitchen"));
            Assert.Equal("Kitchen", sources.StoreState(Reply("/V2/sources/status", "Kitchen",
                """{"visible_sources":[{"system_name":"radio","display_name":"Radio","type":"stream"},{"system_name":"tv","display_name":"TV","type":"line"}],"current_source":{"system_name":"tv","display_name":"TV","type":"line"}}""")));
            // The count and the indices follow the order of visible_sources, so index 0 is the
            // first entry, "radio".
            Assert.Equal(2, sources.GetNumberOfSources("Kitchen"));
            Assert.Equal("radio", sources.GetSourceSystemName("Kitchen", 0));
            Assert.Equal("Radio", sources.GetSourceDisplayName("Kitchen", 0));
            Assert.Equal("tv", sources.GetCurrentSourceSystemName("Kitchen"));
            Assert.Equal("TV", sources.GetCurrentSourceDisplayName("Kitchen"));
            // The current source's fields are read from current_source, separate from the list.
            Assert.Equal("line", sources.GetCurrentSourceType("Kitchen"));
            Assert.Equal("""{"requestPath":"/V2/sources/set_source_by_system_name","session":"s-1","tag":"panel","room":"Kitchen","system_name":"radio"}""",
                sources.GetSetSourceBySystemNameRequest("s-1", "panel", "Kitchen", sources.GetSourceSystemName("Kitchen", 0)));
            // After a reset, a room is unknown again and a lookup throws. No default value is
            // given.
            sources.ResetStates();
            Assert.Throws<KeyNotFoundException>(() => sources.GetNumberOfSources("Kitchen"));
        }

        [Fact]
        public void HaveAvailableSourcesChanged_ComparesTheRoomsLastTwoSourceLists()
        {
            var sources = new Sources();
            // A list entry with only system_name is accepted, so StoreState does not need
            // display_name or type.
            string radio = Reply("/V2/sources/status", "Kitchen", """{"visible_sources":[{"system_name":"radio"}]}""");
            sources.StoreState(radio);
            // The first list a room receives counts as a change (1). The same list again gives 0,
            // and adding "tv" gives 1. Only the room's last two lists are compared.
            Assert.Equal(1, sources.HaveAvailableSourcesChanged("Kitchen"));
            sources.StoreState(radio);
            Assert.Equal(0, sources.HaveAvailableSourcesChanged("Kitchen"));
            sources.StoreState(Reply("/V2/sources/status", "Kitchen", """{"visible_sources":[{"system_name":"radio"},{"system_name":"tv"}]}"""));
            Assert.Equal(1, sources.HaveAvailableSourcesChanged("Kitchen"));
        }

        [Fact]
        public void Transport_ReportsTheRoomsStateAndBuildsCommands()
        {
            var transport = new Transport();
            Assert.Equal("""{"requestPath":"/V2/transport/status","session":"s-1","tag":"panel","room":"Kitchen","update":1}""", transport.GetStatusRequest("s-1", "panel", "Kitchen"));
            Assert.Equal("Kitchen", transport.StoreState(Reply("/V2/transport/status", "Kitchen", """{"transport_state":"PLAYING","shuffle":true,"repeat":false}""")));
            Assert.Equal("PLAYING", transport.GetTransportState("Kitchen"));
            // JSON booleans come back as 1 or 0. Here shuffle true gives 1 and repeat false gives
            // 0.
            Assert.Equal(1, transport.GetShuffleState("Kitchen"));
            Assert.Equal(0, transport.GetRepeatState("Kitchen"));
            Assert.Equal("""{"requestPath":"/V2/transport/play","session":"s-1","tag":"panel","room":"Kitchen"}""", transport.GetPlayRequest("s-1", "panel", "Kitchen"));
            Assert.Equal("""{"requestPath":"/V2/transport/pause","session":"s-1","tag":"panel","room":"Kitchen"}""", transport.GetPauseRequest("s-1", "panel", "Kitchen"));
            // The setters go the other way: the int 0 becomes false, and further down 1 becomes
            // true.
            Assert.Equal("""{"requestPath":"/V2/transport/set_shuffle","session":"s-1","tag":"panel","room":"Kitchen","shuffle":false}""", transport.GetSetShuffleRequest("s-1", "panel", "Kitchen", 0));
            Assert.Equal("""{"requestPath":"/V2/transport/set_repeat","session":"s-1","tag":"panel","room":"Kitchen","repeat":true}""", transport.GetSetRepeatRequest("s-1", "panel", "Kitchen", 1));
            // The step is passed through with its sign, so -1 appears as "skip_track":-1.
            Assert.Equal("""{"requestPath":"/V2/transport/skip_track","session":"s-1","tag":"panel","room":"Kitchen","skip_track":-1}""", transport.GetSkipTrackRequest("s-1", "panel", "Kitchen", -1));
            transport.ResetStates();
            Assert.Throws<KeyNotFoundException>(() => transport.GetTransportState("Kitchen"));
        }

        [Fact]
        public void Volume_ReportsTheRoomsLevelAndMuteAndBuildsCommands()
        {
            var volume = new Volume();
            Assert.Equal("""{"requestPath":"/V2/volume/status","session":"s-1","tag":"panel","room":"Kitchen","update":1}""", volume.GetStatusRequest("s-1", "panel", "Kitchen"));
            Assert.Equal("Kitchen", volume.StoreState(Reply("/V2/volume/status", "Kitchen", """{"volume":30,"mute":true}""")));
            // The volume level comes back as the string "30", not as a number.
            Assert.Equal("30", volume.GetVolume("Kitchen"));
            Assert.Equal(1, volume.GetMuteState("Kitchen"));
            // With mute stored as true, ToggleMuteState gives 0, which the request writes as
            // "mute":false.
            Assert.Equal("""{"requestPath":"/V2/volume/set_mute","session":"s-1","tag":"panel","room":"Kitchen","mute":false}""", volume.GetSetMuteRequest("s-1", "panel", "Kitchen", volume.ToggleMuteState("Kitchen")));
            Assert.Equal("""{"requestPath":"/V2/volume/set_vol","session":"s-1","tag":"panel","room":"Kitchen","volume":40}""", volume.GetSetVolRequest("s-1", "panel", "Kitchen", 40));
            // A negative step stays negative in the request, giving "volume_step":-5.
            Assert.Equal("""{"requestPath":"/V2/volume/step_vol","session":"s-1","tag":"panel","room":"Kitchen","volume_step":-5}""", volume.GetStepVolRequest("s-1", "panel", "Kitchen", -5));
            volume.ResetStates();
            Assert.Throws<KeyNotFoundException>(() => volume.GetVolume("Kitchen"));
        }

        [Fact]
        public void StoreState_ReplacesTheRoomsEarlierReplyOnly()
        {
            var volume = new Volume();
            volume.StoreState(Reply("/V2/volume/status", "Kitchen", """{"volume":30,"mute":false}"""));
            volume.StoreState(Reply("/V2/volume/status", "Study", """{"volume":10,"mute":false}"""));
            volume.StoreState(Reply("/V2/volume/status", "Kitchen", """{"volume":45,"mute":false}"""));
            Assert.Equal("45", volume.GetVolume("Kitchen"));
            Assert.Equal("10", volume.GetVolume("Study"));
        }

        [Fact]
        public void Product_ReportsAndSetsStandby()
        {
            var product = new Product();
            // Product puts the tag before the session, and so do Metadata and Pins further down.
            // The exact-string match checks that order.
            Assert.Equal("""{"requestPath":"/V2/product/status","tag":"panel","session":"s-1","room":"Kitchen","update":1}""", product.GetStatusRequest("s-1", "panel", "Kitchen"));
            // For an unknown room RoomStateStored gives 0 rather than throwing, both before any
            // reply and again after ResetStates.
            Assert.Equal(0, product.RoomStateStored("Kitchen"));
            Assert.Equal("Kitchen", product.StoreState(Reply("/V2/product/status", "Kitchen", """{"standby":true}""")));
            Assert.Equal(1, product.RoomStateStored("Kitchen"));
            Assert.Equal(1, product.GetStandbyState("Kitchen"));
            Assert.Equal("""{"requestPath":"/V2/product/set_standby","session":"s-1","tag":"panel","room":"Kitchen","standby":false}""", product.GetSetStandbyRequest("s-1", "panel", "Kitchen", 0));
            product.ResetStates();
            Assert.Equal(0, product.RoomStateStored("Kitchen"));
        }

        [Fact]
        public void Queue_TellsWhetherTheRoomsQueueIsEmpty()
        {
            var queue = new Queue();
            Assert.Equal("""{"requestPath":"/V2/queue/status","session":"s-1","tag":"panel","room":"Kitchen","update":1}""", queue.GetStatusRequest("s-1", "panel", "Kitchen"));
            // IsQueueEmpty is derived from queue_length: a length of 0 gives 1, and Study's length
            // of 3 gives 0.
            Assert.Equal("Kitchen", queue.StoreState(Reply("/V2/queue/status", "Kitchen", """{"queue_length":0}""")));
            queue.StoreState(Reply("/V2/queue/status", "Study", """{"queue_length":3}"""));
            Assert.Equal(1, queue.IsQueueEmpty("Kitchen"));
            Assert.Equal(0, queue.IsQueueEmpty("Study"));
            queue.ResetStates();
            Assert.Throws<KeyNotFoundException>(() => queue.IsQueueEmpty("Kitchen"));
        }

        [Fact]
        public void Metadata_GivesTheRoomsNowPlayingLinesAndArtwork()
        {
            var metadata = new Metadata();
            Assert.Equal("""{"requestPath":"/V2/metadata/status","tag":"panel","session":"s-1","room":"Kitchen","update":1}""", metadata.GetStatusRequest("s-1", "panel", "Kitchen"));
            Assert.Equal("Kitchen", metadata.StoreState(Reply("/V2/metadata/status", "Kitchen",
                """{"line_1":"Song","line_2":"Artist","line_3":"Album","art_uri":"http://127.0.0.1/art.jpg"}""", "metadata")));
            Assert.Equal("Song", metadata.GetMetadataLine1("Kitchen"));
            Assert.Equal("Artist", metadata.GetMetadataLine2("Kitchen"));
            Assert.Equal("Album", metadata.GetMetadataLine3("Kitchen"));
            Assert.Equal("http://127.0.0.1/art.jpg", metadata.GetArtworkUriMetadata("Kitchen"));
            metadata.ResetStates();
            Assert.Throws<KeyNotFoundException>(() => metadata.GetMetadataLine1("Kitchen"));
        }

        [Fact]
        public void Pins_GiveEachPinAndSelectIt()
        {
            var pins = new Pins();
            Assert.Equal("""{"requestPath":"/V2/pins/status","tag":"panel","session":"s-1","room":"Kitchen","update":1}""", pins.GetStatusRequest("s-1", "panel", "Kitchen"));
            Assert.Equal("Kitchen", pins.StoreState(Reply("/V2/pins/status", "Kitchen",
                """{"pin_list":[{"id":"p1","name":"Jazz","art_uri":"http://127.0.0.1/jazz.jpg"},{"id":"p2","name":"News"},null]}""")));
            Assert.Equal("p1", pins.GetId("Kitchen", 0));
            Assert.Equal("Jazz", pins.GetName("Kitchen", 0));
            Assert.Equal("http://127.0.0.1/jazz.jpg", pins.GetArtworkUri("Kitchen", 0));
            // A missing art_uri and a null entry both read as the text "Empty", not as null or an
            // exception.
            Assert.Equal("Empty", pins.GetArtworkUri("Kitchen", 1));
            Assert.Equal("Empty", pins.GetId("Kitchen", 2));
            // Selecting a pin uses the unversioned "/room/select" path, passes the pin id as
            // media_id and adds "queue":"now".
            Assert.Equal("""{"requestPath":"/room/select","session":"s-1","tag":"panel","room":"Kitchen","media_id":"p1","queue":"now"}""", pins.GetRoomSelectRequest("s-1", "panel", "Kitchen", pins.GetId("Kitchen", 0)));
            pins.ResetStates();
            Assert.Throws<KeyNotFoundException>(() => pins.GetId("Kitchen", 0));
        }
    }
}
