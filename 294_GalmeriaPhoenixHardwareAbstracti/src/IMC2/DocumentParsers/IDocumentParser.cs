/*
 * Declares how custom-command documents are read and written: the method name and data version are
 * looked up, requests are serialized with or without payload, and responses, slim requests and
 * errors are deserialized Try-style.
 */
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.DocumentParsers
{
    internal interface IDocumentParser
    {
        string GetMethodName(string document);
        bool TryGetDataVersion(string document, out string version);
        bool TryDeserializeResponse<T>(string document, out T data);
        string SerializeRequest<T>(T data, string methodName, string methodVersion);
        string SerializeRequest(string methodName, string methodVersion);
        /// <summary>
        /// T is limited to reference types here, unlike TryDeserializeResponse.
        /// </summary>
        bool TryDeserializeSlimRequest<T>(string document, out T data) where T : class;
        bool TryDeserializeError(string document, out ErrorDTO error);
    }
}
