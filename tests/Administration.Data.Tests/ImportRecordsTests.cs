/*
 * Runs validation and import end to end for users and groups. The user sheet has a row naming a
 * role that does not exist and a row that is correct, and every parsed record goes to
 * ImportRecords whether it is valid or not. The failing record yields an Error message, the next
 * still an Information message, so one failure does not stop the rest. Afterwards only Ann is
 * stored, with the ids her names resolve to and one membership, and the new group carries its
 * organisation, group type and both languages.
 */
using Administration.Data.Models.DTO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Administration.Data.Tests
{
    public class ImportRecordsTests
    {
        [Fact]
        public async Task ValidatedRecordsAreStoredAndAFailedOneIsReportedWithoutStoppingTheOthers()
        {
            using var database = new TestDatabase();
            var tenantId = database.TenantId.ToString();
            // The first row's role name does not exist in ORG1, so creating that user fails.
            var users = await database.Service.ValidateImportRecordsFromStream<UserRecord>(TestDatabase.WriteSheet(ValidateImportRecordsFromStreamTests.UserHeader,
                new[] { "Nora", null, "nora@example.com", "ORG1", "No such role" },
                new[] { "Ann", "Smith", "ann@example.com", "ORG1", "Admin", "EXT1", "GRP1", "Lid" }), tenantId);
            var groups = await database.Service.ValidateImportRecordsFromStream<GroupRecord>(TestDatabase.WriteSheet(ValidateImportRecordsFromStreamTests.GroupHeader,
                new[] { "Support", "Ondersteuning", "Help desk", "Helpdesk", null, null, "ORG1", "Team" }), tenantId);

            // All ImportObjects are passed, including any that failed validation.
            var userResult = await database.Service.ImportRecords(users.Select(x => x.ImportObject).ToList(), tenantId);
            var groupResult = await database.Service.ImportRecords(groups.Select(x => x.ImportObject).ToList(), tenantId);

            // One message per record, in input order: the failed Nora first, then Ann.
            Assert.Equal(new[] { "Error", "Information" }, userResult.Messages.Select(x => x.MessageType));
            Assert.StartsWith("Error occurred while creating UserRecord", userResult.Messages[0].Message);
            Assert.Equal(new[] { "Information" }, groupResult.Messages.Select(x => x.MessageType));

            // Only Ann is stored; the failed save left no row of Nora behind.
            var ann = Assert.Single(await database.Users.GetUsersByTenantId(database.TenantId));
            Assert.Equal(("ann@example.com", database.OrganisationId, database.AdminRoleId), (ann.Email, ann.OrganisationId, ann.RoleId));
            var membership = Assert.Single(ann.Groups);
            // The membership holds the ids that GRP1 and Lid resolve to.
            Assert.Equal((database.GroupId, database.MemberRoleId), (membership.GroupId, membership.GroupRoleId));

            // The new group is found by its English name among the tenant's groups, with its
            // organisation loaded.
            var support = Assert.Single(await database.Groups.GetGroupsByTenantId(database.TenantId), x => x.Name["en"] == "Support");
            Assert.Equal(("ORG1", database.GroupTypeId, "Helpdesk"), (support.Organisation.Reference, support.GroupTypeId, support.Description["nl"]));
        }
    }
}
