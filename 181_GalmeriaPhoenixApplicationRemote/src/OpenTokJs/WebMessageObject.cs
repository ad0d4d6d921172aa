/*
 * Holds one parsed page message: its id, the raw data token and the typed object deserialized from
 * that token.
 */
using Newtonsoft.Json.Linq;

namespace Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs
{
    public class WebMessageObject
    {
        private readonly string msgId;
        private JToken parsedJsonDataObj;
        private object deserializedMsgData;

        public WebMessageObject(string msgId, JToken parsedJsonDataObj, object deserializedMsgData)
        {
            this.msgId = msgId;
            this.parsedJsonDataObj = parsedJsonDataObj;
            this.deserializedMsgData = deserializedMsgData;
        }

        public string MsgId
        {
            get
            {
                // A null id reads as an empty string, so callers can compare ids without a null
                // check.
                return this.msgId ?? string.Empty;
            }
        }

        public object MsgData
        {
            get
            {
                return this.deserializedMsgData;
            }
        }

        public string ToJsonString()
        {
            // Prints only the data token, not the id, using Newtonsoft's default indented
            // formatting.
            return this.parsedJsonDataObj.ToString();
        }
    }
}
