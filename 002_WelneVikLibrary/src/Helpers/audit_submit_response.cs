/*
 * Reply parsed by Api.SubmitAudit on SUCCESS, holding the new audit reference.
 */
using WelneVik.Library.Models;

namespace WelneVik.Library.Helpers
{
	public class audit_submit_response
    {
        public string newAuditRef { get; set; }
        public audit_submit_response()
        {
        }
    }
}
