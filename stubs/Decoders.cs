// Stand-ins for IntelCoder (the hardware decoder library) and Decoder (the live decoder library),
// as SearchOne calls them. No decoder of either kind is opened here (FFCoder decodes every frame),
// so there is nothing for their Free and LiveDecoder_DISCONNECT to release.
public static class IntelCoder
{
    public static void Free(int idx)
    {
    }
}

public static class Decoder
{
    public static void LiveDecoder_DISCONNECT(int idx)
    {
    }
}
