/*
 * Creates the KDLogin.clsLogin COM object by its ProgID and runs its Login with the caller's
 * arguments. On a nonzero result it copies the object's PropsString and AcctName into this
 * wrapper, so both properties only hold login data after a nonzero Login.
 */
using System;

namespace Kingdee.Store.VBService
{

    public class KDLogin
    {

        private string propsStringValue;
        public string PropsString
        {
            get
            {
                return propsStringValue;
            }
            set
            {
                propsStringValue = value;
            }
        }

        private string acctNameValue;
        public string AcctName
        {
            get
            {
                return acctNameValue;
            }
            set
            {
                acctNameValue = value;
            }
        }

        public long Login(string cSubID, string cSubName, bool bChangeMts)
        {
            dynamic login;
            long functionReturnValue;
            try
            {
                login = Microsoft.VisualBasic.Interaction.CreateObject("KDLogin.clsLogin");
                functionReturnValue = login.Login(cSubID, cSubName, bChangeMts);
                // A zero result clears PropsString but leaves AcctName at whatever value it held
                // before.
                if (0 == functionReturnValue)
                {
                    propsStringValue = "";
                }
                else
                {
                    propsStringValue = login.PropsString;
                    acctNameValue = login.AcctName;
                }
            }
            catch (Exception ex)
            {
                // A failure to create the object or to call it is reported as 0, and both
                // properties are left unchanged.
                functionReturnValue = 0;
            }
            return functionReturnValue;
        }

    }
}
