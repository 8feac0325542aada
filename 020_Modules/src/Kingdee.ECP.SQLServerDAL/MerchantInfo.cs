/*
 * Holds a company's address, contact, registration and legal-person details and a loan request as
 * settable string properties. There is no logic in it, and every value, amounts and dates
 * included, is kept as text.
 */
namespace Kingdee.ECP.SQLServerDAL
{
    public class MerchantInfo
    {
        public string company_address { get; set; }

        public string company_alipay_no { get; set; }

        public string company_legalperson_name { get; set; }

        public string company_legalperson_phone { get; set; }

        public string company_name { get; set; }

        public string company_phone { get; set; }

        public string company_registration_no { get; set; }

        public string company_organization_code { get; set; }

        public string company_legalperson_idnbr { get; set; }

        public string loan_amount { get; set; }

        public string loan_lifetime { get; set; }

        public string loan_purpose { get; set; }

        public string reflow_date { get; set; }
    }
}
