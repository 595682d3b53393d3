/*
 * An organisation, found by the Reference that sheets name.
 */
using System;

namespace Administration.Data.Models.Structure
{
    public class Organisation
    {
        public Guid OrganisationId { get; set; }
        public string Reference { get; set; }
    }
}
