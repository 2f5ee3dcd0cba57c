// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Quickblox.Sdk.GeneralDataModel.Response;
using Quickblox.Sdk.Http;
using Quickblox.Sdk.Modules.UsersModule.Models;
using Quickblox.Sdk.Modules.UsersModule.Responses;

namespace Quickblox.Sdk
{
    /// <summary>Looks up the users in the in-memory store. Every call needs an open session (401 otherwise).</summary>
    public class UsersClient
    {
        private readonly ClientContext _context;

        internal UsersClient(ClientContext context)
        {
            _context = context;
        }

        /// <summary>The user with this id (200), or 404.</summary>
        public Task<HttpResponse<UserResponse>> GetUserByIdAsync(int userId)
        {
            if (!_context.HasSession)
            {
                return Respond.Failure<UserResponse>(HttpStatusCode.Unauthorized);
            }

            lock (QuickbloxStore.Gate)
            {
                var stored = QuickbloxStore.Users.FirstOrDefault(u => u.User.Id == userId);
                if (stored == null)
                {
                    return Respond.Failure<UserResponse>(HttpStatusCode.NotFound);
                }

                return Respond.With(HttpStatusCode.OK, new UserResponse { User = stored.User.Copy() });
            }
        }

        /// <summary>
        /// One page (numbered from 1) of the users that carry any of the tags, ordered by id (200).
        /// Page 0 is read as page 1, and a page size of 0 as 10.
        /// </summary>
        public Task<HttpResponse<PagedResponse<UserResponse>>> GetUserByTagsAsync(string[] tags, uint page, uint perPage)
        {
            if (!_context.HasSession)
            {
                return Respond.Failure<PagedResponse<UserResponse>>(HttpStatusCode.Unauthorized);
            }

            var pageNo = (int)Math.Max(page, 1u);
            var pageSize = perPage == 0 ? 10 : (int)Math.Min(perPage, 1000u);
            var wanted = tags ?? new string[0];

            lock (QuickbloxStore.Gate)
            {
                var matching = QuickbloxStore.Users
                    .Where(u => u.User.HasAnyTag(wanted))
                    .OrderBy(u => u.User.Id)
                    .ToList();

                var result = new PagedResponse<UserResponse>
                {
                    CurrentPage = pageNo,
                    PerPage = pageSize,
                    TotalEntries = matching.Count,
                    Items = matching
                        .Skip((pageNo - 1) * pageSize)
                        .Take(pageSize)
                        .Select(u => new UserResponse { User = u.User.Copy() })
                        .ToArray()
                };
                return Respond.With(HttpStatusCode.OK, result);
            }
        }

        /// <summary>
        /// Registers a user with a password (201) and returns it with its new id. Not called by
        /// the app; it is how users (with their full names and tags) get into the store besides
        /// logging in. A login already taken, or an empty login or password, gives 422.
        /// </summary>
        public Task<HttpResponse<UserResponse>> SignUpUserAsync(User user, string password)
        {
            if (!_context.HasSession)
            {
                return Respond.Failure<UserResponse>(HttpStatusCode.Unauthorized);
            }

            if (user == null || string.IsNullOrWhiteSpace(user.Login) || string.IsNullOrEmpty(password))
            {
                return Respond.Failure<UserResponse>((HttpStatusCode)422);
            }

            lock (QuickbloxStore.Gate)
            {
                if (QuickbloxStore.Users.Any(u => string.Equals(u.User.Login, user.Login, StringComparison.OrdinalIgnoreCase)))
                {
                    return Respond.Failure<UserResponse>((HttpStatusCode)422);
                }

                var stored = user.Copy();
                stored.Id = ++QuickbloxStore.LastUserId;
                QuickbloxStore.Users.Add(new StoredUser { User = stored, Password = password });
                return Respond.With(HttpStatusCode.Created, new UserResponse { User = stored.Copy() });
            }
        }
    }
}
