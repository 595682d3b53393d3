using System;
using System.Collections.Generic;

namespace Administration.Data.Models.Structure
{
    public class Group
    {
        public Guid GroupId { get; set; }
        public string Reference { get; set; }
        public Guid TenantId { get; set; }
        public Guid OrganisationId { get; set; }
        public Organisation Organisation { get; set; }
        public Guid GroupTypeId { get; set; }
        public GroupType GroupType { get; set; }
        public TranslatedProperty Name { get; set; }
        public TranslatedProperty Description { get; set; }
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        public bool Archived { get; set; }
        public bool Integrated { get; set; }
        public List<User> Users { get; set; }

        /// <summary>
        /// A user's role in this group; set only where the group stands for a membership of
        /// User.Groups, and stored with the membership, not with the group.
        /// </summary>
        public Guid? GroupRoleId { get; set; }
        public Role Role { get; set; }
    }
}
