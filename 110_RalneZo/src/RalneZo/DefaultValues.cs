/*
 * Holds default location settings and converts a location value between its
 * "name,latitude,longitude" text form and separate parts, using the invariant culture in both
 * directions.
 */
using DrasaRex;
using System;
using System.Web;
using System.Globalization;

namespace RalneZo
{
	public class DefaultValues
	{

		public DefaultValues()
		{
		}

		public string DefaultLocation = "NYC";
		public string DefaultContact = string.Empty;
		public double DefaultLatitude = 40.706193;
		public double DefaultLongitiude = -74.00916;

		public static bool ParseLocationValue(string value, out string location, out double lat, out double lng)
		{
			bool ret = false;
			location = "NYC";
			lat = 40.706193;
			lng = -74.00916;
			if (!string.IsNullOrEmpty(value))
			{
				string[] arrValue = Array.ConvertAll(value.Split(','), p => p.Trim());
				// Exactly three comma-separated parts are required, e.g. "NYC, 40.7, -74.0"; any
				// other count or an unparsable number leaves ret false.
				if (arrValue.Length == 3)
				{
					location = arrValue[0];
					if (double.TryParse(arrValue[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out lat) && double.TryParse(arrValue[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out lng))
						ret = true;
				}
			}
			// On failure all three outputs are reset to the defaults, so partly parsed values
			// never reach the caller.
			if (!ret)
			{
				location = "NYC";
				lat = 40.706193;
				lng = -74.00916;
			}
			return ret;
		}
		public static string ComposeLocationValue(string location, double lat, double lng)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", location, lat, lng);
		}
	}
}
