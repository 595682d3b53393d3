/*
 * A user import row: ten sheet columns naming the user, the organisation and its role, an external
 * identifier and up to two group memberships. Email is the one field marked required and must have
 * the form of an address. Three ExcelIgnore fields are not columns: an organisation id, a role id,
 * and a map from group id to an optional group-role id.
 */
using Administration.Data.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Administration.Data.Models.DTO
{
    /// <summary>
    /// One sheet row of a user import; the column order follows the property order.
    /// </summary>
    public class UserRecord : IImportRecord
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        [Required]
        [EmailAddress]
        public string Email { get; set; }
        public string OrgReference { get; set; }
        public string OrganisationRole { get; set; }
        public string ExternalIdentifier { get; set; }
        /// <summary>
        /// Each numbered pair is one membership: a group reference with the name of the user's role
        /// in that group.
        /// </summary>
        public string GroupReference1 { get; set; }
        public string GroupRole1 { get; set; }
        public string GroupReference2 { get; set; }
        public string GroupRole2 { get; set; }

        [ExcelIgnore]
        public Guid OrganisationId { get; set; }
        [ExcelIgnore]
        public Guid RoleId { get; set; }
        [ExcelIgnore]
        public Dictionary<Guid, Guid?> GroupRoleDictionary { get; set; }

        public string GetOrganisationReference()
        {
            return OrgReference;
        }
    }
}
