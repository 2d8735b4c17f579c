/*
 * Builds JSON request strings for product status and standby calls, and caches parsed status
 * replies per room. Requests are built as nested objects and turned into JSON with Json.NET.
 * Replies go through StoreState, which files them in the states dictionary under their room field,
 * and the getters read from there. A room's reply must be stored before GetStandbyState is asked
 * about it, and RoomStateStored gives the 1/0 answer callers can check first.
 */
using System.Collections.Generic;
using Crestron.SimplSharp;
using Newtonsoft.Json; 
using Newtonsoft.Json.Linq;


namespace SimplSharpTools.JsonObjects
{
    public class Product
    {

        /// <summary>
        /// Keyed by the room name taken from each stored reply, so it holds at most one reply per
        /// room.
        /// </summary>
        public IDictionary<string, ProductState> states = new Dictionary<string, ProductState>();


        public Product()
        {
        }

        public string GetStatusRequest(string Session, string Tag, string Room)
        {
            ProductRequest dataObject = new ProductRequest(Session, Tag, Room);
            // Json.NET writes the properties in declaration order, e.g.
            // {"requestPath":"/V2/product/status","tag":"t","session":"s","room":"r","update":1}.
            return JsonConvert.SerializeObject(dataObject);
        }

        public string StoreState(string input)
        {
            // Malformed JSON makes Json.NET throw here, and nothing in states changes.
            ProductState state = JsonConvert.DeserializeObject<ProductState>(input);
            string rm = state.room;
            // Update-or-insert, so a newer reply for a room replaces the older one instead of
            // throwing on a duplicate key.
            if (states.ContainsKey(rm))
                states[rm] = state;
            else states.Add(rm, state);
            return rm;
        }

        public int RoomStateStored(string roomName)
        {
            // Gives 1 or 0 instead of a bool, in the same int form as GetStandbyState.
            return (states.ContainsKey(roomName) ? 1 : 0);
        }

        public void ResetStates()
        {
            states.Clear();
        }

        public int GetStandbyState(string roomName)
        {
            // Indexes the dictionary directly, so a room never stored or removed by ResetStates
            // throws KeyNotFoundException. A reply without a "data" object leaves data null and
            // throws NullReferenceException.
            return (states[roomName].data.standby ? 1 : 0);
        }

        public string GetSetStandbyRequest(string Session, string Tag, string Room, int StandbyInt)
        {
            // Only exactly 1 means standby on; 0, 2 or -1 all send false.
            bool StandbyBool = ((StandbyInt == 1) ? true : false);
            SetStandbyRequest dataObject = new SetStandbyRequest(Session, Tag, Room, StandbyBool);
            return JsonConvert.SerializeObject(dataObject);
        }

        public class ProductRequest
        {
            public string requestPath { get; set; }
            public string tag { get; set; }
            public string session { get; set; }
            public string room { get; set; }
            public int update { get; set; }

            public ProductRequest(string Session, string Tag, string Room)
            {
                requestPath = "/V2/product/status";
                tag = Tag;
                session = Session;
                room = Room;
                update = 1;
            }
        }

        //data JSON response

        public class ProductData
        {
            public bool standby { get; set; }

            public ProductData()
            {
            }
        }

        //requestPath and data JSON response 
        public class ProductState
        {
            /// <summary>
            /// Json.NET fills these by matching reply keys to property names, and keys with no
            /// matching property are ignored.
            /// </summary>
            public string requestPath { get; set; }
            public string tag { get; set; }
            public ProductData data { get; set; }
            public string session { get; set; }
            public string room { get; set; }
            public ProductState() { }
        }


        public class SetStandbyRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }
            public string room { get; set; }
            public bool standby { get; set; }

            public SetStandbyRequest(string Session, string Tag, string Room, bool Standby)
            {
                requestPath = "/V2/product/set_standby";
                session = Session;
                tag = Tag;
                room = Room;
                standby = Standby;
            }

        }

    }
}
