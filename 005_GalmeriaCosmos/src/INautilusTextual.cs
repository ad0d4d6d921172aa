/*
 * Opens a text protocol from a file, then sends commands and returns each reply with an int
 * result.
 */
namespace Galmeria.Cosmos
{
    public interface INautilusTextual
    {
        int OpenProtocol(string sFilename);
        int Send(string sCommand, out string sReceived);
    }
}
