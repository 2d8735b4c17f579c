/*
 * Builds JSON request strings for volume status, set, step and mute calls, and caches parsed
 * volume status replies per room. Each request type is a nested class whose constructor fixes its
 * requestPath, and a Get…Request method serializes it with Json.NET. StoreState deserializes a
 * reply and files it in the states dictionary under its room. GetVolume, GetMuteState and
 * ToggleMuteState then read that room's entry, so a reply for the room has to be stored first.
 * ToggleMuteState's result is in the 1/0 form GetSetMuteRequest takes, which lets the two be
 * chained to flip mute.
 */
using System.Collections.Generic;
using Crestron.SimplSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace SimplSharpTools.JsonObjects
{
    public class Volume
    {

        /// <summary>
        /// One entry per room name, taken from the reply's room field; ResetStates empties it.
        /// </summary>
        public IDictionary<string, VolumeState> states = new Dictionary<string, VolumeState>();
        

        public Volume()
        {
        }

        public string GetStatusRequest(string Session, string Tag, string Room)
        {
            VolumeStatusRequest dataObject = new VolumeStatusRequest(Session, Tag, Room);
            return JsonConvert.SerializeObject(dataObject);
        }

        public string StoreState(string input)
        {
            // Malformed JSON throws from Json.NET before the dictionary is touched.
            VolumeState state = JsonConvert.DeserializeObject<VolumeState>(input);
            string rm = state.room;
            // Update-or-insert keeps one entry per room when status replies repeat.
            if (states.ContainsKey(rm))
                states[rm] = state;
            else states.Add(rm, state);
            // Returns the room key so the caller knows which room's values to read next.
            return rm;
        }

        public void ResetStates()
        {
            states.Clear();
        }

        public string GetVolume(string roomName)
        {
            // Returns the stored integer as text, e.g. volume 35 gives "35". An unknown room
            // throws KeyNotFoundException, and a reply without "data" throws
            // NullReferenceException.
            return states[roomName].data.volume.ToString();
        }

        public int GetMuteState(string roomName)
        {
            return (states[roomName].data.mute ?1:0);
        }
        
        public int ToggleMuteState(string roomName)
        {
            // Returns the opposite of the stored mute state. For example, when muted it returns 0,
            // and passing that 0 to GetSetMuteRequest sends mute false.
            return (states[roomName].data.mute ? 0 : 1);
        }

        public string GetSetVolRequest(string Session, string Tag, string Room, int Volume)
        {
            // The volume is sent as given; no range is checked here.
            SetVolRequest dataObject = new SetVolRequest(Session, Tag, Room, Volume);
            return JsonConvert.SerializeObject(dataObject);
        }

        public string GetStepVolRequest(string Session, string Tag, string Room, int VolumeStep)
        {
            // The step is passed through unchanged with any sign, and Json.NET writes it under the
            // key volume_step.
            StepVolRequest dataObject = new StepVolRequest(Session, Tag, Room, VolumeStep);
            return JsonConvert.SerializeObject(dataObject);
        }

        public string GetSetMuteRequest(string Session, string Tag, string Room, int MuteInt)
        {
            // Only exactly 1 sends mute true; every other value sends false.
            bool MuteBool = ((MuteInt == 1) ? true : false);
            SetMuteRequest dataObject = new SetMuteRequest(Session, Tag, Room, MuteBool);
            return JsonConvert.SerializeObject(dataObject);
        }

        public class VolumeStatusRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            /// <summary>
            /// Always set to 1 by the constructor, so every status request carries update:1.
            /// </summary>
            public int update { get; set; }

            public VolumeStatusRequest(string Session, string Tag , string Room)
            {
                requestPath = "/V2/volume/status";
                session = Session;
                tag = Tag;
                room = Room;
                update = 1;
            }
        }

        //data JSON response

        public class VolumeData
        {
            /// <summary>
            /// Both properties default to false and 0 when the reply leaves them out.
            /// </summary>
            public bool mute { get; set; }
            public int volume { get; set; }

            public VolumeData()
            {
            }
        }

        //requestPath and data JSON response 
        public class VolumeState
        {
            /// <summary>
            /// Shape of a status reply. room is what StoreState uses as the dictionary key.
            /// </summary>
            public string requestPath { get; set; }
            public string tag { get; set; }
            public VolumeData data { get; set; }
            public string session { get; set; }
            public string room { get; set; }

            public VolumeState() { }
        }

        public class SetVolRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            public int volume { get; set; }

            public SetVolRequest(string Session, string Tag, string Room, int Volume)
            {
                requestPath = "/V2/volume/set_vol";
                session = Session;
                tag = Tag;
                room = Room;
                volume = Volume;
            }

        }
        public class StepVolRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            public int volume_step { get; set; }

            public StepVolRequest(string Session, string Tag, string Room, int VolumeStep)
            {
                requestPath = "/V2/volume/step_vol";
                session = Session;
                tag = Tag;
                room = Room;
                volume_step = VolumeStep;
            }

        }
        public class SetMuteRequest{
            /// <summary>
            /// Property names become the JSON keys, so renaming one changes the request body.
            /// </summary>
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            public bool mute { get; set; }

            public SetMuteRequest(string Session, string Tag, string Room, bool Mute)
            {
                requestPath = "/V2/volume/set_mute";
                session = Session;
                tag = Tag;
                room = Room;
                mute = Mute;
            }

        }
    }
}
