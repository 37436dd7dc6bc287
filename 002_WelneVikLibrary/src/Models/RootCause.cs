/*
 * Wraps a root_cause_primary list that the constructor creates empty rather than null.
 */
using System.Collections.Generic;

namespace WelneVik.Library.Models {
    public class RootCause {
        public List<root_cause_primary> RootCausePrimary;

        public RootCause() {
            RootCausePrimary = new List<root_cause_primary>();
        }
    }
}
