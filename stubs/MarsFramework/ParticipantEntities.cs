// Stand-in for the MARS host framework: the participant types a provider reads and fills.
using System.Collections.ObjectModel;

namespace Obvifen.MMS.Entities.Participant
{
    public enum PhoneType
    {
        HOME,
        BUSINESS,
        MOBILE
    }

    public class ParticipantIdentity
    {
        public string accountIdentifier { get; set; }
        public string accountPassword { get; set; }
        public Collection<AccountParm> accountParms { get; set; }
    }

    public class AccountParm
    {
        public string parmName { get; set; }
        public string parmValue { get; set; }
    }

    public class ParticipantPointBalance
    {
        public string pointBalance { get; set; }
    }

    public class ParticipantConfigurations
    {
        public bool allowRedemption { get; set; }
    }

    public class IndividualInformation
    {
        public ParticipantDemographics contactInformation { get; set; }
    }

    public class ParticipantDemographics
    {
        public string emailAddress { get; set; }
        public ContactName contactName { get; set; }
        public Collection<Address> addresses { get; set; }
        public Collection<ContactNumber> contactNumbers { get; set; }
    }

    public class ContactName
    {
        public string firstName { get; set; }
        public string middleInitial { get; set; }
        public string lastName { get; set; }
    }

    public class Address
    {
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public string city { get; set; }
        public string stateProvince { get; set; }
        public string postalCode { get; set; }
        public string countryCode { get; set; }
    }

    public class ContactNumber
    {
        public string phoneNumber { get; set; }
        public PhoneType phoneType { get; set; }
    }
}
