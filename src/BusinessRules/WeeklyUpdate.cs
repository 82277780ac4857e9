/*
 * Declares a business-rules class that has only an empty parameterless constructor.
 */
using TeltaTec.DataAccess;

namespace TeltaTec.BusinessRules
{
    public class WeeklyUpdate
    {
        public WeeklyUpdate()
        {
        }
    }
}
