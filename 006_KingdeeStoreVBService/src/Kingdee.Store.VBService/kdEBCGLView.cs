/*
 * Thin wrappers over two COM objects created by ProgID. Writelog forwards its six arguments to
 * EBSBase.LogServer, and CheckAccess forwards its four to EBSBase.SecurityInfo.AccessCheck. Each
 * returns false when creating the object or making the call throws.
 */
using System;

namespace Kingdee.Store.VBService
{

    public class kdEBCGLView
    {

        public bool Writelog(string sDsn, string FunctionID, int Statement, string Description = "", string sMachineName = "", string sIPAddress = "")
        {
            dynamic log;
            bool functionReturnValue = false;
            try
            {
                log = Microsoft.VisualBasic.Interaction.CreateObject("EBSBase.LogServer");
                functionReturnValue = log.Writelog(sDsn, FunctionID, Statement, Description, sMachineName, sIPAddress);
                // The reference is cleared only on success; after an exception it simply goes out
                // of scope when the method returns.
                log = null;
            }
            catch (Exception ex)
            {
                functionReturnValue = false;
            }
            return functionReturnValue;
        }

        public bool CheckAccess(string PropString, int FobjectType, int FobjectID, int FAccessMask)
        {
            dynamic security;
            bool functionReturnValue = false;
            try
            {
                security = Microsoft.VisualBasic.Interaction.CreateObject("EBSBase.SecurityInfo");
                // A false from AccessCheck and a failure both return false, so a caller cannot
                // tell them apart.
                functionReturnValue = security.AccessCheck(PropString, FobjectType, FobjectID, FAccessMask);
                security = null;
            }
            catch (Exception ex)
            {
                functionReturnValue = false;
            }
            return functionReturnValue;
        }

    }
}
