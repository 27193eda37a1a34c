using System.Collections.Generic;

namespace BrabeNor.ServiceManagerApi
{
    // Gap: the connection settings that ServiceManagerClient and HttpClientExtensions.Default read
    public class ServiceManagerClientConfig
    {
        public string URL { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
    }
}
