/*
 * Plain string holder for account, user, device and failure-reason values. It has no logic, and
 * every field starts as null.
 */
namespace WelneVik.Library.Models {
    public class checkusername_response {
        public string accountId { get; set; }
        public string memInfoQuestion { get; set; }
        public string ssoUser { get; set; }
        public string userDeviceGuid { get; set; }
        public string failReason { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string emailAddress { get; set; }
        public string userName { get; set; }

    }
}
