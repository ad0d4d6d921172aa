using System;

using Newtonsoft.Json.Linq;

namespace Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs
{
    /// <summary>
    /// This Json Parser supports the messages and the data objects sent from the OpenTok JS API
    /// </summary>
    public class WebMessageJsonParser
    {
        private readonly string msgFieldId_msgId = "id";
        private readonly string msgFieldId_msgData = "data";

        /// <summary>
        /// Checks if a message string is valid
        /// </summary>
        public bool CanProcessMsg(string jsonAsStr)
        {
            // Only null or empty input is rejected here; malformed JSON is caught later by
            // ProcessMsg.
            bool result = true;

            if (string.IsNullOrEmpty(jsonAsStr))
            {
                return false;
            }

            return result;
        }
        /// <summary>
        /// Processes a json string using the native JObject.Parse function
        /// </summary>
        /// <returns>Null if there is an error</returns>
        public JObject ProcessMsg(string jsonAsStr)
        {
            try
            {
                return JObject.Parse(jsonAsStr);
            }
            catch (Exception)
            {
                // Any parse failure gives null instead of an exception, so bad input from the page
                // cannot throw to the caller.
                return null;
            }
        }

        /// <summary>
        /// Returns true only for a parseable object with a non-blank string id, an object-valued
        /// data field and a known id; otherwise msgObj stays null.
        /// </summary>
        public bool TryProcessMsg(string jsonAsStr, out WebMessageObject msgObj)
        {
            msgObj = null;

            if (!CanProcessMsg(jsonAsStr))
            {
                return false;
            }

            var jsonObj = ProcessMsg(jsonAsStr);
            if (jsonObj == null)
            {
                return false;
            }

            if (!IsMsgValid(jsonObj))
            {
                return false;
            }

            // IsMsgValid has already confirmed both fields are present, so indexing them here
            // cannot return null.
            if (!TryDeserialize(jsonObj[msgFieldId_msgId].Value<string>(), jsonObj[msgFieldId_msgData], out var deserializedMsgData))
            {
                return false;
            }

            msgObj = new WebMessageObject(jsonObj[msgFieldId_msgId].Value<string>(), jsonObj[msgFieldId_msgData], deserializedMsgData);
            return true;
        }

        /// <summary>
        /// Tries to deserialize the data based on the message Id. I.e., the message Id identifies the type of the data
        /// </summary>
        /// <returns>True on success. Otherwise, false on error</returns>
        private bool TryDeserialize(string msgId, JToken inputData, out object result)
        {
            result = null;

            try
            {
                if (WebMessageIdStr.ErrorOT == msgId)
                {
                    result = inputData.ToObject<ErrorOTMessageData>();
                }
                else if (WebMessageIdStr.DeviceList == msgId)
                {
                    result = inputData.ToObject<DeviceListMessageData>();
                }
                else
                {
                    // Unknown ids are rejected, so adding a message type means adding a branch
                    // here as well as in WebMessageIdStr.
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public bool IsMsgValid(JObject jsonObj)
        {
            if (jsonObj == null)
            {
                return false;
            }

            if (jsonObj.ContainsKey(msgFieldId_msgId) == false)
            {
                return false;
            }

            // The whitespace test below also covers empty strings, so this check adds nothing new.
            if (string.IsNullOrEmpty(jsonObj[msgFieldId_msgId]?.Value<string>()))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(jsonObj[msgFieldId_msgId]?.Value<string>()))
            {
                return false;
            }

            if (jsonObj.ContainsKey(msgFieldId_msgData) == false)
            {
                return false;
            }

            // Data must be a JSON object; an array or primitive such as "data": [] is rejected.
            if (jsonObj[msgFieldId_msgData].Type != JTokenType.Object)
            {
                return false;
            }

            return true;
        }
    }
}
