/*
 * Wrapper for a list of planned_audit, which the constructor starts empty rather than null.
 */
using System.Collections.Generic;
using WelneVik.Library.Models;

namespace WelneVik.Library.Models.Transfers
{
    public class getPlannedAudits
    {
        public List<planned_audit> PlannedAudits { get; set; }
        public getPlannedAudits()
        {
            this.PlannedAudits = new List<planned_audit>();
        }
    }
}
