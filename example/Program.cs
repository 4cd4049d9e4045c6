// The host's part, short: creates the plug-in, hands it an ImplementationDataObject and prints the result as XML.
// Usage: Example <Operation> [input.xml] [point bank name]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using DIYPointBankSOAP;
using MarsFramework.Entities;
using MarsFramework.Interfaces;
using Obvifen.MMS.Entities.Performance;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string operation = args[0];
            // The operation's input type is the first parameter of the plug-in's typed overload
            Type inputType = typeof(DIYPointBankSOAPService).GetMethods()
                .First(m => m.Name == operation && m.GetParameters().Length == 3).GetParameters()[0].ParameterType;

            ImplementationDataObject data = new ImplementationDataObject();
            if (args.Length > 1)
            {
                using (StreamReader reader = new StreamReader(args[1]))
                    data.MethodData = new XmlSerializer(inputType).Deserialize(reader);
            }
            else
            {
                data.MethodData = Activator.CreateInstance(inputType);
            }
            data.appData = new ApplicationData();
            data.appData.Attributes["DIYPointBankName"] = args.Length > 2 ? args[2] : "DIYSample";
            data.appData.Attributes["ProgramId"] = "DIY-EXAMPLE";
            data.iEvent = new MMSEvent { EventID = Guid.NewGuid(), TransactionID = Guid.NewGuid().ToString(), ClientName = "Example", StartDateTime = DateTime.Now, Mode = Mode.BEGIN };

            using (DIYPointBankSOAPService service = new DIYPointBankSOAPService())
            {
                object result = typeof(IPointsBankImpl).GetMethod(operation).Invoke(service, new object[] { data });
                new XmlSerializer(result.GetType()).Serialize(Console.Out, result);
                Console.WriteLine();
            }
        }
    }
}
