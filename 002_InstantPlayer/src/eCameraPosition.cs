/*
 * Three camera mounting positions, numbered 0 to 2 in declaration order.
 */
namespace InstantPlayer
{
    public enum eCameraPosition
    {
        E_CPOS_WALL,
        E_CPOS_CEILING,
        E_CPOS_GROUND
    };
}
