// Stand-in for the MARS host framework: its event and log service, written as one line each to standard error.
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Obvifen.MMS.Entities.Performance;
using Obvifen.MMS.Entities.Performance.Interfaces;

namespace MarsFramework.Helpers
{
    public static class EventServiceHelper
    {
        /// <summary>
        /// Logs an error with its exception.
        /// </summary>
        public static void MakeLogEntry(string message, IEvent iEvent, Exception exception, string applicationName, Severity severity)
        {
            Write(message, iEvent, applicationName, severity, exception.GetType().Name + ": " + exception.Message);
        }

        /// <summary>
        /// Logs a message with its payload: a string as it is, any other object as XML.
        /// </summary>
        public static void MakeLogEntry(string message, IEvent iEvent, string applicationName, object payload, Severity severity)
        {
            string text = payload as string;
            if (text == null && payload != null)
            {
                StringWriter writer = new StringWriter();
                using (XmlWriter xmlWriter = XmlWriter.Create(writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    new XmlSerializer(payload.GetType()).Serialize(xmlWriter, payload);
                }
                text = writer.ToString();
            }
            Write(message, iEvent, applicationName, severity, text);
        }

        /// <summary>
        /// Records an event at its begin, end or error.
        /// </summary>
        public static void CreateEvent(MMSEvent mmsEvent)
        {
            if (mmsEvent == null)
                return;
            Console.Error.WriteLine("EVENT | event {0} parent {1} | transaction {2} | service {3} client {4} | {5}",
                mmsEvent.EventID, mmsEvent.ParentEvent?.EventID, mmsEvent.TransactionID, mmsEvent.ServiceID, mmsEvent.ClientName, mmsEvent.Mode);
        }

        private static void Write(string message, IEvent iEvent, string applicationName, Severity severity, string payload)
        {
            Console.Error.WriteLine("{0} | event {1} | transaction {2} | {3} {4} | {5}",
                message, iEvent?.EventID, iEvent?.TransactionID, applicationName, severity, (payload ?? string.Empty).Replace("\r", "").Replace("\n", " "));
        }
    }
}
