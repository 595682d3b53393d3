/*
 * A stored user of one tenant, with one organisation and a role in it. Groups has no column of its
 * own: GetUsersByTenantId fills it from the Membership table and CreateUser writes it there, each
 * entry carrying only GroupId and GroupRoleId.
 */
using System;
using System.Collections.Generic;

namespace Administration.Data.Models.Structure
{
    public class User
    {
        public Guid UserId { get; set; }
        public Guid TenantId { get; set; }
        public Guid OrganisationId { get; set; }
        public Organisation Organisation { get; set; }
        public Guid RoleId { get; set; }
        public Role Role { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string ExternalIdentifier { get; set; }
        public bool Verified { get; set; }

        /// <summary>The user's memberships: each group with its GroupId and GroupRoleId.</summary>
        public List<Group> Groups { get; set; }
    }
}
