/*
 * Serializes status requests for a room to JSON and caches each deserialized reply in states,
 * keyed by its room value. StoreState must have stored a reply for a room before any line or
 * artwork getter reads it, since the getters index states directly. ResetStates empties the cache,
 * so every room then needs a fresh reply.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SimplSharpTools.JsonObjects
{
	public class Metadata
	{
		// classes
        public class MetadataRequest
        {
            public string requestPath { get; set; }
            public string tag { get; set; }
            public string session { get; set; }
            public string room { get; set; }
            public int update { get; set; }

            public MetadataRequest(string Session, string Tag, string Room)
            {
                // Every request built here has the same fixed path and an update value of 1; only
                // the session, tag and room change from call to call.
                requestPath = "/V2/metadata/status";
                tag = Tag;
                session = Session;
                room = Room;
                update = 1;
            }
        }

        public class MetadataData
        {
            public string line_1 { get; set; }
            public string line_2 { get; set; }
            public string line_3 { get; set; }
            public string art_uri { get; set; }
        }

        public class MetadataState
        {
            public string requestPath { get; set; }
            public string tag { get; set; }
            public MetadataData metadata { get; set; }
            public string session { get; set; }
            public string room { get; set; }
        }

        // Variables
		public IDictionary<string, MetadataState> states = new Dictionary<string, MetadataState>();
		
		// Methods
		public Metadata(){}
		
        public string GetStatusRequest(string Session, string Tag, string Room)
        {
            var newMetadataRequest = new MetadataRequest(Session, Tag, Room);
            return JsonConvert.SerializeObject(newMetadataRequest);
        }

        /// <summary>
        /// A later reply for the same room overwrites the earlier one, so states keeps only the
        /// newest reply per room. The room is returned so the caller knows which entry changed. A
        /// reply whose room is null makes ContainsKey throw.
        /// </summary>
        public string StoreState(string input)
        {
            var state = JsonConvert.DeserializeObject<MetadataState>(input);
            var stateKey = state.room;
            
            if (states.ContainsKey(stateKey))
                states[stateKey] = state;
            else
                states.Add(stateKey, state);
            
            return stateKey;
        }

        public void ResetStates()
        {
            states.Clear();
        }

        /// <summary>
        /// Throws KeyNotFoundException if no reply for roomName is stored, and
        /// NullReferenceException if that reply had no metadata object; the other three getters
        /// behave the same way.
        /// </summary>
        public string GetMetadataLine1(string roomName)
        {
            return states[roomName].metadata.line_1;
        }

        public string GetMetadataLine2(string roomName)
        {
            return states[roomName].metadata.line_2;
        }

        public string GetMetadataLine3(string roomName)
        {
            return states[roomName].metadata.line_3;
        }

        public string GetArtworkUriMetadata(string roomName)
        {
            return states[roomName].metadata.art_uri;
        }

    }
}
