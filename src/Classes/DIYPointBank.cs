/*
 * Plain data record for one point bank: numeric id, name, address and two requirement flags, with
 * no behaviour of its own.
 */
namespace DIYPointBankSOAP.Entity
{
    public class DIYPointBank
    {
        public int DIYPointBankId { get; set; }
        public string PointBankName { get; set; }
        public string PointBankAddress { get; set; }

        public bool AuthenticationRequired { get; set; }
        public bool CertificateRequired { get; set; }
    }
}
