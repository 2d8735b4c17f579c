/*
 * Builds the JSON for session create and destroy requests and keeps the reply to a create request,
 * from which the session id and tag are read back. StoreSessionInfo must run before GetSession or
 * GetTag, since until then sessionInfo is null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SimplSharpTools.JsonObjects
{
    public class Session
    {
        /// <summary>
        /// Replaced whole on each StoreSessionInfo call, so only the latest reply is kept.
        /// </summary>
        private SessionInfo sessionInfo;

        public Session()
        {
        }

        public string GetCreateRequest(string Tag)
        {
            CreateRequest cr = new CreateRequest(Tag);
            return JsonConvert.SerializeObject(cr);
        }

        public string GetDestroyRequest(string Session, string Tag)
        {
            DestroyRequest dr = new DestroyRequest(Session, Tag);
            return JsonConvert.SerializeObject(dr);
        }

        public void StoreSessionInfo(string input)
        {
            // JsonConvert fills only the SessionInfo properties that match fields in the reply;
            // reply fields with no matching property are skipped, and absent ones stay null.
            sessionInfo = JsonConvert.DeserializeObject<SessionInfo>(input);
        }

        public string GetSession()
        {
            return sessionInfo.session;
        }

        public string GetTag()
        {
            return sessionInfo.tag;
        }

        public class CreateRequest
        {
            public string requestPath { get; set; }
            public string tag { get; set; }

            /// <summary>
            /// The path is fixed for this request type, so the caller supplies only the tag.
            /// </summary>
            public CreateRequest(string Tag)
            {
                requestPath = "/session/create";
                tag = Tag;
            }
        }

        public class DestroyRequest
        {
            public string requestPath { get; set; }
            public string session { get; set; }
            public string tag { get; set; }

            public DestroyRequest(string Session, string Tag)
            {
                requestPath = "/session/destroy";
                session = Session;
                tag = Tag;
            }
        }

        public class SessionData
        {
            public string locale { get; set; }
            public List<object> filter { get; set; }
        }

        public class SessionInfo
        {
            public string requestPath { get; set; }
            public string tag { get; set; }
            public SessionData data { get; set; }
            public string session { get; set; }
        }
    }
}
