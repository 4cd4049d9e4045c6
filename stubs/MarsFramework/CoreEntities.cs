// Stand-in for the MARS host framework: the status every provider result carries.
using System.Collections.ObjectModel;

namespace Obvifen.MMS.Entities.Core
{
    public class ServiceStatus
    {
        public long StatusCode { get; set; }
        public string StatusMessage { get; set; }
        public Collection<string> DetailedMessage { get; set; }
        public string DisplayMessage { get; set; }
    }
}
