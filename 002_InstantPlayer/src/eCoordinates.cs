/*
 * Two coordinate modes, absolute and relative, numbered 0 and 1.
 */
namespace InstantPlayer
{
    public enum eCoordinates
    {
        E_COOR_ABSOLUTE,
        E_COOR_RELATIVE
    };
}
