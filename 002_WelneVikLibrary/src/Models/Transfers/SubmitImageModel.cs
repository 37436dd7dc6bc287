/*
 * Upload body for Api.SubmitImage; with no data contract attributes, each public property name
 * becomes a JSON key.
 */
namespace WelneVik.Library.Models.Transfers
{
    public class SubmitImageModel
    {
        public string AuditRef { get; set; }
        public string QuestionId { get; set; }
        public string AttachmentType { get; set; }
        public string AttachmentTitle { get; set; }
        public string AttachmentFile { get; set; }
    }
}
