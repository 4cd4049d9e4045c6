// Stand-in for the MARS host framework: the performance events a provider records.
using System;

namespace Obvifen.MMS.Entities.Performance.Interfaces
{
    public interface IEvent
    {
        MMSEvent ParentEvent { get; set; }
        Guid EventID { get; set; }
        string TransactionID { get; set; }
        int ServiceID { get; set; }
        string ClientName { get; set; }
        DateTime StartDateTime { get; set; }
        DateTime EndDateTime { get; set; }
        Mode Mode { get; set; }
    }
}

namespace Obvifen.MMS.Entities.Performance
{
    using Obvifen.MMS.Entities.Performance.Interfaces;

    public enum Mode
    {
        BEGIN,
        END,
        ERROR
    }

    public enum Severity
    {
        INFO,
        ERROR
    }

    public class MMSEvent : IEvent
    {
        public MMSEvent ParentEvent { get; set; }
        public Guid EventID { get; set; }
        public string TransactionID { get; set; }
        public int ServiceID { get; set; }
        public string ClientName { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public Mode Mode { get; set; }
    }
}
