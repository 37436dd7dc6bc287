/*
 * Plain holder for platform, model, brand, name and OS version strings; no behaviour.
 */
namespace WelneVik.Library.Models {
    public class device_info {
        public string platform { get; set; }
        public string model { get; set; }
        public string brand { get; set; }
        public string name { get; set; }
        public string os_version { get; set; }
    }
}
