using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

namespace SimplSharpTools.JsonObjects
{   
    /// <summary>
    /// Holds the last topology reply and the nested room list built from it; ParseTopology must run
    /// after StoreState before any roomList query reflects the new reply.
    /// </summary>
    public class Topology
    {
        // Classes    
        public class TopologyRequest
        {
            public string requestPath { get; set; }
            public string tag { get; set; }
            public string session { get; set; }
            public int update { get; set; }

            /// <summary>
            /// Fields are serialized by name, so property names here must match the keys the audio
            /// system expects; update is always sent as 1.
            /// </summary>
            public TopologyRequest(string Session, string Tag)
            {
                requestPath = "/V2/topology/status";
                tag = Tag;
                session = Session;
                update = 1;
            }
        }

        public class TopologyRoom
        {
            public string name { get; set; }
            public string udn { get; set; }
            public string location { get; set; }
            public List<string> staticZoneReceivers { get; set; }
            public List<string> listeners { get; set; }
        }

        public class TopologyData
        {
            public List<TopologyRoom> rooms { get; set; }
        }


        public class TopologyState
        {
            public string requestPath { get; set; }
            public string tag { get; set; }
            public TopologyData data { get; set; }
            public string session { get; set; }
        }

        public class RoomListEntry
        {
            public RoomListEntry(string Name, int Indentation, bool IsRoomListening)
            {
                name = Name;
                indentation = Indentation;
                isRoomStreamGroupLead = false;
                isRoomListening = IsRoomListening;
                isRepeatedStream = false;
            }
            public string name { get; set; }
            public int indentation { get; set; }
            public bool isRoomStreamGroupLead { get; set; }
            public bool isRoomListening { get; set; }
            public bool isRepeatedStream { get; set; }
        }

        // Variables
        TopologyState state = new TopologyState();
        /// <summary>
        /// Starts empty so the first reply always compares as changed.
        /// </summary>
        string prevState = "";

        // Control point current room name selections
        List<string> ControlPointRoomSelections = new List<string>(new string[8]);
 
        /// <summary>
        /// Flat list shown on panels; indentation 1 is a room stream, 2 a member or group zone, 3 a
        /// zone under a repeated group.
        /// </summary>
        List<RoomListEntry> roomList = new List<RoomListEntry>();
        /// <summary>
        /// Keyed by room name, so two rooms with the same name and static zone receivers make Add
        /// throw during parsing.
        /// </summary>
        Dictionary<string, List<string>> kustomStreams = new Dictionary<string, List<string>>();
        List<string> allKustomZones = new List<string>();

        // Methods
        public Topology() { }

        public string GetStatusRequest(string Session, string Tag)
        {
            var newTopologyRequest = new TopologyRequest(Session, Tag);
            return JsonConvert.SerializeObject(newTopologyRequest);
        }

        /// <summary>
        /// Returns 1 when the raw text differs from the last stored reply, 0 when identical;
        /// comparison is by exact string, so reordered keys count as a change.
        /// </summary>
        public int CompareWithCurrentState(string input)
        {
            var result = Object.Equals(prevState, input); //"false" if different and "True" if the same
            if(result)
                return 0;//When result is "True"
            else return 1; // when the result is "False"
        }

        /// <summary>
        /// Replaces the whole state; a reply without data or rooms leaves later queries throwing on
        /// null.
        /// </summary>
        public void StoreState(string input)
        {
            state = JsonConvert.DeserializeObject<TopologyState>(input);
            prevState = input; 
        }

        /// <summary>
        /// The selection list has eight slots, so cpIndex must be 0 to 7 or the indexer throws.
        /// </summary>
        public void SetControlPointRoom(int cpIndex, string roomName)
        {
            ControlPointRoomSelections[cpIndex] = roomName;
        }

        public string GetControlPointRoom(int cpIndex)
        {
            return ControlPointRoomSelections[cpIndex];
        }

