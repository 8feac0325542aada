/*
 * Generates the next bill number for a bill type from its ordered rows in t_billcoderule, joining
 * constant text, date text and a zero-padded sequence number into one string. GetNewBillID tags
 * each piece in a numbered dictionary and can swap the rule's own counter for a per-key counter
 * from t_billcodeby. It then strips the tags and joins the pieces. When the caller asks to update
 * the maximum number, UpdateSeqNo checks the bill's header table for duplicates, advancing the
 * stored counters until the code is free and once more for the code it returns. For batch requests
 * the sequence stays a $$$ placeholder, and UpdateCurNo moves the stored counters past the whole
 * batch.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Kingdee.K3;
using Kingdee.K3.DAL;
using Kingdee.K3.Core;
using Kingdee.K3.Core.HR;
using Kingdee.K3.Profile;
using Kingdee.Utilities;
using DbType = System.Data.DbType;
namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// Has no fields, so each call works only from its arguments and the database through MidData.
    /// </summary>
    public class clsBillCodeRule
    {
        /// <summary>
        /// Returns an empty string when vDict is null, FBillType is missing or not positive, or the
        /// bill type has no rule rows. vDict supplies FBillType, MoreBillID, AutoUpdateCurNo, FDate
        /// and BillNumber. blnUpdateMaxNo decides whether counters in the database are advanced.
        /// sDsn is only passed on to UpdateCurNo.
        /// </summary>
        public string GetNewBillID(string sDsn, Dictionary vDict, bool blnUpdateMaxNo)
        {
            bool blnUseInterface = false;
            // Maps 1-based rule position to a piece: a three-character tag (001 constant, 002 date
            // or separator, 003 sequence) followed by the piece's text.
            Kingdee.K3.Dictionary blDict = new Kingdee.K3.Dictionary();
            string sSql = string.Empty;
            string sTmp = string.Empty;
            int iLength = 0;
            long lCurSeq = 0;
            long k = 0;
            int i = 0;
            long lngPos = 0;
            string strDispNo = string.Empty;
            string strTemp = string.Empty;
            // Carries the FIsBy rule details and the IsBy and IsInsert flags on to UpdateSeqNo and
            // UpdateCurNo.
            Kingdee.K3.Dictionary drdict = new Kingdee.K3.Dictionary();
            bool bIsWeekorMonth;
            string sIsBy = string.Empty;
            string[] vStr;
            string s1 = string.Empty;
            bool blnIsByLoop;
            string strFormatChar = string.Empty;
            string sPre = string.Empty;
            string strBillNo = string.Empty;
            StringBuilder sbSql = new StringBuilder();

            if (vDict == null)
            {
                return strBillNo;
            }
            long FBillType = (long)vDict.GetValue("FBillType", 0);
            bool bMoreBillID = (bool)vDict.GetValue("MoreBillID", false);
            bool bAutoUpdateCurNo = (bool)vDict.GetValue("AutoUpdateCurNo", false);
            if (FBillType <= 0)
            {
                return strBillNo;
            }
            // Each column is set to its own value, so no data changes; the statements only touch
            // this bill type's rule rows before they are read.
            if (blnUpdateMaxNo)
            {
                sSql = string.Format("Update t_BillCodeRule Set FReChar = FReChar Where FBillTypeID = '{0}'", FBillType.ToString());
                MidData.ExecuteSql(sSql);
                sSql = string.Format("Update t_BillCodeBy Set FProjectVal = FProjectVal Where FBillTypeID = '{0}'", FBillType.ToString());
                MidData.ExecuteSql(sSql);
            }
            sbSql = new StringBuilder();
            // Rows come in FClassIndex order, and that order fixes the order of the pieces in the
            // bill number.
            sbSql.AppendLine("select a.*,isnull(b.ftable,'') as ftable,isnull(e.ffieldname,'') as FieldName from t_billcoderule a");

            sbSql.AppendLine(" left join t_option e on a.fprojectid=e.fprojectid and a.fformatindex=e.fid");

            sbSql.AppendLine(" Left OUter join t_checkproject b on a.fbilltype=b.fbilltypeid and a.fprojectval=b.ffield");
            sbSql.AppendLine(" where a.fbilltypeid = '" + FBillType.ToString() + "' order by a.FClassIndex");
            DataTable pt = MidData.ExecuteDt(sbSql.ToString());
            if (pt == null || pt.Rows.Count <= 0)
            {
                return strBillNo;
            }
            for (i = 1; i <= pt.Rows.Count; i++)
            {
                s1 = "";
                sIsBy = pt.Rows[i - 1]["FIsBy"].ToString();
                // After the loop, lngPos holds the position of the last row flagged FIsBy, or 0 if
                // none is flagged.
                if (sIsBy == "1")//等于1
                {
                    lngPos = i;
                }
                // long.Parse throws if fprojectid is empty or not numeric.
                long ProjectID = long.Parse(pt.Rows[i - 1]["fprojectid"].ToString());
                string ProjectVal = pt.Rows[i - 1]["fprojectval"].ToString().Trim();
                string ReChar = pt.Rows[i - 1]["frechar"].ToString().Trim();
                string Length = pt.Rows[i - 1]["flength"].ToString().Trim();
                //格式控制顺序为 编码规则形态1 2 3 10
                //1:常量 2:分割符 3:顺序号 10：选项
                switch (ProjectID)
                {
                    case 1: //常量
                        blDict.Add(i, "001" + ProjectVal);
                        break;
                    case 2://分割符
                        //得到对应分割符的当前日期
                        DateTime dt = (DateTime)vDict.GetValue("FDate", DateTime.Now);
                        string strPro = ProjectVal;
                        // In .NET custom date formats, lowercase m means minutes and M means
                        // month, so a stored value of yymm becomes yyMM.
                        strPro = strPro.Replace('m', 'M');
                        // A value with a pipe after its first character that splits into exactly
                        // two parts makes the piece use the stored FReChar text instead of a
                        // formatted date.
                        if (strPro.IndexOf("|") > 0)
                        {
                            vStr = strPro.Split('|');
                            if (vStr.Length == 2)
                            {
                                strPro = vStr[0];
                                s1 = vStr[1];
                            }

                        }
                        // Each slash is escaped so the date format prints a literal slash rather
                        // than the culture's date separator: yyyy/MM becomes yyyy\/MM\/, and the
                        // trailing \/ is then cut off.
                        if (strPro.IndexOf("/") > 0)
                        {
                            vStr = strPro.Split('/');
                            strPro = "";
                            for (k = 0; k < vStr.Length; k++)
                            {
                                strPro = strPro + vStr[k] + "\\/";
                            }
                            strPro = strPro.Substring(0, strPro.Length - 2);
                        }
                        if (s1.Length == 0)
                        {
                            dt = (DateTime)vDict.GetValue("FDate", DateTime.Now);
                            blDict.Add(i, "002" + dt.ToString(strPro));
                        }
                        else
                        {
                            blDict.Add(i, "002" + ReChar); 
                        }
                        break;
                    case 3:
                        // sTmp is a string of zeros as long as the sequence, and UpdateSeqNo uses
                        // it as a numeric format; with length 4, the format 0000 prints 8 as 0008.
                        iLength = int.Parse(Length);
                        sTmp = "".PadLeft(iLength, '0');
                        lCurSeq = long.Parse(ProjectVal);
                        if (!bMoreBillID)
                        {
                            // UpdateSeqNoByBillType returns true for any input, so only
                            // blnUpdateMaxNo matters here. Pipes around the number (7 with length
                            // 4 gives |0007|) let UpdateSeqNo split the code into prefix, number
                            // and suffix.
                            if (blnUpdateMaxNo && UpdateSeqNoByBillType(FBillType, blnUseInterface))
                            {
                                blDict.Add(i, "003" + "|" + ProjectVal.PadLeft(iLength, '0') + "|");
                            }
                            else
                            {
                                blDict.Add(i, "003" + ProjectVal.PadLeft(iLength, '0'));
                            }
                        }
                        else
                        {
                            // In batch mode the sequence is a $$$ placeholder, filled in once per
                            // bill further down.
                            blDict.Add(i, "003$$$");
                        }
                        break;
                }//End Select Case
            }
            strBillNo = sPre;
            // Looks up the rule row flagged FIsBy; its presence switches numbering to per-key
            // counters kept in t_billcodeby.
            sSql = string.Format("select FBillTypeID,FProjectID,FProjectVal,FClassIndex from t_billcoderule where FBillTypeID = '{0}' and FIsBy=1", FBillType);
            pt = MidData.ExecuteDt(sSql);
            // IsInsert stays false unless no t_billcodeby row exists for the key built below.
            drdict.Add("IsInsert", false);
            if (pt == null || pt.Rows.Count <= 0)
            {
                drdict.Add("IsBy", false);
            }
            else
            {
                drdict.Add("BillTypeID", pt.Rows[0]["FBillTypeID"].ToString());
                drdict.Add("ProjectID", pt.Rows[0]["FProjectID"].ToString());
                drdict.Add("ProjectVal", pt.Rows[0]["FProjectVal"].ToString());
                drdict.Add("ClassIndex", pt.Rows[0]["FClassIndex"].ToString());
                drdict.Add("strTemp", sTmp);
                drdict.Add("CurSeq", lCurSeq);
                drdict.Add("IsBy", true);
            }
            strDispNo = "";
            bIsWeekorMonth = (bool)drdict.GetValue("IsBy", false);
            if (bIsWeekorMonth)//如果编码规则设置+键中设置了保留%d(或"$"),%w(或"*")和%m(或"#")，走循环，沿用老的流水过账逻辑
            {
                //如果是年分割符则不循环了直接提取值,不然年换了，流水号不从1重新开始
                blnIsByLoop = false;
                // Because byearScp is false, only bill types above 1000000 build the key from the
                // FIsBy position. Other bill types join every non-sequence piece into the key.
                bool byearScp = false;
                if (byearScp)
                {
                    blnIsByLoop = true;
                }
                else if (FBillType > 1000000)
                {
                    blnIsByLoop = true; 
                }
                for (i = 1; i <= blDict.Count; i++)
                {
                    if (blnIsByLoop)
                    {
                        if (lngPos == i)
                        {
                            // Only the piece at the FIsBy position is read. It is appended from
                            // its fifth character on when it is a constant or date piece, and
                            // again when its position equals the FIsBy row's FClassIndex.
                            strTemp = (string)blDict.GetValue(i, "");
                            if (strTemp.Length > 3)
                            {
                                if (strTemp.Substring(0, 3) == "001" || strTemp.Substring(0, 3) == "002")
                                {
                                    strFormatChar = strFormatChar + strTemp.Substring(4, strTemp.Length - 4);
                                }
                                long lngIdx = long.Parse((string)drdict.GetValue("ClassIndex", "0"));
                                if (i == lngIdx)
                                {
                                    strFormatChar = strFormatChar + strTemp.Substring(4, strTemp.Length - 4);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Constant and date pieces are appended from their fifth character on; the
                        // sequence piece is left out of the key.
                        strTemp = (string)blDict.GetValue(i, "");
                        if (strTemp.Length > 3)
                        {
                            if (strTemp.Substring(0, 3) != "003")
                            {
                                strFormatChar = strFormatChar + strTemp.Substring(4, strTemp.Length - 4);
                            }
                        }
                    }
                }
                drdict.Add("FormatChar", strFormatChar);
                // The key, stored in FFormatChar, selects a separate counter per distinct prefix,
                // so each key keeps its own running number.
                sSql = "select FBillTypeID,FFormatChar,FProjectVal,FNumMax from t_billcodeby";
                sSql = sSql + " where FBillTypeID = '" + FBillType.ToString() + "' and FFormatChar='" + EscapeSql(strFormatChar) + "'";
                pt = MidData.ExecuteDt(sSql);
                if (pt == null || pt.Rows.Count <= 0)
                {
                    // With no counter row for this key, the rule's own sequence value is used and
                    // later writes insert a new t_billcodeby row.
                    drdict["IsInsert"] = true;
                    if (blnUpdateMaxNo && UpdateSeqNoByBillType(FBillType, blnUseInterface))
                    {
                        strDispNo = "|" + lCurSeq.ToString().PadLeft(iLength, '0') + "|";
                    }
                    else
                    {
                        strDispNo = lCurSeq.ToString().PadLeft(iLength, '0');
                    }
                }
                else
                {
                    // An existing counter row supplies FNumMax in place of the rule sequence;
                    // FNumMax 12 with length 4 gives 0012, wrapped as |0012| when updating.
                    s1 = pt.Rows[0]["FNumMax"].ToString();
                    lCurSeq = long.Parse(s1);
                    if (blnUpdateMaxNo && UpdateSeqNoByBillType(FBillType, blnUseInterface))
                    {
                        strDispNo = "|" + s1.PadLeft(iLength, '0') + "|";
                    }
                    else
                    {
                        strDispNo = s1.PadLeft(iLength, '0');
                    }
                }
            }
            sPre = "";
            strFormatChar = "";
            // Builds the number by dropping each piece's three-character tag. Sequence pieces take
            // strDispNo when the per-key path set it, or $$$ in batch mode. Constant PO, date text
            // D and sequence |0007| give PO, then D, then |0007|.
            for (i = 1; i <= blDict.Count; i++)
            {
                strTemp = (string)blDict.GetValue(i, "");
                if (strTemp.Length > 3)
                {
                    if (strTemp.Substring(0, 3) != "003")
                    {
                        strFormatChar = strFormatChar + strTemp.Substring(4, strTemp.Length - 4);
                    }
                    else
                    {
                        if (!bMoreBillID)
                        {
                            if (strDispNo.Length != 0)
                            {
                                blDict[i] = "003" + strDispNo;
                            }
                        }
                        else
                        {
                            blDict[i] = "003" + "$$$";
                        }
                    }
                    strTemp = (string)blDict.GetValue(i, "");
                    sPre = sPre + strTemp.Substring(3, strTemp.Length - 3);
                }
            }
            strBillNo = sPre;
            drdict["Rule"] = blDict;
            if (bMoreBillID == false)
            {
                // UpdateSeqNo receives the piped number and returns it without pipes, with the
                // sequence advanced past any code already stored in the bill table.
                if (blnUpdateMaxNo && UpdateSeqNoByBillType(FBillType, blnUseInterface))
                {
                    if (drdict == null)
                    {
                        drdict = new Dictionary();
                    }
                    drdict["Interface"] = blnUseInterface;
                    strBillNo = UpdateSeqNo(FBillType.ToString(), strBillNo, lCurSeq, sTmp, drdict);
                }
                // The result is cut to at most 255 characters.
                if (strBillNo.Length > 255)
                {
                    strBillNo = strBillNo.Substring(0, 255);
                }
            }
            else
            {
                // BillNumber is how many codes the batch needs; a missing value gives 0 and the
                // loop below makes none.
                long lBillNumber = 0;
                lBillNumber = (long)vDict.GetValue("BillNumber", 0);
                // The returned string keeps the $$$ placeholder; only the per-bill codes built
                // below have real numbers.
                strBillNo = strBillNo.Replace("|", "");
                Dictionary dictNo = new Dictionary();
                k = lCurSeq;
                // With lCurSeq 7, BillNumber 3 and length 4, entries 1 to 3 get the template with
                // 0007, 0008 and 0009 in place of $$$.
                for (k = lCurSeq; k < lCurSeq + lBillNumber; k++)
                {
                    dictNo[k - lCurSeq + 1] = strBillNo.Replace("$$$", k.ToString().PadLeft(iLength, '0'));
                }
                if (bAutoUpdateCurNo)
                {
                    Dictionary dictUpdate = new Dictionary();
                    // The stored counter moves past the batch: 7 plus 3 gives a NewCurNo of 10.
                    dictUpdate["NewCurNo"] = lBillNumber + lCurSeq;
                    dictUpdate["BillTypeID"] = FBillType;
                    UpdateCurNo(sDsn, dictUpdate, drdict);
                    dictUpdate = null;
                }
            }
            return strBillNo;
        }

        /// <summary>
        /// Doubles single quotes so text can sit inside a quoted SQL literal, e.g. a'b becomes
        /// a''b. Null gives an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns true for any arguments, so callers' checks reduce to their other conditions.
        /// </summary>
        private bool UpdateSeqNoByBillType(long vBillType, bool bUpdateByInterface)
        {
            return true;
        }

        /// <summary>
        /// Finds the bill table and its bill-number column, then advances counters while the
        /// candidate code already exists in that table. Returns the first free code without pipes,
        /// or an empty string when no table can be found.
        /// </summary>
        private string UpdateSeqNo(string vBillType, string vNewBillCode, long vSeqNo, string vFormat, Dictionary vDict)
        {
            string vTemplateID = "";
            long i = 0;
            string tmpBillCode = "", sFieldName = "", sSql = "";

            // Bill types missing from icclasstype (with the filters shown) take their table and
            // field from ictransactiontype and ictemplate. The others use icclasstableinfo and
            // icclasstypeentry.
            sSql = "select fid from icclasstype where FID>0 And FBillTypeID Not In(5,6) ";
            sSql = sSql + " and FBillTypeID<> 1 and fid =" + vBillType + "";
            DataTable pt = MidData.ExecuteDt(sSql);
            if (pt == null || pt.Rows.Count <= 0)
            {
                sSql = "select distinct a.fheadtable as TableName,b.ffieldname as BillFieldName" + Environment.NewLine;
                sSql = sSql + "from ictransactiontype a" + Environment.NewLine;
                sSql = sSql + "inner join ictemplate b on a.ftemplateid = b.fid" + Environment.NewLine;
                sSql = sSql + "and b.fctltype = 4 and a.fid = " + vBillType + Environment.NewLine;
                DataTable rs = MidData.ExecuteDt(sSql);
                if (rs != null && rs.Rows.Count > 0)
                {
                    vTemplateID = rs.Rows[0]["TableName"].ToString();
                    sFieldName = rs.Rows[0]["BillFieldName"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                // The BILLNO keyword marks the bill-number column, and FPage selects which entry
                // table holds it.
                sSql = "select ffieldname, FPage from icclasstableinfo where fclasstypeid=" + vBillType + " and fkeyword='BILLNO'";
                DataTable pt1 = MidData.ExecuteDt(sSql);
                if (pt1 != null && pt1.Rows.Count > 0)
                {
                    sFieldName = pt1.Rows[0]["ffieldname"].ToString();
                    sSql = "select ftablename from icclasstypeentry where fparentid=" + vBillType + " and findex=" + pt1.Rows[0]["FPage"].ToString();
                    DataTable pt2 = MidData.ExecuteDt(sSql);
                    if (pt2 != null && pt2.Rows.Count > 0)
                    {
                        vTemplateID = pt2.Rows[0]["ftablename"].ToString();
                    }
                }
            }
            i = vSeqNo;
            //单据编号去掉分割符之后比较
            tmpBillCode = vNewBillCode.Replace("|", "");
            // Splitting PO D|0007| on pipes gives PO D, 0007 and an empty suffix, which the loop
            // uses to rebuild candidates.
            string[] vList = vNewBillCode.Split('|');

            bool bUseInterface = (bool)vDict.GetValue("Interface", false);

            bool bIsWeekorMonth = (bool)vDict.GetValue("IsBy", false);
            bool bIsInsert = (bool)vDict.GetValue("IsInsert", false);
            // Each pass queries the bill table for the candidate code, trimmed and upper-cased.
            // The loop ends at the first code with no match, or, in interface mode, at exactly one
            // match.
            while (true)
            {
                sSql = "select " + sFieldName +
                        "   from " + vTemplateID +
                        " where " + sFieldName + "='" + EscapeSql(tmpBillCode.Trim().ToUpper()) + "'";
                DataTable rs = MidData.ExecuteDt(sSql);
                if (rs == null || rs.Rows.Count <= 0)
                {
                    break;
                }
                else if (bUseInterface == true && rs.Rows.Count == 1)//接口方式，流水号已经变过，只返回第一次取到的流水号
                {
                    break;
                }
                // sSql still holds the query, so the batch runs it again before the write added
                // here. The insert happens at most once, because bIsInsert is cleared after it and
                // later passes update FNumMax.
                if (bIsWeekorMonth)
                {
                    if (bIsInsert)
                    {
                        sSql += @"insert into t_billcodeby(FBillTypeID,FFormatChar,FProjectVal,FNumMax) values ('"
                            + Environment.NewLine
                            + EscapeSql((string)vDict.GetValue("BillTypeID", "")) + "','" + EscapeSql((string)vDict
                            .GetValue("FormatChar", "")) + "','" + EscapeSql((string)vDict.GetValue("ProjectVal", "")) + "'," + (vSeqNo + 1)
                            .ToString() + ")";
                        bIsInsert = false;
                    }
                    else
                    {
                        sSql = sSql + @"Update t_billcodeby set  FNumMax=FNumMax+1 " + Environment.NewLine + @"where FBillTypeID = '" + EscapeSql((string)vDict.GetValue("BillTypeID")) + @"' and FFormatChar='" + EscapeSql((string)vDict.GetValue("FormatChar")) + @"'";
                    }
                }
                else
                {
                    // Without per-key counters, the rule's sequence row (project 3) is incremented
                    // directly.
                    sSql = sSql + "DECLARE @TmpID INT " + Environment.NewLine;
                    sSql = sSql + "SET @TmpID = (SELECT FID FROM t_BillCodeRule WITH(READUNCOMMITTED) WHERE fbilltypeid='" + vBillType + "' and fprojectid=3)" + Environment.NewLine;
                    sSql = sSql + "update t_billcoderule set fprojectval = fprojectval+1 where FID = @TmpID " + Environment.NewLine;
                }
                MidData.ExecuteSql(sSql);

                // The next candidate keeps the prefix and suffix around the new number; with
                // format 0000, moving from 7 to 8 gives PO D0008.
                i = i + 1;
                if (vList.Length > 2)
                {
                    tmpBillCode = vList[0] + i.ToString(vFormat) + vList[2];
                }
                else
                {
                    tmpBillCode = vList[0] + i.ToString(vFormat);
                }
            }
            // After a free code is found, the counters are advanced once more for the code being
            // returned.
            if (UpdateSeqNoByBillType(long.Parse(vBillType), bUseInterface))
            {
                if (bIsWeekorMonth)
                {
                    if (bIsInsert)
                    {
                        sSql = sSql + "insert into t_billcodeby(FBillTypeID,FFormatChar,FProjectVal,FNumMax) values ('" + EscapeSql((string)vDict.GetValue("BillTypeID")) + "','" + EscapeSql((string)vDict.GetValue("FormatChar")) + "','" + EscapeSql((string)vDict.GetValue("ProjectVal")) + "'," + (vSeqNo + 1).ToString() + ")";
                    }
                    else
                    {
                        sSql = sSql + Environment.NewLine + "Update t_billcodeby set  FNumMax=FNumMax+1 where FBillTypeID = '" + EscapeSql((string)vDict.GetValue("BillTypeID")) + "' and FFormatChar='" + EscapeSql((string)vDict.GetValue("FormatChar")) + "'";
                    }
                }
                else
                {
                    sSql = "DECLARE @TmpID INT " + Environment.NewLine;
                    sSql = sSql + "DECLARE @fprojectval varchar(80) " + Environment.NewLine;
                    sSql = sSql + "select  @fprojectval='' " + Environment.NewLine;
                    sSql = sSql + "SET @TmpID = (SELECT FID FROM t_BillCodeRule WITH(READUNCOMMITTED) WHERE fbilltypeid='" + vBillType + "' and fprojectid=3)" + Environment.NewLine;
                    // The rule's counter is incremented and copied into @fprojectval. flength
                    // grows to the length of fprojectval when the value no longer fits, e.g. 4
                    // becomes 5 for a five-digit value.
                    sSql = sSql + "update t_billcoderule set fprojectval = fprojectval+1,@fprojectval=isnull(fprojectval,1),flength=case when (flength-len(fprojectval)) >= 0 then flength else len(fprojectval) end " + Environment.NewLine;
                    sSql = sSql + "where FID = @TmpID " + Environment.NewLine;
                    // ICBillNo.FCurNo is set from the value captured by the update above.
                    sSql = sSql + "Update ICBillNo Set FCurNo = @fprojectval where fbillid = " + vBillType + "";
                }
                MidData.ExecuteSql(sSql);
            }
            // The returned code has no pipes, because tmpBillCode was built from pipe-free parts.
            return tmpBillCode;
        }

        /// <summary>
        /// Writes NewCurNo from vDictUpdate as the new sequence value for the bill type, in
        /// t_BillCodeRule and ICBillNo. When vDict marks per-key numbering, it also inserts or sets
        /// the t_billcodeby counter. All statements run as one batch, and the method returns true
        /// without checking the result.
        /// </summary>
        public bool UpdateCurNo(string sDsn, Dictionary vDictUpdate, Dictionary vDict)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" Declare @TmpID INT ");
            sbSql.AppendLine(" SET @TmpID = (SELECT FID FROM t_BillCodeRule WITH(READUNCOMMITTED) WHERE FBillTypeID = '" + Convert.ToString(vDictUpdate["BillTypeID"]) + "' And FProjectID = 3)");
            sbSql.AppendLine(" Update t_BillCodeRule Set FProjectVal = " + Convert.ToString(vDictUpdate["NewCurNo"]) + ",");
            // FLength grows to the digit count of NewCurNo when that count reaches or exceeds it;
            // NewCurNo 10000 with FLength 4 gives 5.
            sbSql.AppendLine(" FLength = case when FLength <= IsNull(Len(" + Convert.ToString(vDictUpdate["NewCurNo"]) + "),0) then IsNull(Len(" + Convert.ToString(vDictUpdate["NewCurNo"]) + "),0)");
            sbSql.AppendLine(" else FLength end Where FID = @TmpID ");
            sbSql.AppendLine(" Update ICBillNo Set FCurNo = " + Convert.ToString(vDictUpdate["NewCurNo"]) + " where fbillid = " + Convert.ToString(vDictUpdate["BillTypeID"]));
            // The per-key counter is written only when GetNewBillID found an FIsBy rule; IsInsert
            // picks insert or update.
            if (vDict != null && (bool)vDict.GetValue("IsBy", false))
            {
                if ((bool)vDict.GetValue("IsInsert", false))
                {
                    sbSql.AppendLine(" insert into t_billcodeby(FBillTypeID,FFormatChar,FProjectVal,FNumMax) values ('");
                    sbSql.AppendLine(EscapeSql((string)vDict.GetValue("BillTypeID", 0)) + "','" + EscapeSql((string)vDict.GetValue("FormatChar", "")) + "','" + EscapeSql((string)vDict.GetValue("ProjectVal", "")) + "'," + Convert.ToString(vDictUpdate.GetValue("NewCurNo", 0)) + ")");
                }
                else
                {
                    sbSql.AppendLine("Update t_billcodeby set  FNumMax=" + Convert.ToString(vDictUpdate["NewCurNo"]) + " ");
                    sbSql.AppendLine("where FBillTypeID = '" + EscapeSql((string)vDict.GetValue("BillTypeID", 0)) + "' and FFormatChar='" + EscapeSql((string)vDict.GetValue("FormatChar", "")) + "'");
                }
            }
            // This last statement sets every project-3 row of the bill type to NewCurNo and
            // FLength to its digit count; NewCurNo 10 gives FLength 2.
            sbSql.AppendLine("Update t_BillCodeRule Set FProjectVal = " + Convert.ToString(vDictUpdate["NewCurNo"]) + ",FLength = IsNull(Len(" + Convert.ToString(vDictUpdate["NewCurNo"]) + "),0) Where FBillTypeID = " + Convert.ToString(vDictUpdate["BillTypeID"]) + " And FProjectID = 3");
            MidData.ExecuteSql(sbSql.ToString());
            return true;
        }
    }
}
