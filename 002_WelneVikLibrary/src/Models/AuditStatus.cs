/*
 * Numbered from 1, so an unset value (0) matches no named state.
 */
namespace WelneVik.Library.Models
{
	public enum AuditStatus
	{
        NotStarted = 1, Incomplete = 2, Unsubmitted = 3
	}
}
