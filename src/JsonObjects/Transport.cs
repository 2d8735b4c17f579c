/*
 * Builds the JSON for transport requests (status, play, pause, shuffle, repeat, skip track) and
 * keeps the latest status reply for each room so its state can be read back. Each Get...Request
 * method wraps its arguments in a small request class with a fixed path and serializes it with
 * JsonConvert. StoreState deserializes a reply, files it under the room named inside that reply,
 * and returns that room so the caller knows which entry changed. Only one reply per room is kept,
 * so there is no change detection here. Booleans cross the boundary as integers: the getters
 * return 1 or 0, and the setters treat only 1 as true.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SimplSharpTools.JsonObjects
{
    public class Transport
    {

        /// <summary>
        /// Latest reply per room; a newer reply for the same room replaces the entry entirely, not
        /// field by field.
        /// </summary>
        public IDictionary<string, TransportState> states = new Dictionary<string, TransportState>();

        public Transport()
        {
        }

        public string GetStatusRequest(string Session, string Tag, string Room)
        {
            TransportStatusRequest tsr = new TransportStatusRequest(Session, Tag, Room);
            return JsonConvert.SerializeObject(tsr);
        }

        public void ResetStates()
        {
            states.Clear();
        }

        /// <summary>
        /// The room key comes from the reply, not from any request, so a reply with no room field
        /// gives a null key and Dictionary throws ArgumentNullException.
        /// </summary>
        public String StoreState(string input)
        {
            TransportState tState = JsonConvert.DeserializeObject<TransportState>(input);
            string myRoom = tState.room;

            if (states.ContainsKey(myRoom))
                states[myRoom] = tState;
            else
                states.Add(myRoom, tState);

            return myRoom;
        }

        public string GetTransportState(string roomName)
        {
            // Throws KeyNotFoundException for a room with no stored reply; the value is passed
            // through as sent, with no check against known states.
            return states[roomName].data.transport_state;
        }

        public int GetShuffleState(string roomName)
        {
            // Returns 1 for true and 0 for false, for use as a control signal.
            return states[roomName].data.shuffle ? 1 : 0;
        }

        public int GetRepeatState(string roomName)
        {
            return states[roomName].data.repeat ? 1 : 0;
        }

        public string GetPlayRequest(string Session, string Tag, string Room)
        {
            PlayRequest pr = new PlayRequest(Session, Tag, Room);
            return JsonConvert.SerializeObject(pr);
        }

        public string GetPauseRequest(string Session, string Tag, string Room)
        {
            PauseRequest pr = new PauseRequest(Session, Tag, Room);
            return JsonConvert.SerializeObject(pr);
        }

        public string GetSetShuffleRequest(string Session, string Tag, string Room, int ShuffleInt)
        {
            // Only exactly 1 means on: 0, 2 or -1 all send shuffle false.
            bool shuffleBool = (ShuffleInt == 1) ? true : false;
            SetShuffleRequest ssr = new SetShuffleRequest(Session, Tag, Room, shuffleBool);
            return JsonConvert.SerializeObject(ssr);
        }

        public string GetSetRepeatRequest(string Session, string Tag, string Room, int RepeatInt)
        {
            // Uses the same mapping as shuffle, so only 1 sends repeat true.
            bool repeatBool = (RepeatInt == 1) ? true : false;
            SetRepeatRequest srr = new SetRepeatRequest(Session, Tag, Room, repeatBool);
            return JsonConvert.SerializeObject(srr);
        }

        public string GetSkipTrackRequest(string Session, string Tag, string Room, int SkipTrack)
        {
            // SkipTrack is sent unchanged as skip_track, with no range check here.
            SkipTrackRequest sktr = new SkipTrackRequest(Session, Tag, Room, SkipTrack);
            return JsonConvert.SerializeObject(sktr);
        }

        public class TransportStatusRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            public int update { get; set; }

            /// <summary>
            /// The constructor sets update to 1 in every status request built here, as the source
            /// status request also does.
            /// </summary>
            public TransportStatusRequest(string Session, string Tag, string Room)
            {
                requestPath = "/V2/transport/status";
                session = Session;
                tag = Tag;
                room = Room;
                update = 1;
            }
        }

        public class TransportData
        {
            /// <summary>
            /// Kept as the raw string from the reply.
            /// </summary>
            public string transport_state { get; set; }
            /// <summary>
            /// Non-nullable, so a reply missing shuffle or repeat leaves false here rather than
            /// null, and the getters then return 0.
            /// </summary>
            public bool shuffle { get; set; }
            public bool repeat { get; set; }
        }

        public class TransportState
        {
            public string requestPath { get; set; }
            public string tag { get; set; }
            /// <summary>
            /// Null if the reply has no data field; every getter dereferences it and would then
            /// throw NullReferenceException.
            /// </summary>
            public TransportData data { get; set; }
            public string session { get; set; }
            public string room { get; set; }
        }

        public class PlayRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }

            public PlayRequest(string Session, string Tag, string Room)
            {
                requestPath = "/V2/transport/play";
                session = Session;
                tag = Tag;
                room = Room;
            }
        }

        public class PauseRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }

            public PauseRequest(string Session, string Tag, string Room)
            {
                requestPath = "/V2/transport/pause";
                session = Session;
                tag = Tag;
                room = Room;
            }
        }

        public class SetShuffleRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            public bool shuffle { get; set; }

            public SetShuffleRequest(string Session, string Tag, string Room, bool Shuffle)
            {
                requestPath = "/V2/transport/set_shuffle";
                session = Session;
                tag = Tag;
                room = Room;
                shuffle = Shuffle;
            }
        }

        public class SetRepeatRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            public bool repeat { get; set; }

            public SetRepeatRequest(string Session, string Tag, string Room, bool Repeat)
            {
                requestPath = "/V2/transport/set_repeat";
                session = Session;
                tag = Tag;
                room = Room;
                repeat = Repeat;
            }
        }

        public class SkipTrackRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            public int skip_track { get; set; }

            public SkipTrackRequest(string Session, string Tag, string Room, int SkipTrack)
            {
                requestPath = "/V2/transport/skip_track";
                session = Session;
                tag = Tag;
                room = Room;
                skip_track = SkipTrack;
            }
        }


    }
}
