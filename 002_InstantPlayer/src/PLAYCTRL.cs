/*
 * Playback control commands, numbered 0 to 7 in declaration order.
 */
namespace InstantPlayer
{
    public enum PLAYCTRL
    {
        PLAY,
        STOP,
        FAST,
        SLOW,
        NEXT,
        PREV_I,
        BACK,
        NEXT_I,
    };
}
