/*
 * Wrapper around one audit, which the constructor fills with a new default audit.
 */
using WelneVik.Library.Models;

namespace WelneVik.Library.Models.Transfers
{
    public class submitCompleteAudit
    {
        public audit Audit { get; set; }
        public submitCompleteAudit()
        {
            Audit = new audit();
        }
    }
}
