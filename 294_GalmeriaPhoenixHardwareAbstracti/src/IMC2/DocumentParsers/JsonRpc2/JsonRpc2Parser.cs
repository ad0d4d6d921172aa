/*
 * Reads and writes JSON-RPC 2.0 documents with Json.NET. An incoming request needs a non-blank
 * method, id and params.version. A response needs jsonrpc "2.0", a non-blank id, and exactly one
 * of a well-formed error or a result. Each Try method first validates, then reparses the document,
 * and turns any exception into false with its out value left at the default. An outgoing request
 * is built as jsonrpc, method, params holding version and data, and id, with a new GUID as the id.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.DocumentParsers.JsonRpc2
{
    internal class JsonRpc2Parser : IDocumentParser
    {
        /// <summary>
        /// Returns null for a null document, unparsable JSON, or a missing method. This method runs
        /// no structural validation, so it also reads the method from documents that other methods
        /// here reject.
        /// </summary>
        public string GetMethodName(string document)
        {
            if (document == null)
            {
                return null;
            }

            try
            {
                JObject jObject = JObject.Parse(document);

                return (string) jObject["method"];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool TryGetDataVersion(string document, out string version)
        {
            version = null;

            // Validation has already required params.version to be non-blank, so a true result
            // always comes with a non-blank version.
            if (!IsSlimRequestDocumentValid(document))
            {
                return false;
            }

            try
            {
                JObject jObject = JObject.Parse(document);
                JToken param = jObject["params"];
                version = (string) param["version"];
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool TryDeserializeResponse<T>(string document, out T data)
        {
            data = default;

            // An error response passes validation but has no result token, so it ends in the null
            // check below and returns false.
            if (!IsResponseDocumentValid(document))
            {
                return false;
            }

            try
            {
                JObject jObject = JObject.Parse(document);
                var resultDataToken = jObject["result"];

                if (resultDataToken == null)
                {
                    return false;
                }

                // Only the result subtree is deserialized; the id and jsonrpc members are used
                // just for validation.
                data = JsonConvert.DeserializeObject<T>(resultDataToken.ToString());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false instead of throwing, for example when params.data is missing or cannot
        /// be deserialized to T.
        /// </summary>
        public bool TryDeserializeSlimRequest<T>(string document, out T data) where T : class
        {
            data = default;

            // Validation ensures params exists, because the version check reads it. After that,
            // only a missing data member can make the indexing below throw.
            if (!IsSlimRequestDocumentValid(document))
            {
                return false;
            }

            try
            {
                JObject jObject = JObject.Parse(document);
                string dataJsonString = jObject["params"]["data"].ToString();
                data = JsonConvert.DeserializeObject<T>(dataJsonString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool TryDeserializeError(string document, out ErrorDTO error)
        {
            error = null;

            // A successful response has no error token, so it passes validation and then returns
            // false at the null check.
            if (!IsResponseDocumentValid(document))
            {
                return false;
            }

            try
            {
                JObject jObject = JObject.Parse(document);
                var resultErrorToken = jObject["error"];

                if (resultErrorToken == null)
                {
                    return false;
                }

                error = JsonConvert.DeserializeObject<ErrorDTO>(resultErrorToken.ToString());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Null data throws, because the payload must be a value; the overload without data writes
        /// a null data member instead. T must serialize to a JSON object, because
        /// JObject.FromObject throws for arrays and primitive values.
        /// </summary>
        public string SerializeRequest<T>(T data, string methodName, string methodVersion)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data),
                    "Serialization cannot be performed with null value for data. Use SerializeRequest instead for empty param field");
            }

            // Produces
            // {"jsonrpc":"2.0","method":…,"params":{"version":…,"data":{…}},"id":"<guid>"}. Each
            // call gets a new GUID id.
            var requestJObject = new JObject(
                GetJsonRpc2JProperty(),
                GetMethodJProperty(methodName),
                GetParamsJProperty(methodVersion, JObject.FromObject(data)),
                GetIdJProperty(Guid.NewGuid().ToString())
            );
            return requestJObject.ToString();
        }

        public string SerializeRequest(string methodName, string methodVersion)
        {
            // params.version is still written here, so a request with no data still passes the
            // version check on a receiver that uses this class.
            var requestJObject = new JObject(
                GetJsonRpc2JProperty(),
                GetMethodJProperty(methodName),
                GetParamsJProperty(methodVersion, null),
                GetIdJProperty(Guid.NewGuid().ToString())
            );
            return requestJObject.ToString();
        }

        /// <summary>
        /// Used for incoming requests. Unlike a response, the jsonrpc member is not checked here.
        /// </summary>
        private bool IsSlimRequestDocumentValid(string document)
        {
            if (document == null)
            {
                return false;
            }

            try
            {
                JObject jObject = JObject.Parse(document);

                bool isMethodValid = HasValidMethodToken(jObject);
                bool isIdValid = HasValidIdToken(jObject);
                bool isVersionValid = HasValidVersionToken(jObject);

                return isMethodValid && isIdValid && isVersionValid;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool IsResponseDocumentValid(string document)
        {
            if (document == null)
            {
                return false;
            }


            try
            {
                JObject jObject = JObject.Parse(document);

                bool isJsonrpcValid = HasValidJsonrpcToken(jObject);
                bool isIdValid = HasValidIdToken(jObject);
                bool isErrorValid = HasValidErrorToken(jObject);
                bool isResultValid = HasValidResultToken(jObject);

                // Exactly one of error and result must hold. Both present gives false, and neither
                // gives false. An error object with a non-integer code, or with no message, counts
                // as absent, so on its own it makes the response invalid.
                return isJsonrpcValid && isIdValid && ((isErrorValid || isResultValid) && (!isErrorValid || !isResultValid));
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool HasValidJsonrpcToken(JObject jObject)
        {
            return (string) jObject["jsonrpc"] == "2.0";
        }

        private bool HasValidMethodToken(JObject jObject)
        {
            string method = (string) jObject["method"];
            return !string.IsNullOrWhiteSpace(method);
        }

        private bool HasValidIdToken(JObject jObject)
        {
            string id = (string) jObject["id"];
            return !string.IsNullOrWhiteSpace(id);
        }

        private bool HasValidVersionToken(JObject jObject)
        {
            string version = (string) jObject["params"]?["version"];
            return !string.IsNullOrWhiteSpace(version);
        }

        private bool HasValidErrorToken(JObject jObject)
        {
            var errorToken = jObject["error"];
            // Checks the token types: a code written as a string such as "400" fails even if it
            // holds a number.
            if (errorToken != null && errorToken["code"] is { Type: JTokenType.Integer } &&
                errorToken["message"] is { Type: JTokenType.String })
            {
                return true;
            }

            return false;
        }

        private bool HasValidResultToken(JObject jObject)
        {
            // Checks only that the key exists, so "result": null still counts as a result.
            return jObject.ContainsKey("result");
        }

        private JProperty GetJsonRpc2JProperty()
        {
            return new JProperty("jsonrpc", "2.0");
        }

        private JProperty GetMethodJProperty(string methodName)
        {
            return new JProperty("method", methodName);
        }

        private JProperty GetParamsJProperty(string methodVersion, object data)
        {
            var versionJProperty = new JProperty("version", methodVersion);
            // Null data is written as an explicit JSON null "data" member, not left out.
            var dataJproperty = new JProperty("data", data != null ? JObject.FromObject(data) : null);
            // A null or blank methodVersion is written as it is. A request read back by this class
            // would then fail HasValidVersionToken.
            return new JProperty("params", new JObject(versionJProperty, dataJproperty));
        }

        private JProperty GetIdJProperty(string id)
        {
            return new JProperty("id", id);
        }
    }
}
