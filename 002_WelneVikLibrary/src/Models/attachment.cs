/*
 * Persists a file attached to an answered question; its Url is a local file path that GetBase64
 * reads into AttachmentFile.
 */
using System;
using WelneVik.Library.Models;
using SQLite;
using System.IO;

namespace WelneVik.Library.Models
{
    public class attachment : base_database_model
    {
        public String AttachmentType { get; set; }
        public String AttachmentTitle { get; set; }
        public String AttachmentFile { get; set; }
        public String Url { get; set; }

        public String Thumbnail { get; set; }

        public int AnsweredQuestionId { get; set; }

        /// <summary>
        /// Added by CheckDatabaseUpgrades with default 0 for rows from older databases.
        /// </summary>
        public int Uploaded { get; set; }

        [Ignore]
        public String QuestionTitle { get; set; }

        public attachment()
        {
            this.AttachmentType = "";
            this.AttachmentTitle = "";
            this.AttachmentFile = "";
            this.Url = "";
        }

        /// <summary>
        /// Reads the whole file into memory and stores it as Base64; any failure, such as a missing
        /// file or an empty Url, leaves AttachmentFile empty instead of throwing.
        /// </summary>
        public void GetBase64()
        {
            FileStream imageFile = null;
            try
            {
                imageFile = new FileStream(this.Url, FileMode.Open, FileAccess.Read);

                byte[] imageData = new byte[imageFile.Length];

                imageFile.Read(imageData, 0, System.Convert.ToInt32(imageFile.Length));

                imageFile.Close();

                this.AttachmentFile = System.Convert.ToBase64String(imageData);
            }
            catch
            {
                imageFile?.Close();
                this.AttachmentFile = "";
            }
        }

        public void SaveThumbnail()
        {
        }
    }
}
