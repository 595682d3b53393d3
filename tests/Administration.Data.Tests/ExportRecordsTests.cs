/*
 * Checks that each export holds a header row and one row per stored record of the tenant, and that
 * any record type other than UserRecord and GroupRecord is refused. The user is created directly
 * through the data service, so the test does not depend on import. The stored group comes from the
 * test database, and its translated fields appear in the export as their JSON text.
 */
using Administration.Data.Models.DTO;
using Administration.Data.Models.Structure;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace Administration.Data.Tests
{
    public class ExportRecordsTests
    {
        private class OtherRecord : IImportRecord
        {
            /// <summary>
            /// A record type that the export has no sheet layout for.
            /// </summary>
            public string GetOrganisationReference() => "ORG1";
        }

        [Fact]
        public async Task ExportHoldsOneRowPerStoredRecordAndRefusesOtherTypes()
        {
            using var database = new TestDatabase();
            await database.Users.CreateUser(new User { OrganisationId = database.OrganisationId, RoleId = database.AdminRoleId, FirstName = "Ann", Email = "ann@example.com",
                Groups = new List<Group> { new Group { GroupId = database.GroupId, GroupRoleId = database.MemberRoleId } } }, "", database.TenantId.ToString(), false);

            var users = TestDatabase.ReadSheet(await database.Service.ExportRecords<UserRecord>(database.TenantId));
            // Only the first six header cells are compared with the shared user header.
            Assert.Equal(ValidateImportRecordsFromStreamTests.UserHeader[..6], users[0][..6]);
            // An unset LastName exports as an empty cell; OrgReference and OrganisationRole come
            // back as the organisation's reference and the role's name.
            Assert.Equal(new[] { "Ann", "", "ann@example.com", "ORG1", "Admin" }, Assert.Single(users[1..])[..5]);

            var groups = TestDatabase.ReadSheet(await database.Service.ExportRecords<GroupRecord>(database.TenantId));
            Assert.Equal(new[] { "Name", "Description", "StartDate", "EndDate", "OrgReference", "GroupTypeName" }, groups[0]);
            // Translated fields export as their JSON text and unset dates as empty cells.
            Assert.Equal(new[] { "{\"en\":\"Sales\",\"nl\":\"Verkoop\"}", "{\"en\":\"Sales team\",\"nl\":\"Verkoopteam\"}", "", "", "ORG1", "Team" }, Assert.Single(groups[1..]));

            await Assert.ThrowsAsync<NotSupportedException>(() => database.Service.ExportRecords<OtherRecord>(database.TenantId));
        }
    }
}
