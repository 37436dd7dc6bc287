/*
 * Holds a standard row linked to a settings row by configurationId; settings saves and loads it.
 */
using SQLite;

namespace WelneVik.Library.Models {
    public class standard : base_database_model {
        public int StandardId { get; set; }
        public string StandardTitle { get; set; }
        public int configurationId { get; set; }

        public standard() {
            StandardId = 0;
            StandardTitle = "";
            configurationId = 0;
        }
    }
}
