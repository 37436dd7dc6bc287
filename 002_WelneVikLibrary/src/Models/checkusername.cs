/*
 * Plain holder for a user name and a device ID; no behaviour.
 */
namespace WelneVik.Library.Models {
    public class checkusername {
        public string userName { get; set; }

        public string deviceID { get; set; }

    }
}
