/*
 * Wrapper around a settings object, created with a fresh settings instance so Settings starts
 * non-null.
 */
namespace WelneVik.Library.Models.Transfers
{
    public class syncAppSettings
    {
        public settings Settings { get; set; }
        public syncAppSettings()
        {
            this.Settings = new settings();
        }
    }
}
