/*
 * Reads and writes users together with their group memberships. A membership is a row of the
 * Membership table, not a mapped part of User, so reading takes a second query and stitches the
 * rows onto each user as Group objects, and writing adds one row per entry of User.Groups. Both
 * methods go through the shared context, whose save clears tracked changes when it fails.
 */
using Administration.Data.Contracts;
using Administration.Data.Models.Structure;
using Administration.Data.Utility;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Administration.Data.Services
{
    public class UserDataService : IUserDataService
    {
        private readonly EFCoreODataProvider _dbContext;

        public UserDataService(EFCoreODataProvider dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Each user comes with Organisation, Role and Groups, one group per membership with its
        /// GroupId and GroupRoleId.
        /// </summary>
        public async Task<List<User>> GetUsersByTenantId(Guid tenantId)
        {
            // Groups is ignored in the model, so it cannot be loaded with Include here and is
            // filled from the second query.
            var users = await _dbContext.Users
                .Where(x => x.TenantId == tenantId)
                .Include(x => x.Organisation)
                .Include(x => x.Role)
                .ToListAsync();
            var userIds = users.Select(x => x.UserId).ToList();
            // The id list becomes an IN condition; a tenant without users gives an empty list and
            // no memberships.
            var memberships = await _dbContext.Memberships
                .Where(x => userIds.Contains(EF.Property<Guid>(x, "UserId")))
                .ToListAsync();

            foreach (var user in users)
            {
                // Each Group built here holds only GroupId and GroupRoleId, with every other field
                // left at its default; a user without memberships gets an empty list.
                user.Groups = memberships
                    .Where(x => (Guid)x["UserId"] == user.UserId)
                    .Select(x => new Group { GroupId = (Guid)x["GroupId"], GroupRoleId = (Guid?)x["GroupRoleId"] })
                    .ToList();
            }

            return users;
        }

        /// <summary>
        /// Stores the user for the tenant with a membership for each of user.Groups.
        /// </summary>
        public async Task<User> CreateUser(User user, string unusedText, string tenantId, bool unusedFlag)
        {
            // The new id is set before the membership rows are built, so each row carries it as
            // UserId.
            user.UserId = Guid.NewGuid();
            user.TenantId = Guid.Parse(tenantId);
            _dbContext.Users.Add(user);

            // user.Groups must be set; an empty list stores the user alone, and two entries for
            // the same group clash on the membership key.
            foreach (var group in user.Groups)
            {
                _dbContext.Memberships.Add(new Dictionary<string, object>
                {
                    ["UserId"] = user.UserId,
                    ["GroupId"] = group.GroupId,
                    ["GroupRoleId"] = group.GroupRoleId
                });
            }

            // One save writes the user and all its memberships together; when it fails the context
            // drops every tracked change and the error is rethrown.
            await _dbContext.SaveChangesAsync();
            return user;
        }
    }
}
