/*
 * Holds one score band for a template: audit.CalculateScore picks the first band whose inclusive
 * lower-to-upper range holds a section or template score and stores it as CurrentScore.
 */
using SQLite;

namespace WelneVik.Library.Models {
    public class score : base_database_model {
        public double ScoreValueLower { get; set; }
        public double ScoreValueUpper { get; set; }
        public string ScoreTitle { get; set; }
        public string ScoreColor { get; set; }
        public int TemplateId { get; set; }


        public score()
        {
            ScoreValueLower = 0;
            ScoreValueUpper = 0;
            ScoreTitle = "";
            ScoreColor = "";
            TemplateId = 0;
        }

    }
}
