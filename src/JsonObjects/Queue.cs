/*
 * Serializes queue status requests for a room to JSON and caches each deserialized reply in
 * states, keyed by its room value, so IsQueueEmpty can answer per room. StoreState must have
 * stored a reply for a room before IsQueueEmpty is called for it. ResetStates clears every room.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace SimplSharpTools.JsonObjects
{
    public class Queue
    {
        // Classes
        public class QueueStatusRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            public int update { get; set; }
            public QueueStatusRequest(string Session, string Tag, string Room)
            {
                // The path is fixed, and update is always sent as 1, whatever the caller passes.
                requestPath = "/V2/queue/status";
                session = Session;
                tag = Tag;
                room = Room;
                update = 1;
            }
        }

        public class QueueData
        {
            public int queue_length { get; set; }
        }

        public class QueueState
        {
            public string requestPath { get; set; }
            public string tag { get; set; }
            public QueueData data { get; set; }
            public string session { get; set; }
            public string room { get; set; }
        }

        // Variables
        public IDictionary<string, QueueState> states = new Dictionary<string, QueueState>();

        // Methods
        public Queue() { }

        public string GetStatusRequest(string Session, string Tag, string Room)
        {
            var newQueueStatusRequest = new QueueStatusRequest(Session, Tag, Room);
            return JsonConvert.SerializeObject(newQueueStatusRequest);
        }

        public void ResetStates()
        {
            states.Clear();
        }

        /// <summary>
        /// A later reply for the same room replaces the earlier one, and that room name is
        /// returned. A null room makes ContainsKey throw.
        /// </summary>
        public string StoreState(string input)
        {
            QueueState state = JsonConvert.DeserializeObject<QueueState>(input);
            var stateKey = state.room;
            if (states.ContainsKey(stateKey))
                states[stateKey] = state;
            else
                states.Add(stateKey, state);
            return stateKey;
        }

        /// <summary>
        /// Returns an int flag, not a bool: a queue_length of 0 gives 1, and a queue_length of 3
        /// gives 0. An unknown room throws KeyNotFoundException, and a reply without data throws
        /// NullReferenceException.
        /// </summary>
        public int IsQueueEmpty(string roomName)
        {
            int retVal = 0;

            if (states[roomName].data.queue_length == 0)
                retVal = 1;

            return retVal;
        }


    }
}
