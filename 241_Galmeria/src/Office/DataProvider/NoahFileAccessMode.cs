/*
 * Access modes for a NOAH file: read-only, read-write, or sequential write only.
 */
namespace Galmeria.Office.DataProvider
{
    public enum NoahFileAccessMode
    {
        ReadOnly,
        ReadWrite,
        SequentialWriteOnly
    }
}
