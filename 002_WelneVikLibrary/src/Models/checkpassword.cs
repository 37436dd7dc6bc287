/*
 * Plain holder for a user name and password; no behaviour.
 */
namespace WelneVik.Library.Models {
    public class checkpassword {
        public string userName { get; set; }
        public string password { get; set; }
    }
}
