/*
 * Holds one entry of the radio list: a plain title, a station group tagged with a content type, or
 * a browsable service. A title-only entry keeps Type at NotSet. Name, image and description are
 * derived from whichever of these was supplied.
 */
#region

using Newtonsoft.Json;
using System.ComponentModel;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.CoreTypes;

#endregion

namespace Raldalia.Application.ViewModels.Radio
{
    public class RadioContent
    {
        private string _title;

        public RadioContent(string title)
        {
            _title = title;
        }

        public RadioContent(ContentType type, RadioStationGroup station)
        {
            Type = type;
            RadioStation = station;
        }

        public RadioContent(BrowsableContentService service)
        {
            Type = ContentType.BrowsableService;
            Service = service;
        }

        public ContentType Type { get; private set; }

        /// <summary>
        /// Checks in priority order: the title first, then the station group's name, then the
        /// service name, and null if none is set.
        /// </summary>
        public string Name
        {
            get
            {
                if (_title != null) return _title;
                if (RadioStation != null) return RadioStation.Name;
                if (Service != null) return Service.ServiceName;
                return null;
            }
        }

        /// <summary>
        /// Only station entries have an image; title and service entries return null.
        /// </summary>
        public Thumbnails ImageUrl
        {
            get
            {
                if (RadioStation != null) return RadioStation.ImageUrl;
                return null;
            }
        }

        public string Description
        {
            get { return RadioStation?.Description; }
        }

        public RadioStationGroup RadioStation { get; set; }

        public BrowsableContentService Service { get; set; }

        public enum ContentType
        {
            NotSet = 0,
            BrowsableService = 1,
            RecommendedRadio = 2,
            Categories = 3,
            Stations = 4,
            Separator = 5
        }
    }
}
