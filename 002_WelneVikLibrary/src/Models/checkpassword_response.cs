/*
 * Carries credentialsValid, held as a string rather than a bool.
 */
namespace WelneVik.Library.Models {
    public class checkpassword_response {
        public string credentialsValid { get; set; }
    }
}
