/*
 * Pairs a status with a data payload, defaulting to success with data true.
 */
namespace WelneVik.Library.Models {
    public class MResult {
        public object data { get; set; }
        public MResultStatus status { get; set; }

        public MResult() {
            status = MResultStatus.SUCCESS;
            data = true;
        }
    }
}
