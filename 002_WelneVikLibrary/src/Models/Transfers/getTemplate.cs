/*
 * Wrapper around one template, created with a default template rather than null.
 */
namespace WelneVik.Library.Models.Transfers
{
    public class getTemplate
    {
        public template Template { get; set; }
        public getTemplate()
        {
            Template = new template();
        }
    }
}
