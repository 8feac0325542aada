/*
 * Reads the seller remarks returned for JD orders and fills in logistics company, invoice status,
 * salesperson and order flag on the matching IC_Web2ERPOrders rows. The constructor loads the
 * lookup data once: active logistics companies, item rows of class 3, and the visible remark
 * rules, plus the COD parameter. PaseJDSellerMsg then fetches the COD flag for every remark's tid
 * in one query. For each remark whose tid has an order row, it resolves each value through the
 * keyword rules in AnalysisSellerRemarks, falling back to the {name} or [name] patterns. It
 * appends one UPDATE per order and runs them all in one batch.
 */
using System.Text;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.LogFactory;
using System;
using Kingdee.Order100.SDK.Response;
using System.Data;
using System.Text.RegularExpressions;
using Kingdee.Order100.SDK.Model;
using System.Linq;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Bussiness.TradeBLL
{
    public class DownJDSellerMsg
    {
        /// <summary>
        /// Captures the text inside the first pair of curly braces, e.g. "ship by {Fast Express}"
        /// gives "Fast Express". GetFLogisticsID compares that text with IC_Logistics.FName.
        /// </summary>
        private Regex logisticsRegex = new Regex(@"\{([^\}]+)\}");
        /// <summary>
        /// Captures the text inside the first pair of ASCII square brackets. The full-width bracket
        /// replacement in AnalysisSellerRemarks works on its own copy of the string, so GetFEmpID
        /// still sees the original remark.
        /// </summary>
        private Regex empRegex = new Regex(@"\[([^\]]+)\]");
        
        /// <summary>
        /// The lookups are snapshots taken here. Each loader logs and swallows its exception and
        /// returns an empty table, so a failed load makes every later lookup return 0.
        /// </summary>
        public DownJDSellerMsg()
        {
            dtEmp = GetEmpData();
            dtLogistics = GetLogistics();
            dtRemarkConfig = GetRemarksConfig();
            // When this is true, COD orders may also take their logistics company from the remark.
            // Otherwise they get 0.
            isSetLogisticsByCodOrder = TaoBaoDAL.GetBoolParamter("SetLogisticsWhenCODOrder");
        }

        DataTable dtEmp;
        DataTable dtLogistics;
        DataTable dtRemarkConfig;
        bool isSetLogisticsByCodOrder;

        /// <summary>
        /// Always returns 0. If no remark's tid has an order row, no SQL is run.
        /// </summary>
        public int PaseJDSellerMsg(TradeRemarkGetReponse rsp)
        {
            int iLogisticsID = 0;
            int iInvoiceStatus = 0;
            int iFlag = 0;
            int iEmpID = 0;

            bool isCod = false;

            StringBuilder strbSQL = new StringBuilder();

            // Builds a quoted IN list. For example, tids A1 and B'2 give 'A1','B''2'. An empty
            // RemarkLists yields '', which matches no order.
            string sTids = "'" + string.Join("','", rsp.RemarkLists.Select(r => SqlText(r.Tid))) + "'";

            DataTable codData = GetCodInfo(sTids);

            foreach (var remark in rsp.RemarkLists)
            {
                // Exact string match on the tid. Remarks with no order row produce no UPDATE.
                DataRow dr = codData.AsEnumerable().FirstOrDefault(s => s["FSiteOrderID"].ToString() == remark.Tid);
                if (dr != null)
                {
                    var codValue = dr["fisCod"];
                    if(codValue != null)
                    {
                        isCod = bool.Parse(codValue.ToString());
                    }
                    // The company number passed is empty, so the number lookup returns 0 and the
                    // remark text alone decides the logistics ID.
                    iLogisticsID = GetLogisticsID(isCod, "", remark.Remark);
                    iInvoiceStatus = AnalysisSellerRemarks<int>("FInvoiceStatus", remark.Remark);
                    iEmpID = GetEmpID(remark.Remark);
                    // A non-empty platform flag takes precedence over the remark rules. A
                    // non-numeric flag throws before anything is executed.
                    iFlag = string.IsNullOrEmpty(remark.Flag) ? 0 : int.Parse(remark.Flag);
                    if(iFlag == 0)
                    {
                        iFlag = AnalysisSellerRemarks<int>("FOrderFlag", remark.Remark);
                    }
                    // Each order adds one complete UPDATE statement. The statements are joined by
                    // line breaks and sent in a single ExecuteSql call.
                    strbSQL.AppendLine(string.Format(@"update IC_Web2ERPOrders set"));
                    // Each CASE keeps a value that is already positive. For example, an existing
                    // FLogisticsID of 12 stays 12 even if the remark yields 5, while 0 becomes 5.
                    // FSellerMessage, by contrast, is always overwritten.
                    strbSQL.AppendLine(string.Format("FLogisticsID = (case when FLogisticsID > 0 then FLogisticsID else {0} end),", iLogisticsID));
                    strbSQL.AppendLine(string.Format("FInvoiceStatus = (case when FInvoiceStatus > 0 then FInvoiceStatus else {0} end),", iInvoiceStatus));
                    strbSQL.AppendLine(string.Format("FEmpID = (case when FEmpID > 0 then FEmpID else {0} end),", iEmpID));
                    strbSQL.AppendLine(string.Format("FOrderFlag = (case when FOrderFlag > 0 then FOrderFlag else {0} end),", iFlag));
                    strbSQL.AppendLine(string.Format("FSellerMessage = '{0}'", SqlText(remark.Remark)));
                    strbSQL.AppendLine(string.Format("where FSiteOrderID = '{0}'", SqlText(remark.Tid)));
                }
            }
            if(strbSQL.Length > 0)
            {
                MidData.ExecuteSql(strbSQL.ToString());
            }
            return 0;
        }

        /// <summary>
        /// Doubles single quotes for SQL literals, e.g. O'Neil becomes O''Neil. Null is returned
        /// unchanged.
        /// </summary>
        static string SqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Resolution order: the company number first, then the keyword rules, then the {name}
        /// pattern. For COD orders, the remark is consulted only when isSetLogisticsByCodOrder is
        /// set.
        /// </summary>
        int GetLogisticsID(bool isCod, string logisticsCompany,string smemo)
        {
            int iLogisticsID = GetLogisticsID(DownLoadDAL.parser.NullColumnString(logisticsCompany));
            if (iLogisticsID == 0)
            {
                if (isCod)
                {
                    if (isSetLogisticsByCodOrder)
                    {
                        iLogisticsID = AnalysisSellerRemarks<int>("FLogisticsID", smemo);
                        if(iLogisticsID == 0)
                        {
                            iLogisticsID = GetFLogisticsID(smemo);
                        }
                    }
                    else
                    {
                        iLogisticsID = 0;
                    }
                }
                else
                {
                    iLogisticsID = AnalysisSellerRemarks<int>("FLogisticsID", smemo);
                    if (iLogisticsID == 0)
                    {
                        iLogisticsID = GetFLogisticsID(smemo);
                    }
                }
            }
            return iLogisticsID;
        }

        /// <summary>
        /// Returns the FItemID of the first row whose FNumber equals the number exactly. Returns 0
        /// for an empty number or no match.
        /// </summary>
        int GetLogisticsID(string number)
        {
            if (string.IsNullOrEmpty(number)) return 0;
            foreach (DataRow row in dtLogistics.Rows)
            {
                if (row["FNumber"].ToString() == number)
                {
                    return Convert.ToInt32(row["FItemID"]);
                }
            }
            return 0;
        }

        DataTable GetLogistics()
        {
            DataTable dt = new DataTable();
            try
            {
                string strSQL = string.Empty;
                // Only rows with FUnUsed=0 are loaded, so disabled companies never resolve.
                strSQL = "Select FItemID,FName,FNumber From IC_Logistics WHERE FUnUsed=0";
                dt = MidData.ExecuteDt(strSQL);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogManager.GetLogger().Write("GetLogisticsRuleData 异常" + ex.Message);
                }
            }
            return dt;
        }

        /// <summary>
        /// For each rule row of the given field, builds FPrefix+FKey+FSuffix and checks whether the
        /// remark contains it. The first hit returns FValue converted to T, except FInvoiceStatus,
        /// which always returns 1. For example, prefix "[", key "invoice", suffix "]" matches a
        /// remark containing "[invoice]". Rows with a null prefix, suffix or value are skipped. Any
        /// conversion error returns default(T).
        /// </summary>
        T AnalysisSellerRemarks<T>(string fieldName, string smemo)
        {
            T t;
            t = default(T);
            if (string.IsNullOrEmpty(smemo)) return t;
            try
            {
                // Turns full-width brackets into ASCII ones, so rules written with ASCII brackets
                // also match full-width input.
                smemo = smemo.Replace("【", "[").Replace("】", "]");
                DataRow[] rows = dtRemarkConfig.Select(string.Format("FFieldName='{0}'", fieldName));
                foreach (DataRow row in rows)
                {
                    var prefix = Convert.ToString(row["FPrefix"]);
                    var suffix = Convert.ToString(row["FSuffix"]);
                    var value = Convert.ToString(row["FValue"]);
                    if (row.IsNull("FPrefix") || row.IsNull("FSuffix") || row.IsNull("FValue")) continue;
                    string s = string.Format("{0}{1}{2}", prefix, row["FKey"], suffix);
                    if (smemo.IndexOf(s) > -1 && !string.IsNullOrEmpty(s))
                    {
                        if (fieldName == "FInvoiceStatus")
                        {
                            t = (T)Convert.ChangeType(1, typeof(T));
                        }
                        else
                        {
                            t = (T)Convert.ChangeType(row["FValue"], typeof(T));
                        }
                        return t;
                    }
                }
                return t;
            }
            catch
            {
                return t;
            }
        }

        int GetFLogisticsID(string smemo)
        {
            if (string.IsNullOrEmpty(smemo)) return 0;
            string sLogisticsName = string.Empty;
            try
            {
                // For this pattern the group collection always has two entries, even on a failed
                // match. A failure leaves group 1 empty, which the empty check below turns into 0.
                GroupCollection coll = this.logisticsRegex.Match(smemo).Groups;
                if (coll.Count > 0)
                {
                    sLogisticsName = coll[1].Value;
                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                return 0;
            }
            if (string.IsNullOrEmpty(sLogisticsName))
            {
                return 0;
            }
            foreach (DataRow row in dtLogistics.Rows)
            {
                if (row["FName"].ToString() == sLogisticsName)
                {
                    return Convert.ToInt32(row["FItemID"]);
                }
            }
            return 0;
        }

        DataTable GetRemarksConfig()
        {
            DataTable dt = new DataTable();
            try
            {
                string strSQL = string.Empty;
                // Loads only rule rows whose field is marked visible in IC_RemarksConfig. Hidden
                // fields therefore never match.
                strSQL = @"SELECT t.FID,t.FFieldName,t.FKey,t.FPrefix,t.FSuffix,t.FValue FROM IC_RemarksResult t WHERE EXISTS(SELECT 1 FROM IC_RemarksConfig WHERE FVisible=1 AND FFieldName=t.FFieldName)";
                dt = MidData.ExecuteDt(strSQL);

            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogManager.GetLogger().Write("GetRemarksConfig 异常" + ex.Message);
                }
            }
            return dt;
        }

        /// <summary>
        /// Keyword rules take precedence. The [name] pattern is consulted only when the rules give
        /// 0.
        /// </summary>
        int GetEmpID(string smemo)
        {
            int iEmpId = AnalysisSellerRemarks<int>("FEmpID", smemo);
            if(iEmpId == 0)
            {
                iEmpId = GetFEmpID(smemo);
            }
            return iEmpId;
        }

        /// <summary>
        /// Same flow as GetFLogisticsID, except it uses the square-bracket pattern and matches
        /// FName in the item rows loaded by GetEmpData.
        /// </summary>
        int GetFEmpID(string smemo)
        {
            if (string.IsNullOrEmpty(smemo)) return 0;
            string sEmpName = string.Empty;
            try
            {
                GroupCollection coll = this.empRegex.Match(smemo).Groups;
                if (coll.Count > 0)
                {
                    sEmpName = coll[1].Value;
                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                return 0;
            }
            if (string.IsNullOrEmpty(sEmpName))
            {
                return 0;
            }
            foreach (DataRow row in dtEmp.Rows)
            {
                if (row["FName"].ToString() == sEmpName)
                {
                    return Convert.ToInt32(row["FItemID"]);
                }
            }

            return 0;
        }

        DataTable GetEmpData()
        {
            DataTable dt = new DataTable();
            try
            {
                string strSQL = string.Empty;
                strSQL = @"select FItemID,FNumber,FName from t_Item Where FItemClassID=3";
                dt = MidData.ExecuteDt(strSQL);

            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogManager.GetLogger().Write("GetEmpData 异常" + ex.Message);
                }
            }
            return dt;
        }

        DataTable GetCodInfo(string tids)
        {
            // Expects the already quoted list from PaseJDSellerMsg. A NULL fisCod is read as 0, so
            // every returned row carries a value.
            string sql = string.Format(@"select isnull(fisCod,0) as fisCod,FSiteOrderID from IC_Web2ERPOrders with(nolock) where FSiteOrderID in ({0})", tids);
            return MidData.ExecuteDt(sql);
        }
    }
}