        // methods
        public void ParseTopology()
        {
            // Every list is rebuilt from scratch, so entries from a previous topology never
            // survive a parse.
            roomList.Clear();

            // Assumes every room has non-null staticZoneReceivers and listeners lists; a missing
            // one throws inside the loops.
            var rooms = state.data.rooms;

            kustomStreams.Clear();
            allKustomZones.Clear();

            // get all the kustom streams and define the zones in those streams
            for (int i = 0; i < rooms.Count; i++)
            {
                if (rooms[i].staticZoneReceivers.Count > 0)
                {
                    var kustomZones = new List<string>();

                    for (int j = 0; j < rooms[i].staticZoneReceivers.Count; j++)
                    {
                        string zone_i_j = rooms[i].staticZoneReceivers[j];

                        // A zone shared by two groups is recorded once here but still appears
                        // under each group's own list.
                        if (allKustomZones.Contains(zone_i_j) == false)
                            allKustomZones.Add(zone_i_j);

                        kustomZones.Add(zone_i_j);
                    }

                    string groupName = rooms[i].name;
                    kustomStreams.Add(groupName, kustomZones);
                }
            }

            // get all the room listening (non-stream) zones
            var roomListeningZones = new Dictionary<string, List<string>>();
            var allDiscreteRoomListeners = new List<string>();

            string homeTheatreStreamMaster = "";        // Found to deal with a home theatre ruleset, below

            // make a dictionary containing all the room listening (non-stream) zones
            // - the key is the room streaming source and the entry is
            //    the list of zones associated with that source
            for (int i = 0; i < rooms.Count; i++)
            {
                int listenerCount = rooms[i].listeners.Count;
                var currentRoomListeners = new List<string>();

                for (int j = 0; j < listenerCount; j++)
                {
                    string listener_i_j = rooms[i].listeners[j];

                    // Listeners that are kustom zones are dropped here, so they are shown only
                    // beneath their kustom stream.
                    if (allKustomZones.Contains(listener_i_j) == false)
                    {
                        // listener is not a kustom stream
                        currentRoomListeners.Add(listener_i_j);
                        allDiscreteRoomListeners.Add(listener_i_j);
                    }
                }

                // Keyed by room name; a duplicate room name throws here.
                roomListeningZones.Add(rooms[i].name, currentRoomListeners);
            }

            // create a list that contains all the room streaming source names
            // avoid appending to this list room listening source names

            // in case there are "burner zones" that are in the kustom streams and are not streamed to directly,
            // we must build the room stream list first, in case a real stream zone name matches a zone name that
            // already exists within, e.g, an active home theatre

            var roomStreams = new List<string>();

            // A room becomes a top-level stream only if it is neither a kustom zone nor listening
            // to another room; for example A with listeners [B] gives streams [A], with B nested
            // under it.
            for (int i = 0; i < roomListeningZones.Count; i++)
            {
                var roomStreamName = roomListeningZones.ElementAt(i).Key;

                if (!allKustomZones.Contains(roomStreamName) && !allDiscreteRoomListeners.Contains(roomStreamName))
                    roomStreams.Add(roomStreamName);

            }

            // create the list used for room & zone selection

            for (int j = 0; j < roomStreams.Count; j++)
            {
                var roomName = roomStreams.ElementAt(j);

                // add the stream zone name, regular indentation
                var roomStreamEntry = new RoomListEntry(roomName, 1, false);
                roomList.Add(roomStreamEntry);

                // A room with no listeners that is not a kustom stream gets just its own level 1
                // entry.
                if (roomListeningZones[roomName].Count == 0)    // no members in the room group
                {
                    if (kustomStreams.ContainsKey(roomName))
                    {
                        // .. and if the room is a kustom zone replicant,
                        // ...add its zones without any prefix; but
                        // ...don't add a header for the group name

                        for (int i = 0; i < kustomStreams[roomName].Count; i++)
                        {
                            var zoneName = kustomStreams[roomName][i];
                            var zoneEntry = new RoomListEntry(zoneName, 2, true);
                            roomList.Add(zoneEntry);
                        }
                    }
                }
                else    // there are room group members
                {
                    // A kustom stream that also has listeners is marked as group lead and repeated
                    // at level 2, so its own zones sit at level 3 beneath that repeat.
                    if (kustomStreams.ContainsKey(roomName))   // it is a kustom zone replicant
                    {
                        // it is also a group, so
                        roomList[roomList.Count - 1].isRoomStreamGroupLead = true;

                        // set the group name to this name to deal with home theatres
                        homeTheatreStreamMaster = roomName;

                        // add the Zone Name again, with the group indentation
                        var repeatedStreamEntry = new RoomListEntry(roomName, 2, true);
                        repeatedStreamEntry.isRepeatedStream = true;
                        roomList.Add(repeatedStreamEntry);

                        // ...add its zones with a group indentation since it has a group of listeners
                        for (int i = 0; i < kustomStreams[roomName].Count; i++)
                        {
                            var zoneName = kustomStreams[roomName][i];
                            var zoneEntry = new RoomListEntry(zoneName, 3, true);
                            roomList.Add(zoneEntry);
                        }
                    }

                    // add the member zones to the room

                    var nonKustomStreamListeners = new List<string>();

                    // Member kustom streams are emitted first with their zones; plain members are
                    // held back and appended after, so nested groups precede single zones.
                    for (int i = 0; i < roomListeningZones[roomName].Count; i++)
                    {
                        var zoneName = roomListeningZones[roomName][i];
                        
                        // This lookup also matches the repeated group name if it is among its own
                        // listeners, adding it a second time.
                        if (kustomStreams.ContainsKey(zoneName))
                        {
                            var zoneEntry = new RoomListEntry(zoneName, 2, true);
                            roomList.Add(zoneEntry);

                            // ...add its zones with a group indentation since it has a group of listeners
                            for (int k = 0; k < kustomStreams[zoneName].Count; k++)
                            {
                                var subZoneName = kustomStreams[zoneName][k];
                                var subZoneEntry = new RoomListEntry(subZoneName, 3, true);
                                roomList.Add(subZoneEntry);
                            }

                        }
                        else
                            nonKustomStreamListeners.Add(zoneName);
                    }

                    // finally, add the remaining member zones that are not kustom streams
                    for (int i = 0; i < nonKustomStreamListeners.Count; i++)
                    {
                        var zoneName = nonKustomStreamListeners[i];
                        var zoneEntry = new RoomListEntry(zoneName, 2, true);
                        roomList.Add(zoneEntry);
                    }
                }
            }
        }

