/*
 * Feeds spreadsheets through ValidateImportRecordsFromStream for users and for groups and checks
 * that each row gets its own validation messages while valid rows have their references resolved
 * to the seeded ids. Rows shorter than the header leave their trailing cells empty.
 */
using Administration.Data.Models.DTO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Administration.Data.Tests
{
    public class ValidateImportRecordsFromStreamTests
    {
        /// <summary>
        /// GroupReference1 and GroupRole1 form a numbered pair that links a user to one group with
        /// one role.
        /// </summary>
        public static readonly string[] UserHeader = { "FirstName", "LastName", "Email", "OrgReference", "OrganisationRole", "ExternalIdentifier", "GroupReference1", "GroupRole1" };
        public static readonly string[] GroupHeader = { "Name(en)", "Name(nl)", "Description(en)", "Description(nl)", "StartDate", "EndDate", "OrgReference", "GroupTypeName" };

        [Fact]
        public async Task EachRowComesBackWithItsOwnErrorsAndTheValidRowsResolved()
        {
            using var database = new TestDatabase();

            var users = await database.Service.ValidateImportRecordsFromStream<UserRecord>(TestDatabase.WriteSheet(UserHeader,
                new[] { "Ann", "Smith", "ann@example.com", "ORG1", "Beheerder", "EXT1", "GRP1", "Member" },
                new[] { "Bob", null, "bob@example.com", "NOPE" },
                new[] { "Carl", null, "carl@example.com", "ORG1", "Admin", null, "GRP404", "Member" },
                new[] { "Dan", null, null, "ORG1", "Admin" },
                new[] { "Eve", null, "not-an-email", "ORG1", "Admin" }), database.TenantId.ToString());

            // Joining with "; " gives one string per row in row order, so a valid row shows as ""
            // and each invalid row shows its single message.
            Assert.Equal(new[]
            {
                "",
                "No organisation can be found with this reference.",
                "Group reference GRP404 doesn't relate to any groups",
                "The Email field is required.",
                "The Email field is not a valid e-mail address."
            }, users.Select(x => string.Join("; ", x.ValidationErrors)));
            var ann = users[0].ImportObject;
            // Ann's role "Beheerder" is the Dutch name of the Admin role, so roles resolve by name
            // in any seeded language.
            Assert.Equal(("Ann", "EXT1", database.OrganisationId, database.AdminRoleId), (ann.FirstName, ann.ExternalIdentifier, ann.OrganisationId, ann.RoleId));
            // The group reference GRP1 and role name Member become the group id mapped to the
            // Member role id.
            Assert.Equal(new Dictionary<System.Guid, System.Guid?> { [database.GroupId] = database.MemberRoleId }, ann.GroupRoleDictionary);

            // The group type is given as "Ploeg" in the first row and "Team" in the second, both
            // names of the one seeded type.
            var groups = await database.Service.ValidateImportRecordsFromStream<GroupRecord>(TestDatabase.WriteSheet(GroupHeader,
                new[] { "Support", "Ondersteuning", "Help desk", "Helpdesk", "2027-01-01", "2027-12-31", "ORG1", "Ploeg" },
                new[] { "Support", null, "Help desk", "Helpdesk", null, null, "ORG1", "Team" }), database.TenantId.ToString());

            Assert.True(groups[0].IsValid);
            Assert.Equal((database.OrganisationId, database.GroupTypeId, "Ondersteuning"), (groups[0].ImportObject.OrganisationId, groups[0].ImportObject.GroupTypeId, groups[0].ImportObject.Name["nl"]));
            Assert.Equal(2027, groups[0].ImportObject.EndDate.Value.Year);
            // Blank dates cause no error, so the missing Dutch name is the only message on the
            // second row.
            Assert.Equal(new[] { "Name is required for language: nl" }, groups[1].ValidationErrors);
        }
    }
}
