using System;
using nsoftware.IPWorksEncrypt;
using System.Text;
using PelvatraRTCore;

namespace DrasaRex
{
	public class AWSHttpHeader
	{
        public static string PelvatraWebApiAuthScheme = "Pelvatra"; //user-defined auth scheme so it doesn't try to do browser authentication
        public static string PelvatraWebApiAdminUser = "AWSAdminUser";

        public static string GetAWSUser(bool bAdmin = false)
        {
            //This just needs to be obfusticated - it is NOT a login
            string user = System.Environment.MachineName + "~" +
            	(bAdmin?PelvatraWebApiAdminUser:Environment.UserName) + "~" +
            	DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");

            user = user + "~" + CoreHelper.OmegaCheckSumA(user);

            var toEncodeAsBytes = System.Text.ASCIIEncoding.ASCII.GetBytes(user);
            return System.Convert.ToBase64String(toEncodeAsBytes);
        }

        public static string GetOmegaUser()
        {
            //This just needs to be obfusticated - it is NOT a login
            string user = System.Environment.MachineName + "~" +
            	System.Environment.UserDomainName + "\\" +
            	Environment.UserName + "~" +
            	DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");

            user = user + "~" + CoreHelper.OmegaCheckSumA(user);

            var toEncodeAsBytes = System.Text.ASCIIEncoding.ASCII.GetBytes(user);
            return System.Convert.ToBase64String(toEncodeAsBytes);
        }
	}
}