        public string GetRoomName(int index)
        {
            return roomList[index].name;
        }

        public int GetRoomIndentationLevel(int index)
        {
            return roomList[index].indentation;
        }

        /// <summary>
        /// Counts entries under a level 1 stream until the next level 1 entry; any other index
        /// returns 0.
        /// </summary>
        public int GetNumberOfListeners(int index)
        {
            if(roomList[index].indentation == 1)
            {
                int numListeners = 0;
                int currentIndentationLevel = 0;
                int entryIndex = index + 1;

                while(entryIndex < roomList.Count)
                {
                    int indentation = roomList[entryIndex].indentation;

                    // The first level 3 entry right after a level 2 entry is discounted, so each
                    // nested block of n zones adds n - 1 beyond its header; e.g. levels 2,3,3
                    // count as 2.
                    if ((indentation == 3) && (indentation == (currentIndentationLevel + 1)))
                        numListeners--;
 
                    // return if a new stream is detected
                    if (indentation == 1)
                        break;

                    currentIndentationLevel = indentation;

                    numListeners++;

                    entryIndex++;
                }

                return numListeners;
            }
            else
                return 0;
        }

        public int IsRoomStreamGroupLead(int index)
        {
            if (roomList[index].isRoomStreamGroupLead == true)
                return 1;
            else
                return 0;
        }

        public int IsRoomRepeatedStream(int index)
        {
            if (roomList[index].isRepeatedStream == true)
                return 1;
            else
                return 0;
        }

        public int IsRoomKustomStream(string roomName)
        {
            if (kustomStreams.Keys.Contains(roomName))
                return 1;
            else
                return 0;
        }

        public int IsRoomKustomZone(string roomName)
        {
            if (allKustomZones.Contains(roomName))
                return 1;
            else
                return 0;
        }

        public int GetNumberOfRoomSelectionItems()
        {
            return roomList.Count;
        }

        public int ContainsUdn(string udn)
        {
            for (int i = 0; i < state.data.rooms.Count; i++)
            {
                if (state.data.rooms[i].udn == udn)
                    return 1;
            }

            return 0;
        }

        public int ContainsRoomName(string roomName)
        {
            for (int i = 0; i < state.data.rooms.Count; i++)
            {
                if (state.data.rooms[i].name == roomName)
                    return 1;
            }

            return 0;
        }

        /// <summary>
        /// An unknown udn leaves roomName empty, which normally falls through to the not-found
        /// result of the name lookup.
        /// </summary>
        public int GetRoomIndexFromUdn(string udn)
        {
            // Gets the room name from UDN
            string roomName = "";
            for (int i = 0; i < state.data.rooms.Count; i++)
            {
                if (state.data.rooms[i].udn == udn)
                {
                    roomName = state.data.rooms[i].name;
                    break;
                }
            }

            return GetRoomIndexFromRoomName(roomName);
        }

        /// <summary>
        /// Returns a 1-based position for list controls and 100 when the name is absent, so a list
        /// of 100 or more entries makes 100 ambiguous.
        /// </summary>
        public int GetRoomIndexFromRoomName(string roomName)
        {
            // Returns the index of a given room name from the ListControl's Items List
            for (int i = 0; i < roomList.Count; i++)
            {
                if (roomList[i].name == roomName)
                {
                    return i + 1;
                }
            }
            return 100;
        }

        public string GetUdn(string roomName)
        {
            for (int i = 0; i < state.data.rooms.Count; i++)
            {
                if (state.data.rooms[i].name == roomName)
                {
                    return state.data.rooms[i].udn;
                }
            }
            // Empty string signals no room with that name; GetLocation uses "not found" instead.
            return "";
        }

        public string GetLocation(string roomName)
        {
            for (int i = 0; i < state.data.rooms.Count; i++)
            {
                if (state.data.rooms[i].name == roomName)
                {
                    return state.data.rooms[i].location;
                }
            }
            return "not found";
        }

        public int GetNumberOfRoomsInTopology()
        {
            // Counts rooms in the stored reply, which can differ from the number of room list
            // entries.
            return state.data.rooms.Count();
        }

        public string GetRoomNameFromTopology(int index)
        {
            return state.data.rooms[index].name;
        }


    }

}
