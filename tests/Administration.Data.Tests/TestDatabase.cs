/*
 * Builds a throwaway SQLite database in its own temp folder, seeds one tenant with organisation,
 * roles, group type and group, and wires the real data services into an ImportExportService for
 * tests. The id properties are filled by initializers before the constructor body runs, so the
 * seed rows and the tests share the same Guids. The static helpers turn row arrays into an
 * in-memory workbook and read a workbook's first sheet back as text. Dispose must release the
 * database and the connection pools before the folder can be deleted.
 */
using Administration.Data.Models.Structure;
using Administration.Data.Services;
using Administration.Data.Utility;
using ClosedXML.Excel;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging.Abstractions;
using Synemex.Tenant.Core.Models;
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Administration.Data.Tests
{
    /// <summary>
    /// ImportExportService on the real data services over a SQLite file in a temp folder, with one
    /// tenant (languages en, nl), organisation ORG1 with roles Admin/Beheerder and Member/Lid, group
    /// type Team/Ploeg and group GRP1.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        /// <summary>
        /// Each instance gets a fresh folder, so tests never share a database file.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        public TestDatabase()
        {
            Db = new EFCoreODataProvider(new ConnectionProvider("Data Source=" + Path.Combine(_folder, "administration.db")));
            // Creates the schema from the model on the empty file; without it the seed inserts
            // have no tables.
            Db.Database.EnsureCreated();
            foreach (var name in new[] { "en", "nl" })
            {
                var language = new LocalizationModel { Name = name };
                Db.Add(language);
                // The language rows get the test tenant's id by property name through the change
                // tracker, not through the object.
                Db.Entry(language).Property("TenantId").CurrentValue = TenantId;
            }
            Db.Add(new Organisation { OrganisationId = OrganisationId, Reference = "ORG1" });
            Db.Add(new Role { RoleId = AdminRoleId, OrganisationId = OrganisationId, Name = Translated("Admin", "Beheerder") });
            Db.Add(new Role { RoleId = MemberRoleId, OrganisationId = OrganisationId, Name = Translated("Member", "Lid") });
            Db.Add(new GroupType { GroupTypeId = GroupTypeId, OrganisationId = OrganisationId, Name = Translated("Team", "Ploeg") });
            Db.Add(new Group { GroupId = GroupId, Reference = "GRP1", TenantId = TenantId, OrganisationId = OrganisationId, GroupTypeId = GroupTypeId, Name = Translated("Sales", "Verkoop"), Description = Translated("Sales team", "Verkoopteam") });
            // One save writes all seed rows together, before any service reads them.
            Db.SaveChanges();

            Users = new UserDataService(Db);
            Groups = new GroupDataService(Db);
            Service = new ImportExportService(new ConnectionProvider(""), new JsonSerializerOptions(), new OrganisationDataService(Db), new GroupTypeDataService(Db),
                Groups, Users, new RoleDataService(Db), new TenantDataService(Db), Db, NullLogger<ImportExportService>.Instance);
        }

        public Guid TenantId { get; } = Guid.NewGuid();
        public Guid OrganisationId { get; } = Guid.NewGuid();
        public Guid AdminRoleId { get; } = Guid.NewGuid();
        public Guid MemberRoleId { get; } = Guid.NewGuid();
        public Guid GroupTypeId { get; } = Guid.NewGuid();
        public Guid GroupId { get; } = Guid.NewGuid();
        public EFCoreODataProvider Db { get; }
        public UserDataService Users { get; }
        public GroupDataService Groups { get; }
        public ImportExportService Service { get; }

        /// <summary>
        /// Both language keys match the seeded languages en and nl, so every translated seed value
        /// is complete.
        /// </summary>
        public static TranslatedProperty Translated(string en, string nl) => new TranslatedProperty { ["en"] = en, ["nl"] = nl };

        /// <summary>The cell texts of the first sheet of a workbook, row by row.</summary>
        public static string[][] ReadSheet(byte[] workbook)
        {
            using var sheet = new XLWorkbook(new MemoryStream(workbook));
            var range = sheet.Worksheet(1).RangeUsed();
            // Every row is cut to the used range's column count, so rows come back the same
            // length, with "" for empty cells.
            return range.Rows().Select(row => row.Cells(1, range.ColumnCount()).Select(cell => cell.GetString()).ToArray()).ToArray();
        }

        /// <summary>A workbook whose first sheet holds these rows; a null cell stays empty.</summary>
        public static MemoryStream WriteSheet(params string[][] rows)
        {
            using var workbook = new XLWorkbook();
            var sheet = workbook.Worksheets.Add("Import");
            for (int row = 0; row < rows.Length; row++)
            {
                for (int column = 0; column < rows[row].Length; column++)
                {
                    if (rows[row][column] != null)
                    {
                        // Cells are written as text, so dates and numbers reach the importer as
                        // strings such as "2027-01-01".
                        sheet.Cell(row + 1, column + 1).Value = rows[row][column];
                    }
                }
            }
            var stream = new MemoryStream();
            workbook.SaveAs(stream);
            // Rewinds the stream so the importer reads the workbook from its first byte.
            stream.Position = 0;
            return stream;
        }

        public void Dispose()
        {
            Db.Dispose();
            // Pooled SQLite connections can keep the database file open after Db is disposed;
            // clearing them lets the folder be deleted.
            SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }
    }
}
