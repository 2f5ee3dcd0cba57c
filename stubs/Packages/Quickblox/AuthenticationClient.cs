// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Quickblox.Sdk.Http;
using Quickblox.Sdk.Modules.AuthModule.Response;
using Quickblox.Sdk.Modules.UsersModule.Models;

namespace Quickblox.Sdk
{
    /// <summary>Opens and closes sessions; the session opened last is the one the other clients use.</summary>
    public class AuthenticationClient
    {
        private readonly ClientContext _context;

        internal AuthenticationClient(ClientContext context)
        {
            _context = context;
        }

        /// <summary>Opens an application session with no user (201).</summary>
        public Task<HttpResponse<SessionResponse>> CreateSessionBaseAsync()
        {
            return Respond.With(HttpStatusCode.Created, new SessionResponse { Session = Open(0) });
        }

        /// <summary>
        /// Opens a session for the user with this login (201). This process has no server that
        /// registers chat users, so a login seen for the first time is registered here with the
        /// given password; later logins must give the same password (401 otherwise). An empty
        /// login or password is refused with 422.
        /// </summary>
        public Task<HttpResponse<SessionResponse>> CreateSessionWithLoginAsync(string login, string password)
        {
            if (string.IsNullOrWhiteSpace(login) || string.IsNullOrEmpty(password))
            {
                return Respond.Failure<SessionResponse>((HttpStatusCode)422);
            }

            int userId;
            lock (QuickbloxStore.Gate)
            {
                var stored = QuickbloxStore.Users.FirstOrDefault(u => string.Equals(u.User.Login, login, StringComparison.OrdinalIgnoreCase));
                if (stored == null)
                {
                    stored = new StoredUser
                    {
                        User = new User { Id = ++QuickbloxStore.LastUserId, Login = login, FullName = login },
                        Password = password
                    };
                    QuickbloxStore.Users.Add(stored);
                }
                else if (stored.Password != password)
                {
                    return Respond.Failure<SessionResponse>(HttpStatusCode.Unauthorized);
                }

                userId = stored.User.Id;
            }

            return Respond.With(HttpStatusCode.Created, new SessionResponse { Session = Open(userId) });
        }

        /// <summary>Closes the session (200), or 404 when no session has this token.</summary>
        public Task<HttpResponse> DeleteSessionAsync(string token)
        {
            lock (QuickbloxStore.Gate)
            {
                if (token == null || !QuickbloxStore.Sessions.Remove(token))
                {
                    return Respond.Status(HttpStatusCode.NotFound);
                }
            }

            if (_context.Token == token)
            {
                _context.Token = null;
            }

            return Respond.Status(HttpStatusCode.OK);
        }

        private Session Open(int userId)
        {
            var token = Guid.NewGuid().ToString("N");
            lock (QuickbloxStore.Gate)
            {
                QuickbloxStore.Sessions[token] = userId;
            }

            _context.Token = token;
            return new Session { Token = token, UserId = userId };
        }
    }
}
