namespace LunaDevice
{
    /// <summary>
    /// Audio source of an audio manager route.
    /// </summary>
    public enum CACAMAudioSourceType : byte
    {
        Source_None = 0,
        Source_Mic1 = 1,
        Source_Mic2 = 2,
        Source_Remote_Jack_Left = 3,
    }

    /// <summary>
    /// Entity an audio manager route is clipped to.
    /// </summary>
    public enum CACAMAudioClipEntity : byte
    {
        Entity_none = 0,
    }

    /// <summary>
    /// Output channel an audio manager route is bound to.
    /// </summary>
    public enum CACAMChannelOutBinding : byte
    {
        ChannelOut_Phone = 0,
        ChannelOut_OBLE = 1,
    }
}
