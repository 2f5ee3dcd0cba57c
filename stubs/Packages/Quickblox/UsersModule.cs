// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
using System;
using System.Linq;

namespace Quickblox.Sdk.Modules.UsersModule.Models
{
    /// <summary>A chat user as registered in the in-memory store.</summary>
    public class User
    {
        public int Id { get; set; }

        public string Login { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }

        /// <summary>Comma-separated tags, e.g. "staff,site-12".</summary>
        public string UserTags { get; set; }

        internal User Copy()
        {
            return (User)MemberwiseClone();
        }

        internal bool HasAnyTag(string[] tags)
        {
            var own = (UserTags ?? string.Empty)
                .Split(',')
                .Select(tag => tag.Trim())
                .Where(tag => tag.Length > 0);
            return own.Any(tag => tags.Any(wanted => string.Equals(tag, wanted == null ? null : wanted.Trim(), StringComparison.OrdinalIgnoreCase)));
        }
    }
}

namespace Quickblox.Sdk.Modules.UsersModule.Responses
{
    using Quickblox.Sdk.Modules.UsersModule.Models;

    public class UserResponse
    {
        public User User { get; set; }
    }
}
