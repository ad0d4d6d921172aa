/*
 * Implements IDocumentParser by passing every call straight to one JsonRpc2Parser instance.
 * JSON-RPC 2.0 is therefore the only document format handled, and replacing that field changes the
 * wire format for every caller.
 */
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.DocumentParsers.JsonRpc2;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.DocumentParsers
{
    internal class DocumentParser : IDocumentParser
    {
        /// <summary>
        /// One parser is created per DocumentParser and reused. Its methods parse each document
        /// anew, so it keeps nothing between calls.
        /// </summary>
        private readonly IDocumentParser jsonRpc2Parser = new JsonRpc2Parser();

        public string GetMethodName(string document)
        {
            return jsonRpc2Parser.GetMethodName(document);
        }

        public bool TryGetDataVersion(string document, out string version)
        {
            return jsonRpc2Parser.TryGetDataVersion(document, out version);
        }

        public bool TryDeserializeResponse<T>(string document, out T data)
        {
            return jsonRpc2Parser.TryDeserializeResponse(document, out data);
        }

        public string SerializeRequest<T>(T data, string methodName, string methodVersion)
        {
            return jsonRpc2Parser.SerializeRequest(data, methodName, methodVersion);
        }

        public string SerializeRequest(string methodName, string methodVersion)
        {
            return jsonRpc2Parser.SerializeRequest(methodName, methodVersion);
        }

        public bool TryDeserializeSlimRequest<T>(string document, out T data) where T : class
        {
            return jsonRpc2Parser.TryDeserializeSlimRequest(document, out data);
        }

        public bool TryDeserializeError(string document, out ErrorDTO error)
        {
            return jsonRpc2Parser.TryDeserializeError(document, out error);
        }
    }
}
