/*
 * Links an account id to a template id as one persisted row; both default to empty and zero.
 */
using System;
using WelneVik.Library.Models;
using SQLite;

namespace WelneVik.Library.Models
{
    public class account_template_link : base_database_model
    {
        public String AccountId { get; set; }
        public int TemplateId { get; set; }
        
        public account_template_link() 
        {
            this.AccountId = "";
            this.TemplateId = 0;
        }

    }
}
