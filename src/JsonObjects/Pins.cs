/*
 * Builds JSON request strings for pin status and room selection, and caches the deserialized pin
 * status replies by room name so callers can read a pin's id, name or artwork URI by index.
 * StoreState must have stored a reply for a room before any getter is called for that room, or the
 * dictionary lookup throws. ResetStates empties the cache. Where a getter checks for a missing
 * entry, it returns the text "Empty" instead.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace SimplSharpTools.JsonObjects {
    public class Pins {
        /// <summary>
        /// Keyed by the room field of each stored reply.
        /// </summary>
        public IDictionary<string, PinsInfoState> infoStates = new Dictionary<string,PinsInfoState>();
        public Pins() { } // here for serializer/deserializer
        public string GetStatusRequest(string Session, string Tag, string Room)
        {
            PinsStatusRequest theData = new PinsStatusRequest(Session, Tag, Room);
            return JsonConvert.SerializeObject(theData);
        }
        /// <summary>
        /// A newer reply for the same room replaces the older one, so only the latest state is kept
        /// per room. The room name is returned so the caller knows which entry changed.
        /// </summary>
        public string StoreState(string input)
        {
            PinsInfoState thestate = JsonConvert.DeserializeObject<PinsInfoState>(input);
            string roomName = thestate.room;
            if (infoStates.ContainsKey(roomName))
                infoStates[roomName] = thestate;
            else
                infoStates.Add(roomName, thestate);
            return roomName;
        }
        public void ResetStates()
        {
            infoStates.Clear();
        }
        /// <summary>
        /// pinNumber is a zero-based index into pin_list and must be below its count. A null entry
        /// in the list yields "Empty".
        /// </summary>
        public string GetId(string roomName, int pinNumber)
        {
            if (infoStates[roomName].data.pin_list[pinNumber] != null)
                return infoStates[roomName].data.pin_list[pinNumber].id;
            else
                return "Empty";
        }
        public string GetName(string roomName, int pinNumber)
        {
            return infoStates[roomName].data.pin_list[pinNumber].name;
        }
        /// <summary>
        /// "Empty" comes back both for a null pin entry and for a pin without an artwork URI, so
        /// callers cannot tell these cases apart.
        /// </summary>
        public string GetArtworkUri(string roomName, int pinNumber)
        {
            if (infoStates[roomName].data.pin_list[pinNumber] != null)
            {
                if (infoStates[roomName].data.pin_list[pinNumber].art_uri != null)
                    return infoStates[roomName].data.pin_list[pinNumber].art_uri;
                else
                    return "Empty";
            }
            else
                return "Empty";
        }
        public string GetRoomSelectRequest(string Session, string Tag, string Room, string MediaId) {
            RoomSelectRequest theData = new RoomSelectRequest(Session, Tag, Room, MediaId);
            return JsonConvert.SerializeObject(theData);
        }

        /// <summary>
        /// Serialized with the property names exactly as written here, for example requestPath and
        /// update.
        /// </summary>
        public class PinsStatusRequest {
            public string requestPath { get; set; }
            public string tag { get; set; }
            public string session { get; set; }
            public string room { get; set; }
            /// <summary>
            /// Every status request sends update as 1.
            /// </summary>
            public int update { get; set; }
            public PinsStatusRequest(string Session, string Tag, string Room) {
                requestPath = "/V2/pins/status";
                tag = Tag;
                session = Session;
                room = Room;
                update = 1;
            }
        }

        public class PinsInfo {
            public string id { get; set; }
            public string name { get; set; }
            public string art_uri { get; set; }
        }
        public class PinsData {
            public List<PinsInfo> pin_list { get; set; }
        }
        /// <summary>
        /// Shape of a pin status reply as read by StoreState; data.pin_list holds the pins in index
        /// order.
        /// </summary>
        public class PinsInfoState {
            public string requestPath { get; set; }
            public string tag { get; set; }
            public PinsData data { get; set; }
            public string session { get; set; }
            public string room { get; set; }
        }

        public class RoomSelectRequest {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            public string media_id { get; set; }
            public string queue { get; set; }
            /// <summary>
            /// Every room select request asks for queue "now" and carries the given media id as
            /// media_id.
            /// </summary>
            public RoomSelectRequest(string Session, string Tag, string Room, string MediaId) {
                requestPath = "/room/select";
                session = Session;
                tag = Tag;
                room = Room;
                media_id = MediaId;
                queue = "now";
            }
        }
    }
}
