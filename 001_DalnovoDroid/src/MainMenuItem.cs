/*
 * Enumerates six menu choices, numbered from 0 in declaration order.
 */
namespace Dalnovo.Droid
{
    enum MainMenuItem
    {
        Settings,
        FAQ,
        Rate,
        Share,
        Contact,
        Imprint
    }
}
