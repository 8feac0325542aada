/*
 * Holds one string that any code in the application can read or set.
 */
namespace Kingdee.UploadOrderStatus
{
    public static class Globals
    {
        public static string PropsString
        {
            get;
            set;
        }
    }
}
