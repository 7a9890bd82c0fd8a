/*
 * Builds the logo image URL for a service id from the API base URL.
 */
using MvvmCross.Platform.Converters;
using System;
using MvvmCross.Platform;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Domain.SearchBrowse;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
    public class ServiceIconUrlConverter : MvxValueConverter<string, string>
    {
		/// <summary>
		/// The field is static, so it is resolved from IApiConstants on the first conversion and
		/// shared by all instances after that.
		/// </summary>
		private static string _baseUrl = null;

		protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
		{
			if(_baseUrl == null)
			{
				_baseUrl = Mvx.Resolve<IApiConstants>().BaseApiUrl;
			}

			var param = parameter as string;
			
			// If selecting "All"
			if(value == ContentSearch.AllServicesId)
			{
				// If param is hideall and showing "All"
				if(param == "hideall")
				{
					return null;
				}

				return $"res://{Resource.Drawable.icon_filter_all_border}";
			}

			// Example: id "abc" with parameter "login" gives {base}/v1/abc/loginlogo.png. A
			// missing or unrecognised parameter gives logo.png.
			switch (param)
			{
				case "player":
					return $"{_baseUrl}/v1/{value}/playerlogo.png";

				case "login":
					return $"{_baseUrl}/v1/{value}/loginlogo.png";

				default:
					return $"{_baseUrl}/v1/{value}/logo.png";
			}
		}
	}
}
