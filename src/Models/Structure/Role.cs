using System;

namespace Administration.Data.Models.Structure
{
    /// <summary>
    /// A role of an organisation, held by a user in the organisation or in a group.
    /// </summary>
    public class Role
    {
        public Guid RoleId { get; set; }
        public Guid OrganisationId { get; set; }
        public TranslatedProperty Name { get; set; }
    }
}
