// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Quickblox.Sdk.GeneralDataModel.Filters;
using Quickblox.Sdk.Http;
using Quickblox.Sdk.Modules.ChatModule.Models;
using Quickblox.Sdk.Modules.ChatModule.Requests;
using Quickblox.Sdk.Modules.ChatModule.Responses;

namespace Quickblox.Sdk
{
    /// <summary>
    /// Dialogs and their message history in the in-memory store. Every call needs a logged-in
    /// user (401 otherwise), who sees only public groups and the dialogs they occupy.
    /// </summary>
    public class ChatClient
    {
        private const int DefaultLimit = 100;

        private readonly ClientContext _context;

        internal ChatClient(ClientContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The user's dialogs that pass the request's filter, most recently active first unless
        /// the filter sorts them, paged by Skip and Limit (200).
        /// </summary>
        public Task<HttpResponse<RetrieveDialogsResponse>> GetDialogsAsync(RetrieveDialogsRequest request)
        {
            var userId = _context.CurrentUserId;
            if (userId == null)
            {
                return Respond.Failure<RetrieveDialogsResponse>(HttpStatusCode.Unauthorized);
            }

            request = request ?? new RetrieveDialogsRequest();
            var skip = Math.Max(request.Skip, 0);
            var limit = request.Limit > 0 ? request.Limit : DefaultLimit;

            lock (QuickbloxStore.Gate)
            {
                var visible = QuickbloxStore.Dialogs
                    .Where(d => QuickbloxStore.CanSee(d, userId.Value))
                    .OrderByDescending(d => d.UpdatedAt);
                var matching = FilterAggregator.Apply(request.Filter, visible);

                var result = new RetrieveDialogsResponse
                {
                    TotalEntries = matching.Count,
                    Skip = skip,
                    Limit = limit,
                    Items = matching.Skip(skip).Take(limit).Select(d => d.Copy()).ToArray()
                };
                return Respond.With(HttpStatusCode.OK, result);
            }
        }

        /// <summary>
        /// The messages of the user's dialogs that pass the request's filter, in the order they
        /// were sent unless the filter sorts them, paged by Skip and Limit (200).
        /// </summary>
        public Task<HttpResponse<RetrieveMessagesResponse>> GetMessagesAsync(RetrieveMessagesRequest request)
        {
            var userId = _context.CurrentUserId;
            if (userId == null)
            {
                return Respond.Failure<RetrieveMessagesResponse>(HttpStatusCode.Unauthorized);
            }

            request = request ?? new RetrieveMessagesRequest();
            var skip = Math.Max(request.Skip, 0);
            var limit = request.Limit > 0 ? request.Limit : DefaultLimit;

            lock (QuickbloxStore.Gate)
            {
                var visibleDialogIds = new HashSet<string>(QuickbloxStore.Dialogs
                    .Where(d => QuickbloxStore.CanSee(d, userId.Value))
                    .Select(d => d.Id));
                var visible = QuickbloxStore.Messages.Where(m => visibleDialogIds.Contains(m.ChatDialogId));
                var matching = FilterAggregator.Apply(request.Filter, visible);

                var result = new RetrieveMessagesResponse
                {
                    Skip = skip,
                    Limit = limit,
                    Items = matching.Skip(skip).Take(limit).Select(m => m.Copy()).ToArray()
                };
                return Respond.With(HttpStatusCode.OK, result);
            }
        }

        /// <summary>
        /// Creates a dialog of the logged-in user with the comma-separated occupant ids (201).
        /// The creator is always an occupant. A private dialog needs exactly one other occupant,
        /// and if one with that person already exists it is returned instead of a new one; a
        /// group needs a name. Bad input gives 422.
        /// </summary>
        public Task<HttpResponse<Dialog>> CreateDialogAsync(string dialogName, DialogType dialogType, string occupantsIds)
        {
            var userId = _context.CurrentUserId;
            if (userId == null)
            {
                return Respond.Failure<Dialog>(HttpStatusCode.Unauthorized);
            }

            List<int> others;
            if (!TryParseIds(occupantsIds, out others) || !Enum.IsDefined(typeof(DialogType), dialogType))
            {
                return Respond.Failure<Dialog>((HttpStatusCode)422);
            }

            others.Remove(userId.Value);
            if (dialogType == DialogType.Private ? others.Count != 1 : string.IsNullOrWhiteSpace(dialogName))
            {
                return Respond.Failure<Dialog>((HttpStatusCode)422);
            }

            lock (QuickbloxStore.Gate)
            {
                if (dialogType == DialogType.Private)
                {
                    var existing = QuickbloxStore.Dialogs.FirstOrDefault(d => d.Type == DialogType.Private
                        && d.OccupantsIds.Contains(userId.Value) && d.OccupantsIds.Contains(others[0]));
                    if (existing != null)
                    {
                        return Respond.With(HttpStatusCode.Created, existing.Copy());
                    }
                }

                var now = DateTime.UtcNow;
                var dialog = new Dialog
                {
                    Id = QuickbloxStore.NewObjectId(),
                    Name = dialogName,
                    Type = dialogType,
                    UserId = userId.Value,
                    OccupantsIds = new[] { userId.Value }.Concat(others).ToList(),
                    CreatedAt = now,
                    UpdatedAt = now
                };
                if (dialogType != DialogType.Private)
                {
                    dialog.XmppRoomJid = string.Format(CultureInfo.InvariantCulture, "{0}_{1}@muc.{2}",
                        _context.ApplicationId, dialog.Id, _context.ChatEndpoint);
                }

                QuickbloxStore.Dialogs.Add(dialog);
                return Respond.With(HttpStatusCode.Created, dialog.Copy());
            }
        }

        /// <summary>
        /// Adds (PushAll) and removes (PullAll) occupants and sets the name and photo when they are
        /// not null (200). Only an occupant may change a dialog (403 otherwise; 404 when there is
        /// no such dialog); a private dialog's occupants, name and photo cannot change (403).
        /// </summary>
        public Task<HttpResponse<Dialog>> UpdateDialogAsync(UpdateDialogRequest request)
        {
            var userId = _context.CurrentUserId;
            if (userId == null)
            {
                return Respond.Failure<Dialog>(HttpStatusCode.Unauthorized);
            }

            if (request == null || string.IsNullOrEmpty(request.DialogId))
            {
                return Respond.Failure<Dialog>((HttpStatusCode)422);
            }

            var added = request.PushAll == null || request.PushAll.OccupantsIds == null ? new List<int>() : request.PushAll.OccupantsIds;
            var removed = request.PullAll == null || request.PullAll.OccupantsIds == null ? new List<int>() : request.PullAll.OccupantsIds;

            lock (QuickbloxStore.Gate)
            {
                var dialog = QuickbloxStore.FindDialog(request.DialogId, null);
                if (dialog == null)
                {
                    return Respond.Failure<Dialog>(HttpStatusCode.NotFound);
                }

                if (!dialog.OccupantsIds.Contains(userId.Value))
                {
                    return Respond.Failure<Dialog>(HttpStatusCode.Forbidden);
                }

                if (dialog.Type == DialogType.Private
                    && (added.Count > 0 || removed.Count > 0 || request.Name != null || request.PhotoLink != null))
                {
                    return Respond.Failure<Dialog>(HttpStatusCode.Forbidden);
                }

                foreach (var id in added)
                {
                    if (!dialog.OccupantsIds.Contains(id))
                    {
                        dialog.OccupantsIds.Add(id);
                    }
                }

                dialog.OccupantsIds.RemoveAll(removed.Contains);

                if (request.Name != null)
                {
                    dialog.Name = request.Name;
                }

                if (request.PhotoLink != null)
                {
                    dialog.Photo = request.PhotoLink;
                }

                dialog.UpdatedAt = DateTime.UtcNow;
                return Respond.With(HttpStatusCode.OK, dialog.Copy());
            }
        }

        /// <summary>Reads "12, 34,56" into distinct ids; false when any part is not a number.</summary>
        private static bool TryParseIds(string text, out List<int> ids)
        {
            ids = new List<int>();
            foreach (var part in (text ?? string.Empty).Split(','))
            {
                var trimmed = part.Trim();
                if (trimmed.Length == 0)
                {
                    continue;
                }

                int id;
                if (!int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) || id <= 0)
                {
                    return false;
                }

                if (!ids.Contains(id))
                {
                    ids.Add(id);
                }
            }

            return true;
        }
    }
}
