/*
 * Carries credentialsValid, held as a string rather than a bool.
 */
namespace WelneVik.Library.Models {
    public class checkmeminfo_response {
        public string credentialsValid { get; set; }
    }
}
