/*
 * Builds the JSON for source status and source selection requests, and keeps per-room copies of
 * status replies so the caller can read the source list and current source and detect when the
 * data changed. StoreState files each reply under the room it names and moves that room's former
 * reply into prevStates, and HaveAvailableSourcesChanged compares the two. The getters index
 * states by room name and throw KeyNotFoundException for a room not yet stored. ResetStates
 * empties both maps together, so they keep the same set of room keys.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SimplSharpTools.JsonObjects
{
    public class Sources
    {
        /// <summary>
        /// Latest reply per room, keyed by the reply's own room field.
        /// </summary>
        public IDictionary<string, SourcesState> states = new Dictionary<string, SourcesState> { };
        /// <summary>
        /// The reply before the latest one for each room; after a room's first reply it holds an
        /// empty SourcesState whose data is null.
        /// </summary>
        public IDictionary<string, SourcesState> prevStates = new Dictionary<string, SourcesState> { };

        public Sources()
        {
        }

        public string GetStatusRequest(string Session, string Tag, string Room)
        {
            SourcesStatusRequest ssr = new SourcesStatusRequest(Session, Tag, Room);
            return JsonConvert.SerializeObject(ssr);
        }

        public string StoreState(string input)
        {
            SourcesState sState = JsonConvert.DeserializeObject<SourcesState>(input);
            string myRoom = sState.room;

            // On the first reply for a room a blank placeholder goes into prevStates, so the
            // change check compares against null data. For example, a first reply with a source
            // list serializes its data to an object while the placeholder's data serializes to
            // null, so HaveAvailableSourcesChanged returns 1.
            if (states.ContainsKey(myRoom))
            {
                prevStates[myRoom] = states[myRoom];
                states[myRoom] = sState;
            }
            else
            {
                prevStates.Add(myRoom, new SourcesState());
                states.Add(myRoom, sState);
            }

            return myRoom;
        }

        /// <summary>
        /// Compares the data of the room's last two replies. Returns 1 or 0 for a control signal.
        /// Throws KeyNotFoundException for a room with no stored reply.
        /// </summary>
        public int HaveAvailableSourcesChanged(string roomName)
        {
            // Comparing the serialized JSON compares every nested value, including list order,
            // with no custom equality on SourcesData; two replies listing the same sources in a
            // different order count as changed.
            return (JsonConvert.SerializeObject(states[roomName].data) == JsonConvert.SerializeObject(prevStates[roomName].data)) ? 0 : 1;
        }

        public void ResetStates()
        {
            prevStates.Clear();
            states.Clear();
        }

        public int GetNumberOfSources(string roomName)
        {
            // Throws if the stored reply had no data or no visible_sources, since either would be
            // null after deserializing.
            return states[roomName].data.visible_sources.Count();
        }

        public string GetSourceSystemName(string roomName, int sourceIndex)
        {
            // sourceIndex is zero-based into visible_sources; a value outside 0 to
            // GetNumberOfSources minus one throws ArgumentOutOfRangeException.
            return states[roomName].data.visible_sources[sourceIndex].system_name;
        }

        public string GetSourceDisplayName(string roomName, int sourceIndex)
        {
            return states[roomName].data.visible_sources[sourceIndex].display_name;
        }

        public string GetCurrentSourceSystemName(string roomName)
        {
            return states[roomName].data.current_source.system_name;
        }

        public string GetCurrentSourceDisplayName(string roomName)
        {
            return states[roomName].data.current_source.display_name;
        }

        public string GetCurrentSourceType(string roomName)
        {
            return states[roomName].data.current_source.type;
        }

        public string GetSetSourceBySystemNameRequest(string Session, string Tag, string Room, string SystemName)
        {
            SetSourceBySystemNameRequest ssbsn = new SetSourceBySystemNameRequest(Session, Tag, Room, SystemName);
            return JsonConvert.SerializeObject(ssbsn);
        }

        public class SourcesStatusRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            public int update { get; set; }

            public SourcesStatusRequest(string Session, string Tag, string Room)
            {
                requestPath = "/V2/sources/status";
                session = Session;
                tag = Tag;
                room = Room;
                update = 1;
            }
        }

        public class VisibleSource
        {
            public string system_name { get; set; }
            public string display_name { get; set; }
            public string type { get; set; }
        }

        public class SourcesData
        {
            public List<VisibleSource> visible_sources { get; set; }
            public VisibleSource current_source { get; set; }
        }

        public class SourcesState
        {
            public string requestPath { get; set; }
            public string tag { get; set; }
            public SourcesData data { get; set; }
            public string session { get; set; }
            public string room { get; set; }
        }

        public class SetSourceBySystemNameRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            public string system_name { get; set; }

            public SetSourceBySystemNameRequest(string Session, string Tag, string Room, string SystemName)
            {
                requestPath = "/V2/sources/set_source_by_system_name";
                session = Session;
                tag = Tag;
                room = Room;
                system_name = SystemName;
            }
        }
    }
}
