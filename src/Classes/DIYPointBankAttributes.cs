/*
 * Holds one named, coded attribute value, linked to a DIYPointBank record through the shared
 * DIYPointBankId.
 */
namespace DIYPointBankSOAP.Entity
{

    public class DIYPointBankAttributes
    {
        public int DIYPointBankId { get; set; }
        public string AttributeName { get; set; }
        public string AttributeCode { get; set; }
        public string Value { get; set; }
    }
}
