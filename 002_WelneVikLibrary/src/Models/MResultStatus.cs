/*
 * Outcome codes for MResult; NOCONNECTION (-100) marks a request that threw in DoGetAsync or
 * DoPostAsync.
 */
namespace WelneVik.Library.Models
{
    public enum MResultStatus
    {
        SUCCESS = 1,
        ERROR = 2,
        NOTFOUND = 3,
        UNAUTHORISED = 4,
        NOCONNECTION = -100
    }
}
