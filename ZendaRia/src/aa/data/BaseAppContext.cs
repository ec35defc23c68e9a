/*
 * Empty application context with only a parameterless constructor; each Page receives one.
 */
namespace ZendaRia.aa.data
{
    public class BaseAppContext
    {


        public BaseAppContext()
        {

        }
    }
}
