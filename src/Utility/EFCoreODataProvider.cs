/*
 * Maps the administration model onto SQLite. TranslatedProperty values are stored as JSON text,
 * memberships live in a shared-type Membership table keyed by user and group, and tenant languages
 * carry shadow keys. The data services share one instance, and the SaveChangesAsync override
 * clears the change tracker after a failed save, so one failing record in an import leaves nothing
 * pending for the saves of the records after it.
 */
using Administration.Data.Contracts;
using Administration.Data.Models.Structure;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Synemex.Tenant.Core.Models;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Administration.Data.Utility
{
    /// <summary>
    /// The administration database over SQLite; the schema comes from this model
    /// (Database.EnsureCreated()).
    /// </summary>
    public class EFCoreODataProvider : DbContext
    {
        /// <summary>
        /// Read in OnConfiguring, so the connection string is taken when the context first needs a
        /// connection.
        /// </summary>
        private readonly IConnectionProvider _connectionProvider;

        public EFCoreODataProvider(IConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
        }

        public DbSet<Organisation> Organisations { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<GroupType> GroupTypes { get; set; }
        public DbSet<Group> Groups { get; set; }
        public DbSet<User> Users { get; set; }

        /// <summary>
        /// A user's membership of a group with the user's role in it: UserId, GroupId, GroupRoleId.
        /// </summary>
        public DbSet<Dictionary<string, object>> Memberships => Set<Dictionary<string, object>>("Membership");

        /// <summary>
        /// The tenants' languages; each row also holds the shadow properties TenantId and Id, the
        /// order in which the languages were added.
        /// </summary>
        public DbSet<LocalizationModel> TenantLanguages { get; set; }

        /// <summary>
        /// Runs when the context is first used; the SQLite connection string comes from the
        /// injected provider.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(_connectionProvider.ConnectionString);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Each translated value is stored as the JSON its ToString gives, for example
            // {"en":"Sales","nl":"Verkoop"}, and read back with default serializer options; the
            // explicit null picks an overload without an optional parameter, which an expression
            // tree cannot hold.
            var translated = new ValueConverter<TranslatedProperty, string>(
                value => value.ToString(),
                json => JsonSerializer.Deserialize<TranslatedProperty>(json, (JsonSerializerOptions)null));

            modelBuilder.Entity<Organisation>();
            modelBuilder.Entity<Role>().Property(x => x.Name).HasConversion(translated);
            modelBuilder.Entity<GroupType>().Property(x => x.Name).HasConversion(translated);
            modelBuilder.Entity<Group>(group =>
            {
                group.Property(x => x.Name).HasConversion(translated);
                group.Property(x => x.Description).HasConversion(translated);
                // Users, GroupRoleId and Role get no columns in the group table; a group role is
                // stored per membership in the Membership table.
                group.Ignore(x => x.Users);
                group.Ignore(x => x.GroupRoleId);
                group.Ignore(x => x.Role);
            });
            // Groups is filled and written by UserDataService through the Membership table, not by
            // EF Core.
            modelBuilder.Entity<User>().Ignore(x => x.Groups);

            // Memberships are plain dictionaries keyed by property name. The key UserId plus
            // GroupId allows one membership per user and group.
            modelBuilder.SharedTypeEntity<Dictionary<string, object>>("Membership", membership =>
            {
                membership.Property<Guid>("UserId");
                membership.Property<Guid>("GroupId");
                membership.Property<Guid?>("GroupRoleId");
                membership.HasKey("UserId", "GroupId");
                membership.HasOne<User>().WithMany().HasForeignKey("UserId");
                membership.HasOne<Group>().WithMany().HasForeignKey("GroupId");
                // GroupRoleId is nullable, so a membership may have no role in the group.
                membership.HasOne<Role>().WithMany().HasForeignKey("GroupRoleId");
            });

            modelBuilder.Entity<LocalizationModel>(language =>
            {
                // Id is the int key SQLite assigns on insert, so it records the order in which
                // languages were added.
                language.Property<int>("Id");
                language.Property<Guid>("TenantId");
                language.HasKey("Id");
            });
        }

        /// <summary>
        /// A save that fails leaves nothing tracked behind, so the next save does not retry it.
        /// </summary>
        public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            // SaveChangesAsync(CancellationToken) passes through this overload as well; the
            // synchronous SaveChanges does not.
            try
            {
                return await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
            }
            catch
            {
                // Detaches every tracked entity, not only the ones that failed, so a later save
                // writes only what is added after this point.
                ChangeTracker.Clear();
                throw;
            }
        }
    }
}
