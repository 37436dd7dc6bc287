/*
 * A headed group of audits; Audits returns this same list object.
 */
using System.Collections.Generic;
using WelneVik.Library.Models;

namespace WelneVik.Models
{
    public class PlannedAuditListItem : List<audit>
    {
        public string Heading { get; set; }
        public List<audit> Audits => this;
    }
}
