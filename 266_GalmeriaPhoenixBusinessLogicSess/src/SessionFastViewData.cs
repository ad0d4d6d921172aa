/*
 * Wraps fast-view bytes together with their format; both values are set only through the
 * constructor, because the setters are private.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

[DataContract]
public class SessionFastViewData
{
    public SessionFastViewData(byte[] data, SessionFastViewFormat format)
    {
        Data = data;
        Format = format;
    }

    [DataMember]
    public byte[] Data { get; private set; }

    [DataMember]
    public SessionFastViewFormat Format { get; private set; }
}
