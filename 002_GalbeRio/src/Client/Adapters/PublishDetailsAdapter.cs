/*
 * Serializes a location request whose start and end come from a selected date through the
 * GetStartTime and GetEndTime extensions. It also unwraps the Entities list from publish-by-person
 * or publish-by-position JSON replies. Unlike the static adapters this is an instance class,
 * though it holds no state.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using GalbeRio.Common;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Adapters
{
    public class PublishDetailsAdapter
    {
        public string MapToPublishShiftsRequestModel(int locationId, DateTime dateSelected)
        {
            var request = new RequestByLocationModel()
            {
                LocationId = locationId,
                StartTime = dateSelected.GetStartTime(),
                EndTime = dateSelected.GetEndTime()
            };
            // Returns the JSON string, not the request model.
            return JsonConvert.SerializeObject(request);
        }

        public List<PublishByPersonDetailsModel> MapToPublishByPersonDetails(string data)
        {
            var list = JsonConvert.DeserializeObject<ListPublishByPersonDetails>(data);
            return list.Entities;
        }

        public List<PublishByPositionDetailsModel> MapToPublishByPositionDetails(string data)
        {
            var list = JsonConvert.DeserializeObject<ListPublishByPositionDetails>(data);
            return list.Entities;
        }

        /// <summary>
        /// Private wrappers matching the reply's Entities member; a reply without that member gives
        /// a null list.
        /// </summary>
        private struct ListPublishByPersonDetails
        {
            public List<PublishByPersonDetailsModel> Entities { get; set; }
        }

        private struct ListPublishByPositionDetails
        {
            public List<PublishByPositionDetailsModel> Entities { get; set; }
        }
    }
}
