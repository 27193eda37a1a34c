/*
 * Plain user name and password pair with public settable properties.
 */
using System.Web;

namespace RalneZo
{
	public class OmegaWebApiLogonUser
	{
		public string user { get; set; }
		public string password { get; set; }
	}
}
