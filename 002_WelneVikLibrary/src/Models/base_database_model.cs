/*
 * Base for the stored models here: an auto-increment id plus created and modified stamps, with
 * Save and Delete going through AppSettings.Database. Both report success or failure through an
 * MResult instead of throwing.
 */
using System;
using SQLite;
using System.Linq.Expressions;

namespace WelneVik.Library.Models {
    public class base_database_model {

        /// <summary>
        /// Zero means not yet inserted. sqlite-net's Insert writes the generated id back onto the
        /// object, so later saves take the update path.
        /// </summary>
        [AutoIncrement, PrimaryKey]
        public int id { get; set; }
        public DateTime created { get; set; }
        public DateTime modified { get; set; }

        [Ignore]
        public string CreatedDate { get { return created.ToString("dd/MM/yyyy HH:mm"); } }
        [Ignore]
        public string ModifiedDate { get { return modified.ToString("dd/MM/yyyy HH:mm"); } }

        public base_database_model() {
            id = 0;
            created = DateTime.Now;
            modified = DateTime.Now;

        }

        public MResult Save() {
            // The result starts as ERROR and becomes SUCCESS only after the database call returns;
            // on an exception, data carries the message, otherwise it stays true.
            MResult result = new MResult();
            result.status = MResultStatus.ERROR;
            try {
                // Ids of 0 or below take the insert path, which also resets created.
                if (id > 0) {
                    modified = DateTime.Now;
                    AppSettings.Database.Update(this);
                } else {
                    created = DateTime.Now;
                    AppSettings.Database.Insert(this);
                    
                }
                result.status = MResultStatus.SUCCESS;
            } catch (Exception ex) {
                result.data = ex.Message;
            }
            return result;
        }

        public MResult Delete() {
            MResult result = new MResult();
            result.status = MResultStatus.ERROR;
            try {
                AppSettings.Database.Delete(this);
                result.status = MResultStatus.SUCCESS;
            } catch (Exception ex) {
                result.data = ex.Message;
            }
            return result;
        }

        public override bool Equals(object obj) {
            // Null or another type is not equal. Rows that are not yet inserted all have id 0, so
            // such a row equals only itself.
            base_database_model model = obj as base_database_model;
            if (model == null || model.GetType() != GetType()) return false;
            return id == 0 ? ReferenceEquals(this, model) : (id == model.id);
        }
    }
}
