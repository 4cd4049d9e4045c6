// Stand-in for the MARS host framework: what a host hands to each provider call.
using System.Collections.Generic;
using Obvifen.MMS.Entities.Performance.Interfaces;

namespace MarsFramework.Entities
{
    /// <summary>
    /// One provider call: the operation's input, the application's attributes and the calling event.
    /// </summary>
    public class ImplementationDataObject
    {
        public object MethodData { get; set; }
        public ApplicationData appData { get; set; }
        public IEvent iEvent { get; set; }
    }

    /// <summary>
    /// The application's attributes, by code.
    /// </summary>
    public class ApplicationData
    {
        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets the value set for an attribute code, or null when none is set.
        /// </summary>
        public string GetAttributeValueByCd(string attributeCd)
        {
            string value;
            return Attributes.TryGetValue(attributeCd, out value) ? value : null;
        }
    }
}
