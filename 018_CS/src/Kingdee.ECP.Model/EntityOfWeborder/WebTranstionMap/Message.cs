/*
 * Empty class whose only member is a public parameterless constructor.
 */
namespace Kingdee.ECP.Model
{
    public class Message
    {
        public Message()
        {

        }

    }
}
