/*
 * Carries a single memInfo string; no behaviour.
 */
namespace WelneVik.Library.Models {
    public class checkmeminfo {
        public string memInfo { get; set; }
    }
}
