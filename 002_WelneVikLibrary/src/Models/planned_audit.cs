///<summary>
/// Specifies the structure to hold a planned_audit
/// </summary>

namespace WelneVik.Library.Models {
    /// <summary>
    /// Links a planned entry to an audit id.
    /// </summary>
    public class planned_audit : base_database_model {
        public int AuditId { get; set; }
    }
}
