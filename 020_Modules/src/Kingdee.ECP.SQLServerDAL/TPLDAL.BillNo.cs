/*
 * Builds bill numbers for a bill type from its ordered coding rules in t_billcoderule, and
 * advances the stored counters once a number is used. GetNewBillID turns each rule row into a
 * segment tagged with a three-digit project code, calls GetItemVal for segments looked up in other
 * tables, and then joins the segments after dropping the tags. When a rule is flagged FIsBy, the
 * serial number comes from t_billcodeby, keyed by the joined non-serial text, so each distinct
 * prefix keeps its own counter. With blnUpdateMaxNo set, GetNewBillID passes the result to
 * UpdateSeqNo, which bumps either that counter or the serial rule's own value; UpdateCurNo writes
 * an explicit new current number. SqlText escapes the string values spliced into the SQL text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Kingdee.K3;
using Kingdee.K3.PUBLIC.COMMON;
using Kingdee.Utilities.COM;

namespace Kingdee.ECP.SQLServerDAL
{
    public partial class TPLDAL
    {
		/*
		 *方法功 能 说 明:获取新的单据ID
		 *输       入:[vDict(类型：Dictionary)  参数字典],[blnUpdateMaxNo(类型：Boolean),是否更新最大的流水号]  blnUpdateMaxNo:在界面调用的时候传False，而在填充函数中调用的时候传True
		 *输       出:返回新的单据ID
		 */
		public static string GetNewBillID(Dictionary vDict, bool blnUpdateMaxNo,string strCnn="")
        {
			string strRet = "";
			string strSQL = "";
			long lngClassIndex = 0;
			string strTmp2 = "";
			// dicBillNo maps each 1-based rule position to its segment. Every segment starts with
			// a three-character project code such as "001", "002" or "003", which the later loops
			// strip with Substring(3), so every entry must keep that prefix.
			Dictionary dicBillNo = new Dictionary();
			string[] strTmp;
			int intTime = 0;
			long lngSeqNo = 0;
			string strSeqNo = "";
			string strFormatChar = "";
			Dictionary dictIsBy = new Dictionary();
			long intIndex = 0;
			// lngSEQIndex ends as the position of the last rule row with FIsBy = 1; it stays 0
			// when no row is flagged.
			long lngSEQIndex = 0;
			bool blnYear = false;
			bool blnIsByOrder = false;
			string strFormatValue = "";
            try
            {
                // Rules come back ordered by FClassIndex, but the loop position, not FClassIndex
                // itself, becomes the dicBillNo key. t_option supplies the field name and
                // t_checkproject the lookup table used by the default branch.
                strSQL = string.Format(@"  SELECT a.* , 
                 ISNULL(b.ftable, '') AS ftable ,
                 ISNULL(e.ffieldname, '') AS FieldName 
  FROM t_billcoderule a 
  LEFT JOIN t_option e ON a.fprojectid = e.fprojectid 
       AND a.fformatindex = e.fid 
  LEFT OUTER JOIN t_checkproject b ON a.fbilltype = b.fbilltypeid 
                 AND a.fprojectval =
                b.ffield 
  WHERE a.fbilltypeid = '{0}' 
 ORDER BY a.FClassIndex ", SqlText(vDict.GetValue("FBillType", 0)));
                DataTable dbt = MidData.ExecuteDt(strSQL);
                // When the rule query returns null the method returns an empty string and touches
                // no counter.
                if (dbt != null)
                {
                    //FieldName 使用大小写比较
                    lngClassIndex = 1;  //循环计数
                    foreach (DataRow item in dbt.Rows)
                    {
                        strTmp2 = "";
                        if (Convert.ToInt32(item["FIsBy"]) == 1)
                        {
                            lngSEQIndex = lngClassIndex;
                        }

                        switch (Convert.ToInt32(item["FProjectID"]))
                        {

                            case 10://自定义字符串                           
                            case 100://自定义字符串
                                // The project id is zero-padded to three digits, so 10 yields the
                                // tag "010" and 100 the tag "100", which keeps every tag exactly
                                // three characters.
                                dicBillNo[lngClassIndex] = string.Format("{0:000}", Convert.ToInt32(item["FProjectID"])) + item["fprojectval"].ToString();
                                break;
                            case 1://单据编号
                                dicBillNo[lngClassIndex] = "001" + item["fprojectval"].ToString();

                                break;
                            case 2://日期
                                // When FDate is empty, the rule's replacement text frechar stands
                                // in for the date.
                                if (vDict["FDate"].ToString() == "")
                                {
                                    dicBillNo[lngClassIndex] = "002" + item["frechar"].ToString();
                                    break;
                                }

                                //genChar格式的日期
                                string genChar = "";
                                strTmp2 = "";
                                genChar = item["fprojectval"].ToString();

                                // A value such as "yyMMdd|X" splits into a date pattern and a
                                // second part. Only an exact two-way split is used, and a
                                // non-empty second part makes the segment fall back to frechar
                                // below.
                                if (genChar.Contains("|"))
                                {
                                    strTmp = genChar.Split('|');
                                    if (strTmp.Length == 2)
                                    {
                                        genChar = strTmp[0];
                                        strTmp2 = strTmp[1];

                                    }
                                }
                                if (genChar.Contains("/"))
                                {
                                    strTmp = genChar.Split('/');
                                    genChar = "";
                                    foreach (string s in strTmp)
                                    {
                                        genChar += s + "/";
                                    }
                                    genChar = genChar.Substring(0, genChar.Length - 1);

                                }
                                // Lowercase m is uppercased so that "yymmdd" means year, month and
                                // day; as a result the pattern can never express minutes.
                                genChar = genChar.Replace("m", "M");
                                if (strTmp2.Length == 0)
                                {
                                    // A freshly created DateTimeFormatInfo is culture-invariant,
                                    // so a "/" in the pattern prints as "/" whatever the machine
                                    // culture is.
                                    System.Globalization.DateTimeFormatInfo cultureInfo = new System.Globalization.DateTimeFormatInfo();
                                    cultureInfo.ShortDatePattern = "yyyy/MM/dd";
                                    dicBillNo[lngClassIndex] = "002" + Convert.ToDateTime(vDict.GetValue("FDate", DateTime.Now)).ToString(genChar, cultureInfo);
                                }
                                else
                                {
                                    dicBillNo[lngClassIndex] = "002" + item["frechar"].ToString();
                                }

                                break;
                            case 3://流水号
                                // The format string gets one zero per flength digit: flength 4
                                // gives "{0:0000}", so a stored value 7 renders as "0007".
                                // strFormatValue and lngSeqNo are reused after the loop, so they
                                // hold the values of the last serial rule seen.
                                strFormatValue = "0:";
                                for (intTime = 0; intTime < Convert.ToInt32(item["flength"]); intTime++)
                                {
                                    strFormatValue = strFormatValue + "0";
                                }
                                strFormatValue = "{" + strFormatValue + "}";

                                lngSeqNo = Convert.ToInt32(item["fprojectval"]);

                                if (!Convert.ToBoolean(vDict.GetValue("MoreBillID", false) as object))
                                {
                                    // When the counter will be advanced, the number is wrapped in
                                    // pipes ("003|0007|"). UpdateSeqNo strips them again before
                                    // the code is returned.
                                    if (blnUpdateMaxNo)
                                    {
                                        dicBillNo[lngClassIndex] = "003|" + string.Format(strFormatValue, Convert.ToInt32(item["fprojectval"])) + "|";
                                    }
                                    else
                                    {
                                        dicBillNo[lngClassIndex] = "003" + string.Format(strFormatValue, Convert.ToInt32(item["fprojectval"]));
                                    }
                                }
                                else
                                {
                                    // For batch requests the digits are left as the placeholder
                                    // "$$$" instead of a number.
                                    dicBillNo[lngClassIndex] = "003" + "$$$";
                                }

                                break;
                            default:
                                // Any other project id resolves a value from another table. The
                                // rule's FProjectVal names the vDict key that holds the item id,
                                // and GetItemVal fits the looked-up text to FLength.
                                string prefix = string.Format("{0:000}", Convert.ToInt32(item["fprojectid"]));

                                dicBillNo[lngClassIndex] = prefix + GetItemVal(Convert.ToInt32(vDict.GetValue(item["FProjectVal"], 0) as object),
                                    item["FTable"].ToString(),
                                    item["FieldName"].ToString(),
                                    Convert.ToInt32(item["FLength"]),
                                    item["FAddChar"].ToString(),
                                    item["FReChar"].ToString()
                                );
                                break;
                        }
                        lngClassIndex += 1;
                    }
                    //为支持自动编号与编号循环配置在同一个编码规则中，修改逻辑
                    strSQL = string.Format(@"SELECT FBillTypeID ,
                       FProjectID ,
                       FProjectVal ,
                       FClassIndex  
                       FROM t_billcoderule  WHERE FBillTypeID = '{0}'  AND FIsBy = 1", SqlText(vDict["FBillType"]));

                    dbt = MidData.ExecuteDt(strSQL);

                    if (dbt != null && dbt.Rows.Count > 0)
                    {
                        // Every iteration overwrites the same dictIsBy keys, so only the last
                        // FIsBy row survives. strTemp and CurSeq come from the rule pass above.
                        foreach (DataRow dbrTemp in dbt.Rows)
                        {
                            dictIsBy["BillTypeID"] = dbrTemp["FBillTypeID"];
                            dictIsBy["ProjectID"] = dbrTemp["FProjectID"];
                            dictIsBy["ProjectVal"] = dbrTemp["FProjectVal"];
                            dictIsBy["ClassIndex"] = dbrTemp["FClassIndex"];//循环编号起始位
                            dictIsBy["strTemp"] = strFormatValue;//当前单据的流水号{0:00000}这种格式的字符串
                            dictIsBy["CurSeq"] = lngSeqNo;//当前最大编号数，一般NEWBILLID函数传入时为0
                            dictIsBy["IsBy"] = true;//是否启用编号
                        }
                    }
                    else
                    {
                        // IsBy false means the serial number comes straight from the rule's own
                        // fprojectval, and the counter-key step below is skipped.
                        dictIsBy["IsBy"] = false;//是否启用编号
                    }

                    strRet = "";
                    if (Convert.ToBoolean(dictIsBy["IsBy"]))
                    {
                        blnIsByOrder = false;
                        // The IndustryBillCodeOnlyBySeqNo setting is on only for the exact value
                        // "1". An empty value, "0", any other value or a missing row all leave it
                        // off.
                        strSQL = @"SELECT FValue FROM t_systemprofile WHERE FCategory='IC' AND FKey='IndustryBillCodeOnlyBySeqNo'";
                        dbt = MidData.ExecuteDt(strSQL);
                        if (dbt != null && dbt.Rows.Count > 0)
                        {
                            if (string.IsNullOrEmpty(Convert.ToString(dbt.Rows[0]["FValue"])))
                            {
                                blnIsByOrder = false;
                            }
                            else
                            {
                                if (Convert.ToString(dbt.Rows[0]["FValue"]) == "0")
                                {
                                    blnIsByOrder = false;
                                }
                                else
                                {
                                    if (Convert.ToString(dbt.Rows[0]["FValue"]) == "1")
                                    {
                                        blnIsByOrder = true;
                                    }
                                    else
                                    {
                                        blnIsByOrder = false;
                                    }
                                }
                            }
                        }
                        // Either that setting or a bill type id above 1000000 selects the narrow
                        // counter key built below.
                        if (blnIsByOrder)
                        {
                            blnYear = true;
                        }
                        else if (Convert.ToInt32(vDict["FBillType"]) > 1000000)
                        {
                            //用户自定义单据
                            blnYear = true;
                        }

                        // The counter key strFormatChar is built from untagged segments. In
                        // blnYear mode only the segment whose position equals both lngSEQIndex and
                        // the stored FClassIndex contributes; if none matches, the empty text
                        // itself becomes the key. Otherwise every non-serial segment contributes,
                        // so "001PO", "010WH" and "003|0007|" give the key "POWH".
                        for (intIndex = 1; intIndex <= dicBillNo.Count; intIndex++)
                        {
                            //如果是用户自定义单据,或者是用户选择"只能按照流水号编号"
                            if (blnYear)
                            {
                                if (lngSEQIndex == intIndex && Convert.ToInt32(dictIsBy.GetValue("ClassIndex", 0)) == intIndex)
                                {
                                    strFormatChar += dicBillNo[intIndex].ToString().Substring(3, dicBillNo[intIndex].ToString().Length - 3);
                                }
                            }
                            else
                            {
                                //如果是其它单据并且该条规则不是流水号
                                if (dicBillNo[intIndex].ToString().Substring(0, 3) != "003")
                                {
                                    strFormatChar += dicBillNo[intIndex].ToString().Substring(3, dicBillNo[intIndex].ToString().Length - 3);
                                }
                            }
                        }
                        dictIsBy["FormatChar"] = strFormatChar;
                        strSQL = string.Format(@"
                                select FBillTypeID,FFormatChar,FProjectVal,FNumMax from t_billcodeby
                                where FBillTypeID = '{0}' AND FFormatChar='{1}'
                                ", SqlText(vDict["FBillType"]), SqlText(strFormatChar));

                        // An existing t_billcodeby row supplies FNumMax as this number. lngSeqNo
                        // is overwritten, so UpdateSeqNo and the batch path use the counter value
                        // rather than the rule value.
                        dbt = MidData.ExecuteDt(strSQL);

                        if ((dbt != null && dbt.Rows.Count > 0))
                        {
                            lngSeqNo = Convert.ToInt32(dbt.Rows[0]["FNumMax"]);
                            if (blnUpdateMaxNo)
                            {
                                strSeqNo = "|" + string.Format(strFormatValue, lngSeqNo) + "|";
                            }
                            else
                            {
                                strSeqNo = string.Format(strFormatValue, lngSeqNo);
                            }

                        }
                        else
                        {
                            // With no counter row yet, IsInsert tells UpdateSeqNo to create one,
                            // and the rule's own fprojectval is used for this number.
                            dictIsBy["IsInsert"] = true;
                            if (blnUpdateMaxNo)
                            {
                                strSeqNo = "|" + string.Format(strFormatValue, lngSeqNo) + "|";
                            }
                            else
                            {
                                strSeqNo = string.Format(strFormatValue, lngSeqNo);
                            }

                        }
                    }

                    // The second pass assembles the final text. Serial segments take strSeqNo
                    // unless it is empty, in which case the value from the rule pass stays, and
                    // every segment loses its tag; for example, "001PO" plus "003|0012|" gives
                    // "PO|0012|".
                    strRet = "";
                    strFormatChar = "";
                    for (intIndex = 1; intIndex <= dicBillNo.Count; intIndex++)
                    {
                        if (dicBillNo[intIndex].ToString().Substring(0, 3) == "003")
                        {
                            if (!Convert.ToBoolean(vDict.GetValue("MoreBillID", false) as object))
                            {
                                if (strSeqNo.Length != 0)
                                {
                                    dicBillNo[intIndex] = "003" + strSeqNo;
                                }
                            }
                            else
                            {
                                //取出带出流水号的位数
                                dicBillNo[intIndex] = "003" + "$$$";
                            }
                        }
                        else
                        {
                            strFormatChar += dicBillNo[intIndex].ToString().Substring(3, dicBillNo[intIndex].ToString().Length - 3);
                        }
                        strRet += dicBillNo[intIndex].ToString().Substring(3, dicBillNo[intIndex].ToString().Length - 3);
                    }
                    strTmp2 = strRet;
                    // The full segment map travels to UpdateSeqNo in dictIsBy, together with the
                    // counter details.
                    dictIsBy["Rule"] = dicBillNo;

                    if (!Convert.ToBoolean(vDict.GetValue("MoreBillID", false) as object))
                    {
                        if (blnUpdateMaxNo)
                        {
                            dictIsBy["Interface"] = false;
                            // UpdateSeqNo advances the counter and returns the code with its pipes
                            // removed, so the pipe-wrapped form is not what this branch returns.
                            strRet = UpdateSeqNo(vDict["FBillType"].ToString(), strTmp2, lngSeqNo, strFormatValue, dictIsBy);
                        }
                        //ERP中不允许数据量超过255
                        strRet = strRet.Length > 255 ? strRet.Substring(0, 255) : strRet;
                    }
                    else
                    {
                        long CurrentBillNumber = 0L;
                        // BillNumber is the requested count of numbers for a batch request.
                        CurrentBillNumber = Convert.ToInt32(vDict["BillNumber"]);
                        strRet = strRet.Replace("|", "");
                        //返回时需要加上数量
                        Dictionary _dict = new Dictionary();
                        for (long p = lngSeqNo; p < lngSeqNo + CurrentBillNumber - 1; p++)
                        {
                            _dict[p - lngSeqNo + 1] = strRet.Replace("$$$", string.Format(strFormatValue, p.ToString()));
                        }

                        //如果是动态更新当前编码的数量的话
                        if (Convert.ToBoolean(vDict.GetValue("AutoUpdateCurNo", false) as object))
                        {
                            Dictionary dUpdate = new Dictionary();
                            // The stored current number is moved past the batch: a start of 5 with
                            // BillNumber 3 writes 8.
                            dUpdate["NewCurNo"] = CurrentBillNumber + lngSeqNo;
                            dUpdate["BillTypeID"] = vDict["FBillType"];
                            UpdateCurNo(dUpdate);
                        }

                    }

                    return strRet;
                }

                return strRet;
            }
            catch (Exception ex)
            {
                throw ex;
            }
		}


		//更新当前但句号
		private static bool UpdateCurNo(Dictionary vDictUpdate)
		{
			string strSql = "";
			
			try
			{
				// One batch finds the serial rule (FProjectID = 3) for the bill type and sets its
				// fprojectval to the new number. It widens FLength when the number has more digits
				// (FLength 4 with 12345 becomes 5) and copies the number into ICBillNo.FCurNo.
				// NewCurNo goes into the text unquoted, so it must be numeric.
				strSql = string.Format(@" Declare @TmpID INT 
                    SET @TmpID = (SELECT FID FROM t_BillCodeRule WITH(READUNCOMMITTED) WHERE FBillTypeID = '{0}' And FProjectID = 3)
                    Update t_BillCodeRule Set FProjectVal = {1} ,
                                            FLength = case when FLength <= IsNull(Len({1}) ,0) then IsNull(Len({1}),0)
                                                        else FLength end Where FID = @TmpID 
                    Update ICBillNo Set FCurNo ={1} where fbillid ='{0}' 
                ", SqlText(vDictUpdate["BillTypeID"]), vDictUpdate["NewCurNo"]);
				MidData.ExecuteSql(strSql);
				
			}
			catch(Exception err)
			{
				throw err;
			}
			// Returns true whenever the batch runs without an exception; failures propagate to the
			// caller.
			return true;
		}

		/// <summary>
		/// Advances the counter behind a newly issued code and returns vNewBillCode without pipes.
		/// vDict must carry the IsBy, IsInsert, BillTypeID, FormatChar and ProjectVal entries that
		/// GetNewBillID puts there.
		/// </summary>
		private static string UpdateSeqNo(string vBillType, string vNewBillCode, long vSeqNo, string vFormat, Dictionary vDict = null)
		{
			
			string strSql = "";
			string strTemp="";
		
			 try
            {
                //判断当前单据是基础资料还是往来单据
                strSql = string.Format("select fid from icclasstype where FID>0 And FBillTypeID Not In(5,6) and FBillTypeID<> 1 and fid ='{0}' ", SqlText(vBillType));
                DataTable dbt = MidData.ExecuteDt(strSql);

                if (dbt != null && dbt.Rows.Count > 0)
                {
                    //根据单据ID 获取单号字段信息
                    strSql = string.Format("select ffieldname, FPage from icclasstableinfo where fclasstypeid= '{0}' and fkeyword='BILLNO' ", SqlText(vBillType));

                    dbt = MidData.ExecuteDt(strSql);

                    if (dbt != null && dbt.Rows.Count > 0)
                    {
                        //获取字段名称
                        string strFieldName = dbt.Rows[0]["ffieldname"].ToString();

                        //获取表名称
                        strSql = string.Format("select ftablename from icclasstypeentry where fparentid= '{0}' and findex={1}", SqlText(vBillType), dbt.Rows[0]["FPage"]);

                        dbt = MidData.ExecuteDt(strSql);

                        if (dbt != null && dbt.Rows.Count > 0)
                        {
                            string strTableName = dbt.Rows[0]["ftablename"].ToString();
                        }
                    }
                }
                else
                {
                    strSql = string.Format(@"select distinct a.fheadtable as TableName,b.ffieldname as BillFieldName from ictransactiontype a inner join ictemplate b on a.ftemplateid = b.fid and  
        
        b.fctltype = 4 and a.fid ='{0}' ", SqlText(vBillType));

                    dbt = MidData.ExecuteDt(strSql);

                    if (dbt != null && dbt.Rows.Count > 0)
                    {
                        //获取表名称和字段名
                        string strTableName = dbt.Rows[0]["TableName"].ToString();
                        string strFieldName = dbt.Rows[0]["BillFieldName"].ToString();
                    }
                    else
                    {
                        // If a transaction type's template has no control of type 4, the method
                        // stops here with an exception, before any counter is changed.
                        throw new Exception("单据模板错误!");
                    }
                }
				// The pipes around the serial number are removed to form the returned code, so
				// "PO|0012|" becomes "PO0012".
				strTemp = vNewBillCode.Replace("|","");
			    if (Convert.ToBoolean(vDict.GetValue("IsBy", false) as object))
				{
				
				    // A new t_billcodeby row starts its FNumMax at the issued number plus one, so
				    // issuing 7 stores 8. An existing row is incremented instead, which keeps
				    // FNumMax as the next number to hand out.
				    if (Convert.ToBoolean(vDict.GetValue("IsInsert", false) as object))
					{
					    // Because this statement is appended with +=, the batch that ExecuteSql
					    // sends begins with the last lookup SELECT above, followed by the insert
					    // or update.
					    strSql += string.Format(" insert into t_billcodeby(FBillTypeID,FFormatChar,FProjectVal,FNumMax) values ( '{0}','{1}','{2}',{3}) ", SqlText(vDict["BillTypeID"]), SqlText(vDict["FormatChar"]), SqlText(vDict["ProjectVal"]), (vSeqNo + 1));
					}
					else
					{
					    strSql += string.Format(" Update t_billcodeby set FNumMax=FNumMax+1 where FBillTypeID = '{0}' and FFormatChar='{1}' ", SqlText(vDict["BillTypeID"]), SqlText(vDict["FormatChar"]));
					}
					
				}
		        else
		        {
			         // Without a counter key, the serial rule's own fprojectval is incremented in
			         // place, and flength is kept at least as wide as fprojectval. The value
			         // captured in @fprojectval is copied into ICBillNo.FCurNo; the rule lookup
			         // uses a READUNCOMMITTED hint.
			         strSql = string.Format(@" DECLARE @TmpID INT DECLARE @fprojectval varchar(80) select @fprojectval='' SET @TmpID =  

            (SELECT FID FROM t_BillCodeRule WITH(READUNCOMMITTED) WHERE fbilltypeid='{0}' and fprojectid=3) update t_billcoderule set fprojectval = fprojectval+1,@fprojectval=isnull(fprojectval,1),flength=case when (flength-len(fprojectval)) >= 0 then flength else len(fprojectval) end where FID = @TmpID Update ICBillNo Set FCurNo = @fprojectval where fbillid = '{0}' ", SqlText(vBillType));
     
		        }
                MidData.ExecuteSql(strSql);
                return strTemp;
            }
            catch (Exception err)
            {
                throw err;
            }
		}
		
        //根据明细ID获取项目值
		private static string GetItemVal(long vItemID, string vTableName, string vFieldName, long vLength, string vAddChar, string vReChar)
		{
			string strSql = "";
			string strVal = "";
			long lngLeng = 0;
			string strShuffix = "";
			DataTable dbt;
			
			try
			{
			    // T_USER, matched case-insensitively, is keyed by FUserID; every other table is
			    // keyed by FItemID.
			    string v = vTableName.ToUpper();
                switch (v)
                {
                    case "T_USER":
                        strShuffix = "FUserID";
                        break;
                    default:
                        strShuffix = "FItemID";
                        break;
                }
			    // The table and field names come from rule data and are placed into the SQL as
			    // they are. Only the first returned row is used, because every branch inside the
			    // loop returns.
			    strSql = string.Format("select {0} from {1} where {2} = {3}", vFieldName, vTableName, strShuffix,vItemID);
				dbt = MidData.ExecuteDt(strSql);
				if(dbt.Rows.Count>0)
				{
				    foreach (DataRow dataRow in dbt.Rows)
				    {
				        strVal = dataRow[vFieldName].ToString();
				        // A vLength of 0 means no length limit, and the value is returned as read.
				        if (vLength == 0)
				        {
				            lngLeng = 0;
				        }
				        else
				        {
				            lngLeng = vLength - strVal.Length;
				        }
				        if (lngLeng > 0)
				        {
				            // Padding with spaces and then trimming leaves the value with no
				            // leading or trailing spaces, so any fill comes only from vAddChar.
				            // With vLength 6, value "AB" and vAddChar "0000000", the result is
				            // "AB0000". With vAddChar "0" the gap of 4 is not covered, and "AB" is
				            // returned unpadded.
				            string strTemp = new string(' ', (int) lngLeng);
				            //如果补充的长度比编码规则的长取正常的补齐


				            strVal = strVal + strTemp;
				            strVal = strVal.Trim();
				            if ((vLength - strVal.Length) > 0)
				            {
				                if (vAddChar.Length > (vLength - strVal.Length))
				                {
				                    return strVal + vAddChar.Substring(0, (int) (vLength - strVal.Length));
				                }
				                else
				                {
				                    return strVal;
				                }
				            }
				            else
				            {
				                return strVal;
				            }
				        }
				        else
				        {
				            if (lngLeng < 0)
				            {
				                // A value longer than vLength is cut, so "ABCDEFGH" with vLength 6
				                // gives "ABCDEF".
				                return strVal.Substring(0, (int) vLength);
				            }
				            else
				            {
				                return strVal;
				            }
				        }
				    }
				}
				else
				{
				    // When no row matches, the rule's replacement text vReChar is used instead.
				    return vReChar;
				}
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strVal;
		}

		//转换类型
		private static decimal DecimalParse(string arg)
		{
			decimal temp = new decimal(0);

			if (!string.IsNullOrEmpty(arg))
			{
				// Null, empty or unparsable text yields 0, because TryParse sets the out value to
				// zero when it fails.
				decimal.TryParse(arg, out temp);
			}

			return temp;
		}

		//转义SQL字符串中的单引号
		private static string SqlText(object value)
		{
			// Convert.ToString turns null into an empty string, and doubling the single quotes
			// lets the value sit inside a quoted SQL literal.
			return Convert.ToString(value).Replace("'", "''");
		}
    }
}
