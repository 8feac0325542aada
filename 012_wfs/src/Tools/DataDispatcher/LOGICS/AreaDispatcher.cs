/*
 * Declares an empty dispatcher class that has no members.
 */
using Kingdee.ECP.Model;

namespace Kingdee.ECP.DataDispatcher
{
    public class AreaDispatcher
    {
    }
}
