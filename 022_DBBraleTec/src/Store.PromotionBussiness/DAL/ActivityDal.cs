/*
 * Static data access for promotion activities in SQL Server: it reads, inserts, updates and
 * soft-deletes rows of IC_CDPSActivity and supplies lookup lists such as web shops, stores, VIP
 * levels, items and system settings. Save is the central write path. It takes an activity ID from
 * the IC_CDPSGetSoloID counter table when needed, builds an insert or update with GetAddSQL or
 * GetUpdateSQL, appends each promotion's statements from PromotionDal and runs the whole list in
 * one ExecuteSqlTran call. GetModel goes the other way, turning a row into an ActivityModel
 * through DataRowToModel and attaching its promotions. Batch operations take comma-separated ID
 * strings that are filtered by ToSafeIDList before being spliced into SQL, and the Transfer
 * methods convert between enum values and the Chinese display labels.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using Kingdee.Store.PromotionBussiness.Model;
using System.IO;
namespace Kingdee.Store.PromotionBussiness.DAL
{
    /// <summary>
    /// 数据访问类:IC_CDPSActivity 活动访问类
    /// </summary>
    public static class ActivityDal
    {

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        private static bool Exists(int FActivityID)
        {
            // Counts rows with the given ID through a parameterised query and leaves the yes/no
            // decision to DbHelperSQL.Exists. GetNewActivityID uses it to detect a taken
            // candidate, and Save uses it to choose between insert and update.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from IC_CDPSActivity");
            strSql.Append(" where FActivityID=@FActivityID");
            SqlParameter[] parameters = {
					new SqlParameter("@FActivityID", SqlDbType.Int,4)			};
            parameters[0].Value = FActivityID;

            return DbHelperSQL.Exists(strSql.ToString(), parameters);
        }


        /// <summary>
        /// 创建新的活动ID  
        /// </summary>
        private static int GetNewActivityID()
        {
            // The candidate comes from the FActivityID column of the IC_CDPSGetSoloID counter
            // table, not from IC_CDPSActivity itself. The check below handles a candidate that is
            // already used by an activity.
            int newActivityID = DbHelperSQL.GetMaxID("FActivityID", "IC_CDPSGetSoloID");

            if (Exists(newActivityID))
            {
                // When the candidate is taken, both counters in IC_CDPSGetSoloID are reset to the
                // current maxima of IC_CDPSActivity and IC_CDPSPromotion, so the promotion counter
                // is realigned as well. The method then calls itself to draw a new candidate from
                // the corrected counter.
                DbHelperSQL.ExecuteSql("DECLARE @MaxFActivityID INT" +
                                         "\r\n                                         DECLARE @MaxPromotionID INT" +
                                         "\r\n                   select @MaxFActivityID = MAX(FActivityID) from IC_CDPSActivity" +
                                         "\r\n                   select @MaxPromotionID = MAX(FPromotionID) from IC_CDPSPromotion" +
                                         "\r\n\r\n                   update IC_CDPSGetSoloID set FActivityID =@MaxFActivityID,FPromotionID = @MaxPromotionID");

                newActivityID = GetNewActivityID();
            }
            // Stores the chosen ID in the counter table. It updates the existing row, or inserts
            // the first row when the table is empty. The ID is an int concatenated into the text,
            // so no quoting is involved. This runs as its own statement, before and apart from the
            // ExecuteSqlTran call that Save makes later.
            DbHelperSQL.ExecuteSql("if Exists(select * from IC_CDPSGetSoloID)" +
                                   "\r\n\t                                    update IC_CDPSGetSoloID set FActivityID=" + newActivityID +
                                   "\r\n                                    else" +
                                   "\r\n\t                                    insert into IC_CDPSGetSoloID (FActivityID) values (" +
                                   newActivityID + ")");
            return newActivityID;
        }

        /// <summary>
        /// Builds the parameterised insert for a new activity and hands it back through the out
        /// arguments. It always returns true, and any exception is rethrown as a plain Exception
        /// carrying only the message. model.FActivityID must already hold the allocated ID; Save
        /// ensures this by calling GetNewActivityID first.
        /// </summary>
        private static bool GetAddSQL(ActivityModel model, out string key, out SqlParameter[] value)
        {
            try
            {
                StringBuilder SQLStr = new StringBuilder();
                SQLStr.Append("insert into IC_CDPSActivity(");
                SQLStr.Append(
                    "FActivityType,FActivityName,FStartTime,FEndTime,FEffictiveRangeByWeekDay,FEffictiveRangeByMonthDay,\r\n" +
                    "                                FVIPLevels,FWebShopInActivity,FStoreInActivity,FDescription,FAdvanceStop,FAdvaceStopDate,\r\n" +
                    "                                FCretedDate,FModifyDate,FDeleteDate,FDeleted,FLimitTimeStart,FLimitTimeEnd,FActivityID,\r\n" +
                    "                                FCreaterID,FRuleBuy,FRuleReach)");
                SQLStr.Append(" values (");
                // FCretedDate and FModifyDate both take the server's GETDATE() and FDeleteDate
                // starts as null, so these three columns have no parameters.
                SQLStr.Append("@FActivityType,@FActivityName,@FStartTime,@FEndTime,@FEffictiveRangeByWeekDay,@FEffictiveRangeByMonthDay,\r\n" +
                              "                                @FVIPLevels,@FWebShopInActivity,@FStoreInActivity,@FDescription,@FAdvanceStop,@FAdvaceStopDate,\r\n" +
                              "                                GETDATE(),GETDATE(),null,@FDeleted,@FLimitTimeStart,@FLimitTimeEnd,@FActivityID,\r\n" +
                              "                                @FCreaterID,@FRuleBuy,@FRuleReach)");

                // Each parameter's position in this array is the index used in the assignments
                // below, so adding a parameter means shifting every later index. A size of -1
                // declares NVARCHAR(MAX).
                SqlParameter[] parameters = {
                                            new SqlParameter("@FActivityType",SqlDbType.SmallInt,2),
                                            new SqlParameter("@FActivityName",SqlDbType.NVarChar,50),
                                            new SqlParameter("@FStartTime",SqlDbType.DateTime),
                                            new SqlParameter("@FEndTime",SqlDbType.DateTime),
                                            new SqlParameter("@FEffictiveRangeByWeekDay",SqlDbType.NVarChar,50),
                                            new SqlParameter("@FEffictiveRangeByMonthDay",SqlDbType.NVarChar,100),
                                            new SqlParameter("@FVIPLevels",SqlDbType.NVarChar,-1),
                                            new SqlParameter("@FWebShopInActivity",SqlDbType.NVarChar,-1),
                                            new SqlParameter("@FStoreInActivity",SqlDbType.NVarChar,-1),
                                            new SqlParameter("@FDescription",SqlDbType.NVarChar,-1),
                                            new SqlParameter("@FAdvanceStop",SqlDbType.SmallInt,2),
                                            new SqlParameter("@FAdvaceStopDate",SqlDbType.DateTime),
                                            new SqlParameter("@FDeleted",SqlDbType.SmallInt,2),
                                            new SqlParameter("@FLimitTimeStart",SqlDbType.DateTime),
                                            new SqlParameter("@FLimitTimeEnd",SqlDbType.DateTime),
                                            new SqlParameter("@FActivityID",SqlDbType.Int),
                                            new SqlParameter("@FCreaterID",SqlDbType.Int),
                                            new SqlParameter("@FRuleBuy",SqlDbType.SmallInt,2),
                                            new SqlParameter("@FRuleReach",SqlDbType.SmallInt,2)
                                            
                                        };
                parameters[0].Value = model.FActivityType;
                parameters[1].Value = model.FActivityName;
                parameters[2].Value = model.FStartTime;
                parameters[3].Value = model.FEndTime;
                parameters[4].Value = model.FEffictiveRangeByWeekDay;
                parameters[5].Value = model.FEffictiveRangeByMonthDay;
                parameters[6].Value = model.FVIPLevels;
                parameters[7].Value = model.FWebShopInActivity;
                parameters[8].Value = model.FStoreInActivity;
                parameters[9].Value = model.FDescription;
                parameters[10].Value = model.FAdvanceStop;
                parameters[11].Value = model.FAdvaceStopDate;
                parameters[12].Value = model.FDeleted;
                parameters[13].Value = model.FLimitTimeStart;
                parameters[14].Value = model.FLimitTimeEnd;
                parameters[15].Value = model.FActivityID;
                // The creator is the logged-in user from SQLConnection.UserID, not
                // model.FCreaterID.
                parameters[16].Value = SQLConnection.UserID;

                parameters[17].Value = model.FRuleBuy;
                parameters[18].Value = model.FRuleReach;

                key = SQLStr.ToString();
                value = parameters;
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds the parameterised update for an existing activity, matched by FActivityID. Unlike
        /// the insert, it leaves FCreaterID and FCretedDate untouched, stamps FModifyDate with
        /// GETDATE() and sets FModifierID to the current user. Like the insert builder, it returns
        /// true or rethrows the message as a plain Exception.
        /// </summary>
        private static bool GetUpdateSQL(ActivityModel model, out string key, out SqlParameter[] value)
        {
            try
            {
                StringBuilder SQLStr = new StringBuilder();
                SQLStr.Append("update IC_CDPSActivity set ");
                SQLStr.Append(
                    "FActivityType=@FActivityType,FActivityName=@FActivityName,FStartTime=@FStartTime,FEndTime=@FEndTime,");
                SQLStr.Append("FEffictiveRangeByWeekDay=@FEffictiveRangeByWeekDay,FEffictiveRangeByMonthDay=@FEffictiveRangeByMonthDay,");
                SQLStr.Append("FVIPLevels=@FVIPLevels,FWebShopInActivity=@FWebShopInActivity,");
                SQLStr.Append("FStoreInActivity=@FStoreInActivity,FDescription=@FDescription,");
                SQLStr.Append("FAdvanceStop=@FAdvanceStop,FAdvaceStopDate=@FAdvaceStopDate,");
                SQLStr.Append("FLimitTimeStart=@FLimitTimeStart,FLimitTimeEnd=@FLimitTimeEnd,");
                SQLStr.Append("FDeleted=@FDeleted,FModifyDate=GETDATE(),");
                SQLStr.Append("FModifierID=@FModifierID,");
                SQLStr.Append("FRuleBuy=@FRuleBuy,FRuleReach=@FRuleReach");
                SQLStr.Append(" where FActivityID=@FActivityID");

                // The order here differs from GetAddSQL: FLimitTimeStart and FLimitTimeEnd come
                // before FDeleted, and FModifierID takes index 15, which the insert gives to
                // FActivityID. Index assignments therefore cannot be copied between the two
                // builders.
                SqlParameter[] parameters = {
                                            new SqlParameter("@FActivityType",SqlDbType.SmallInt,2),
                                            new SqlParameter("@FActivityName",SqlDbType.NVarChar,50),
                                            new SqlParameter("@FStartTime",SqlDbType.DateTime),
                                            new SqlParameter("@FEndTime",SqlDbType.DateTime),
                                            new SqlParameter("@FEffictiveRangeByWeekDay",SqlDbType.NVarChar,50),
                                            new SqlParameter("@FEffictiveRangeByMonthDay",SqlDbType.NVarChar,100),
                                            new SqlParameter("@FVIPLevels",SqlDbType.NVarChar,-1),
                                            new SqlParameter("@FWebShopInActivity",SqlDbType.NVarChar,-1),
                                            new SqlParameter("@FStoreInActivity",SqlDbType.NVarChar,-1),
                                            new SqlParameter("@FDescription",SqlDbType.NVarChar,-1),
                                            new SqlParameter("@FAdvanceStop",SqlDbType.SmallInt,2),
                                            new SqlParameter("@FAdvaceStopDate",SqlDbType.DateTime),
                                            new SqlParameter("@FLimitTimeStart",SqlDbType.DateTime),
                                            new SqlParameter("@FLimitTimeEnd",SqlDbType.DateTime),
                                            new SqlParameter("@FDeleted",SqlDbType.SmallInt,2),
                                            new SqlParameter("@FModifierID",SqlDbType.Int),
                                            new SqlParameter("@FActivityID",SqlDbType.Int),
                                            new SqlParameter("@FRuleBuy",SqlDbType.SmallInt,2),
                                            new SqlParameter("@FRuleReach",SqlDbType.SmallInt,2)
                                        };
                parameters[0].Value = model.FActivityType;
                parameters[1].Value = model.FActivityName;
                parameters[2].Value = model.FStartTime;
                parameters[3].Value = model.FEndTime;
                parameters[4].Value = model.FEffictiveRangeByWeekDay;
                parameters[5].Value = model.FEffictiveRangeByMonthDay;
                parameters[6].Value = model.FVIPLevels;
                parameters[7].Value = model.FWebShopInActivity;
                parameters[8].Value = model.FStoreInActivity;
                parameters[9].Value = model.FDescription;
                parameters[10].Value = model.FAdvanceStop;
                parameters[11].Value = model.FAdvaceStopDate;
                parameters[12].Value = model.FLimitTimeStart;
                parameters[13].Value = model.FLimitTimeEnd;
                parameters[14].Value = model.FDeleted;
                // The modifier is the current session user, taken from SQLConnection.UserID rather
                // than from the model.
                parameters[15].Value = SQLConnection.UserID;
                parameters[16].Value = model.FActivityID;

                parameters[17].Value = model.FRuleBuy;
                parameters[18].Value = model.FRuleReach;

                key = SQLStr.ToString();
                value = parameters;
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }
        /// <summary>
        /// 生成sql操作语句
        /// </summary>
        private static bool GetDeleteSQL(ActivityModel model, out string key, out SqlParameter[] value)
        {
            // Produces a hard delete of the activity row alone. Promotions and the item and rule
            // tables are not touched, unlike the soft delete in DeleteList.
            try
            {
                StringBuilder SQLStr = new StringBuilder();
                SQLStr.Append("delete from IC_CDPSActivity ");
                SQLStr.Append(" where FActivityID=@FActivityID");

                SqlParameter[] parameters = {
					new SqlParameter("@FActivityID", SqlDbType.Int,4)			};
                parameters[0].Value = model.FActivityID;
                key = SQLStr.ToString();
                value = parameters;
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Copies a DataRow into a new ActivityModel; a null row yields a model with default values
        /// and no promotions. A column is copied only when it is non-empty. A SQL NULL arrives as
        /// DBNull, whose ToString() is an empty string, so the "" tests are what skip NULL columns
        /// and let those properties keep their defaults.
        /// </summary>
        private static ActivityModel DataRowToModel(DataRow row)
        {
            ActivityModel model = new ActivityModel();
            if (row != null)
            {
                if (row["FActivityID"] != null && row["FActivityID"].ToString() != "")
                {
                    model.FActivityID = int.Parse(row["FActivityID"].ToString());
                }
                if (row["FActivityType"] != null && row["FActivityType"].ToString() != "")
                {
                    model.FActivityType = int.Parse(row["FActivityType"].ToString());
                }
                // Text columns checked only against null receive an empty string for a SQL NULL,
                // instead of keeping their default.
                if (row["FActivityName"] != null)
                {
                    model.FActivityName = row["FActivityName"].ToString();
                }
                if (row["FStartTime"] != null && row["FStartTime"].ToString() != "")
                {
                    // Start and end dates go through ToString() and DateTime.Parse, which relies
                    // on the current culture parsing its own output. The limit-time columns
                    // further down use Convert.ToDateTime on the raw value instead.
                    model.FStartTime = DateTime.Parse(row["FStartTime"].ToString());
                }
                if (row["FEndTime"] != null && row["FEndTime"].ToString() != "")
                {
                    model.FEndTime = DateTime.Parse(row["FEndTime"].ToString());
                }
                if (row["FEffictiveRangeByWeekDay"] != null)
                {
                    model.FEffictiveRangeByWeekDay = row["FEffictiveRangeByWeekDay"].ToString();
                }
                if (row["FEffictiveRangeByMonthDay"] != null)
                {
                    model.FEffictiveRangeByMonthDay = row["FEffictiveRangeByMonthDay"].ToString();
                }
                if (row["FVIPLevels"] != null && row["FVIPLevels"].ToString() != "")
                {
                    model.FVIPLevels = row["FVIPLevels"].ToString();
                }
                if (row["FWebShopInActivity"] != null && row["FWebShopInActivity"].ToString() != "")
                {
                    model.FWebShopInActivity = (row["FWebShopInActivity"].ToString());
                }
                if (row["FStoreInActivity"] != null && row["FStoreInActivity"].ToString() != "")
                {
                    model.FStoreInActivity = row["FStoreInActivity"].ToString();
                }
                if (row["FDescription"] != null)
                {
                    model.FDescription = row["FDescription"].ToString();
                }
                if (row["FAdvanceStop"] != null && row["FAdvanceStop"].ToString() != "")
                {
                    model.FAdvanceStop = int.Parse(row["FAdvanceStop"].ToString());
                }
                if (row["FAdvaceStopDate"] != null && row["FAdvaceStopDate"].ToString() != "")
                {
                    model.FAdvaceStopDate = DateTime.Parse(row["FAdvaceStopDate"].ToString());
                }
                if (row["FLimitTimeEnd"] != null && row["FLimitTimeEnd"].ToString() != "")
                {
                    model.FLimitTimeEnd = Convert.ToDateTime(row["FLimitTimeEnd"]);
                }
                if (row["FLimitTimeStart"] != null && row["FLimitTimeStart"].ToString() != "")
                {
                    model.FLimitTimeStart = Convert.ToDateTime(row["FLimitTimeStart"]);
                }
                if (row["FRuleBuy"] != null && row["FRuleBuy"].ToString() != "")
                {
                    model.FRuleBuy = int.Parse(row["FRuleBuy"].ToString());
                }
                if (row["FRuleReach"] != null && row["FRuleReach"].ToString() != "")
                {
                    model.FRuleReach = int.Parse(row["FRuleReach"].ToString());
                }

                // FModifierID and FCreaterID are converted without the empty check.
                // Convert.ToInt32 throws on DBNull, so every row passed here must hold values in
                // these two columns.
                model.FModifierID = Convert.ToInt32(row["FModifierID"]);
                model.FCreaterID = Convert.ToInt32(row["FCreaterID"]);

                // A model loaded from the database is marked as a modification.
                model.Operation = Enum_Operation.Operation_Modify;

                /*每次操作重新载入数据库*/

                DataTable dtPromotion = PromotionDal.GetList(" FActivityID=" + int.Parse(row["FActivityID"].ToString()),
                                                             false).Tables[0];
                // Each promotion row supplies only its ID, and PromotionDal.GetModel then loads
                // the full promotion. An activity with n promotions therefore costs one list query
                // plus n model queries.
                foreach (DataRow proRow in dtPromotion.Rows)
                {
                    PromotionModel proModel = PromotionDal.GetModel(int.Parse(proRow["FPromotionID"].ToString()));
                    model.Promotions.Add(proModel);
                }
            }
            return model;
        }


        /// <summary>
        /// Appends one line of text to JSON.txt under a fixed folder on drive C, creating the
        /// folder and the file on first use.
        /// </summary>
        private static void WriteJSONToText(string strJosn)
        {
            var fileLog = @"C:\JOSNTEXT";
            var fileNameLog = fileLog + "\\JSON.txt";

            //文件夹不存在则创建
            if (!Directory.Exists(fileLog))
            {
                Directory.CreateDirectory(fileLog);
                var dir = new DirectoryInfo(fileLog);
                dir.Attributes = FileAttributes.Normal & FileAttributes.Directory;//设置文件夹属性，不然下面在创建文件夹时会出现异常
            }
            //日志文件不存在则创建否则写进行日志文件中
            FileStream fs;
            // The file is opened for append when it exists and created otherwise. The writer is
            // closed before the underlying stream it wraps.
            if (File.Exists(fileNameLog))
            {
                fs = new FileStream(fileNameLog, FileMode.Append, FileAccess.Write);
            }
            else
            {
                fs = new FileStream(fileNameLog, FileMode.Create, FileAccess.Write);
            }
            var m_streamWriter = new StreamWriter(fs);
            //开始写入
            m_streamWriter.WriteLine(strJosn);
            m_streamWriter.Close();
            fs.Close();
        }

        /// <summary>
        /// 是否存在活动名称
        /// </summary>
        /// <param name="activityname"></param>
        /// <returns></returns>
        public static bool ActivityExist(string activityname)
        {
            // Counts activities with exactly this name among rows with FDeleted = 0. A name held
            // only by soft-deleted activities therefore counts as free. The method returns true
            // only when the count is above zero.
            SqlParameter[] parameters = {
					new SqlParameter("@FActivityName", SqlDbType.NVarChar,50)			};
            parameters[0].Value = activityname;


            string sql = "select count(1) from IC_CDPSActivity where FActivityname = @FActivityName and FDeleted =0";

            DataSet ds = DbHelperSQL.Query(sql, parameters);
            if (ds.Tables[0].Rows.Count > 0 && int.Parse(ds.Tables[0].Rows[0][0].ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// 只保留ID列表中的整数ID
        /// </summary>
        private static string ToSafeIDList(string idList)
        {
            // Rebuilds a comma-separated list from the pieces that parse as int after trimming
            // spaces and single quotes; every other piece is dropped. For "1, '2',x,3" the pieces
            // give 1, 2, nothing and 3, and the result is "1,2,3". Null or empty input yields an
            // empty string.
            List<string> ids = new List<string>();
            if (!string.IsNullOrEmpty(idList))
            {
                foreach (string part in idList.Split(','))
                {
                    int id;
                    if (int.TryParse(part.Trim().Trim('\''), out id))
                    {
                        ids.Add(id.ToString());
                    }
                }
            }
            return string.Join(",", ids.ToArray());
        }


        /// <summary>
        /// 删除一批数据
        /// </summary>
        public static bool DeleteList(string FActivityIDlist)
        {
            // Soft-deletes activities and everything under them. Gift items, buy items and
            // discount-gift rules are reached through the activities' promotions; then the
            // promotions are marked, then the activities, which also get FDeleteDate. The five
            // statements are concatenated into one batch, and String.Format puts the filtered ID
            // list into every {0}. The method returns true whenever ExecuteSqlTran does not throw.
            StringBuilder strSql = new StringBuilder();

            string suffix = "where FPromotionID in (select FPromotionID from IC_CDPSPromotion where FActivityID in ({0}))";
            strSql.Append("update IC_CDPSGiftItem set FDeleted =1 " + suffix);
            strSql.Append("update IC_CDPSBuyItem set FDeleted =1 " + suffix);
            strSql.Append("update IC_CDPSDiscountGiftRule set FDeleted =1 " + suffix);
            strSql.Append("update IC_CDPSPromotion set FDeleted =1 where FActivityID in ({0})  ");
            strSql.Append("update IC_CDPSActivity set FDeleted =1 ,FDeleteDate=GETDATE()  where FActivityID in ({0})  ");

            DbHelperSQL.ExecuteSqlTran(String.Format(strSql.ToString(), ToSafeIDList(FActivityIDlist)));

            return true;
        }


        /// <summary>
        /// Checks that every listed activity is running right now. If any of them was already
        /// stopped early, has not started yet or has already ended by the server clock, errmsg is
        /// set and false is returned. IDs that match no row are ignored.
        /// </summary>
        public static bool BeforeAdvanceStop(string FActivityIDlist, out string errmsg)
        {
            errmsg = string.Empty;
            StringBuilder strSql = new StringBuilder();

            strSql.Append(String.Format(@"select FActivityName from ic_cdpsactivity where FActivityID in ({0}) 
                and (FAdvanceStop =1 or FStartTime>GETDATE() or FEndTime<GETDATE() )", ToSafeIDList(FActivityIDlist)));

            DataTable dt = DbHelperSQL.Query(strSql.ToString()).Tables[0];

            // One offending row is enough to fail the whole list.
            if (dt.Rows.Count > 0)
            {
                errmsg = "只能提前结束进行中的活动！";
                return false;
            }

            return true;
        }



        /// <summary>
        /// 提前结束
        /// </summary>
        /// <param name="FActivityIDlist"></param>
        /// <returns></returns>
        public static bool AdvanceStopList(string FActivityIDlist)
        {
            // Ends the listed activities at once. FAdvanceStop becomes 1, and both FAdvaceStopDate
            // and FEndTime take the server time, so FEndTime no longer holds the planned end. This
            // statement does not check activity state itself; BeforeAdvanceStop is the separate
            // check for that.
            StringBuilder strSql = new StringBuilder();

            strSql.Append("update IC_CDPSActivity  set FAdvanceStop =1,FAdvaceStopDate =GETDATE(),FEndTime = GETDATE()");
            strSql.Append(" where FActivityID in (" + ToSafeIDList(FActivityIDlist) + ")  ");

            int rows = DbHelperSQL.ExecuteSql(strSql.ToString());
            // Returns true when at least one row was updated; an ID list that matches nothing
            // gives false.
            if (rows > 0)
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// 获得活动内容
        /// </summary>
        /// <param name="FActivityID"></param>
        /// <returns></returns>
        public static ActivityModel GetModel(int FActivityID)
        {
            // Loads one activity by ID and, through DataRowToModel, all of its promotions. It
            // returns null when no row exists. Soft-deleted activities are not filtered out here.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from IC_CDPSActivity ");
            strSql.Append(" where FActivityID=@FActivityID");
            SqlParameter[] parameters = {
					new SqlParameter("@FActivityID", SqlDbType.Int,4)			};
            parameters[0].Value = FActivityID;

            DataSet ds = DbHelperSQL.Query(strSql.ToString(), parameters);
            if (ds.Tables[0].Rows.Count > 0)
            {
                return DataRowToModel(ds.Tables[0].Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// 获得所有的网店数据列表
        /// </summary>
        public static DataTable GetAllWebShopList()
        {
            // Returns name and ID only for web shops with FUnUsed = 0.
            string sqlwebshop = @"SELECT FWebShopName,FWebShopID FROM IC_WebshopToStorage where FUnUsed = 0";
            DataSet ds = DbHelperSQL.Query(sqlwebshop);
            DataTable dt = ds.Tables[0];
            return dt;

        }

        /// <summary>
        /// 获得所有的实体门店数据列表
        /// </summary>
        public static DataSet GetAllRealShopList()
        {
            // Reads t_Item rows with FItemClassID 10. FItemID and FParentID are aliased as ID and
            // ParentID, and FItemID is selected again under its own name, so the result has both
            // ID and FItemID with the same value.
            string sql = @"select FItemID as ID,FName,FParentID as ParentID,FDetail,FItemID  from t_Item where FItemClassID =10 ";
            return DbHelperSQL.Query(sql);
        }


        /// <summary>
        /// 保存活动
        /// </summary>
        /// <returns></returns>
        public static int Save(ActivityModel activity)
        {
            //如果是弹出的是被修改过的窗口，则执行保存
            if (activity.HasDateTimeChanged || activity.HasContentChanged)
            {
                // Taken when dates or content changed. Every statement for the activity and its
                // promotions is collected in sqlParamsList and then run together in a single
                // ExecuteSqlTran call.
                List<DbHelperSQL.ListSqlWithParams> sqlParamsList = new List<DbHelperSQL.ListSqlWithParams>();
                Enum_Operation operation = activity.Operation;

                string sql = String.Empty;

                SqlParameter[] parameters = null;

                /*拆分活动*/
                if (!Exists(activity.FActivityID) || activity.FActivityID == 0)
                {

                    // A zero ID, or one not found in the table, means a new activity. The ID is
                    // allocated first so that the insert and every promotion below can carry it.
                    // For example, a model with FActivityID 0 gets the ID chosen by
                    // GetNewActivityID, say 42, and each promotion's FActivityID is then set to 42
                    // before its SQL is generated.
                    activity.FActivityID = GetNewActivityID();

                    GetAddSQL(activity, out sql, out parameters);
                }
                else
                {
                    // An existing ID produces an update of every activity column built by
                    // GetUpdateSQL.
                    GetUpdateSQL(activity, out sql, out parameters);
                }

                sqlParamsList.Add(new DbHelperSQL.ListSqlWithParams(sql, parameters));

                // Promotion statements are appended after the activity statement, so the batch
                // writes the activity first. PromotionDal.GetSaveSql adds its own statements to
                // the same list, which is passed by ref.
                foreach (PromotionModel promotion in activity.Promotions)
                {
                    promotion.FActivityID = activity.FActivityID;

                    PromotionDal.GetSaveSql(promotion, ref sqlParamsList);
                }
                try
                {
                    // Returns 0 after a successful full save; any failure is rethrown as a plain
                    // Exception carrying only the message.
                    DbHelperSQL.ExecuteSqlTran(sqlParamsList);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }

            //仅修改了名称和描述
            if (activity.HasDescChanged)
            {

                // Description-only path: it updates name, store list and description in place,
                // leaving the other columns, FModifyDate and FModifierID included, unchanged, and
                // then returns 0.
                StringBuilder SQLStr = new StringBuilder();
                SQLStr.Append("update IC_CDPSActivity set ");
                SQLStr.Append(
                    "FActivityName=@FActivityName,FStoreInActivity=@FStoreInActivity,FDescription=@FDescription");
                SQLStr.Append(" where FActivityID=@FActivityID");

                SqlParameter[] parameters = {
                                            new SqlParameter("@FActivityName",SqlDbType.NVarChar,50),
                                            new SqlParameter("@FStoreInActivity",SqlDbType.NVarChar,-1),
                                            new SqlParameter("@FDescription",SqlDbType.NVarChar,-1),
                                            new SqlParameter("@FActivityID",SqlDbType.Int)
                                            
                                        };
                parameters[0].Value = activity.FActivityName;
                parameters[1].Value = activity.FStoreInActivity;
                parameters[2].Value = activity.FDescription;
                parameters[3].Value = activity.FActivityID;

                DbHelperSQL.Query(SQLStr.ToString(), parameters);

                return 0;
            }
            // 1 means none of the three change flags was set and nothing was written.
            return 1;

        }

        /// <summary>
        /// Lists the display labels of the gift types that belong to an activity type by walking a
        /// range of Enum_GiftType values, so it relies on those members being numbered
        /// consecutively. Gift activities cover GiftByFull through GiftByReach inclusive, discount
        /// activities DiscountByFull through DiscountByReach, and portfolio activities the three
        /// values starting at PortfolioByFull. Any other type gives an empty list.
        /// </summary>
        public static List<string> GetActivityTypeList(Enum_FActivityType eProType)
        {
            List<string> slist = new List<string>();

            if (eProType == Enum_FActivityType.FActivityType_RetailGift)
            {
                for (int i = (int)Enum_GiftType.GiftType_GiftByFull; i < (int)Enum_GiftType.GiftType_GiftByReach + 1; i++)
                {

                    slist.Add(TransferGiftType((Enum_GiftType)i));

                }

            }
            else if (eProType == Enum_FActivityType.FActivityType_RetailDiscount)
            {
                for (int i = (int)Enum_GiftType.GiftType_DiscountByFull; i < (int)Enum_GiftType.GiftType_DiscountByReach + 1; i++)
                {

                    slist.Add(TransferGiftType((Enum_GiftType)i));

                }

            }
            else if (eProType == Enum_FActivityType.FActivityType_Portfolio)
            {
                // The portfolio upper bound is PortfolioByFull + 3 instead of a named last member.
                // If PortfolioByFull were 9, the loop would yield labels for 9, 10 and 11.
                for (int i = (int)Enum_GiftType.GiftType_PortfolioByFull; i < (int)Enum_GiftType.GiftType_PortfolioByFull + 3; i++)
                {

                    slist.Add(TransferGiftType((Enum_GiftType)i));


                }
            }
            return slist;

        }

        /// <summary>
        /// 获得对应的会员等级
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, int> GetVIPType()
        {
            // Maps each VIP level name to its FID. Dictionary.Add throws ArgumentException if two
            // levels share a name. Both TransferLevel overloads call this when no dictionary is
            // passed in.
            string vipsql = "select FID,FName from IC_VIPLevel";
            DataSet ds = DbHelperSQL.Query(vipsql);
            Dictionary<string, int> dict = new Dictionary<string, int>();

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dict.Add(dr["FName"].ToString(), Convert.ToInt32(dr["FID"]));

            }

            return dict;
        }



        /// <summary>
        /// 获得渠道客户等级
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, int> GetDistributorType()
        {
            // Returns a new empty dictionary every time.
            Dictionary<string, int> dict = new Dictionary<string, int>();

            return dict;
        }
        /// <summary>
        /// 获取所有可用的订单来源
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, int> GetBillSource()
        {
            // Reads the same FID and FName pairs from IC_VIPLevel as GetVIPType, with the same
            // exception on duplicate names.
            string vipsql = "select FID,FName from IC_VIPLevel";
            DataSet ds = DbHelperSQL.Query(vipsql);
            Dictionary<string, int> dict = new Dictionary<string, int>();

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dict.Add(dr["FName"].ToString(), Convert.ToInt32(dr["FID"]));

            }

            return dict;
        }




        /// <summary>
        /// 转换活动类型,从枚举到字符串 
        /// </summary>
        /// <param name="activitytype"></param>
        /// <returns></returns>
        public static string TransferActivityType(Enum_FActivityType activitytype)
        {
            // Turns an activity type into its Chinese label; any value not listed gets the generic
            // unknown-type label.
            string sType = string.Empty;

            switch (activitytype)
            {
                case Enum_FActivityType.FActivityType_RetailDiscount:
                    sType = "客户折扣促销";
                    break;
                case Enum_FActivityType.FActivityType_RetailGift:
                    sType = "客户赠品促销";
                    break;
                case Enum_FActivityType.FActivityType_Portfolio:
                    sType = "客户组合促销";
                    break;
                default:
                    sType = "未知的活动类型";
                    break;
            }

            return sType;
        }

        /// <summary>
        /// 转换促销类型
        /// </summary>
        /// <param name="gifttype"></param>
        /// <returns></returns>
        public static string TransferGiftType(Enum_GiftType gifttype)
        {
            // These label texts must match the string overload below exactly, because that
            // overload maps labels back to enum values. GetActivityTypeList also builds its lists
            // from these labels.
            string sType = string.Empty;

            switch (gifttype)
            {
                case Enum_GiftType.GiftType_GiftByFull: sType = "全场送赠品"; break;
                case Enum_GiftType.GiftType_GiftByBuy: sType = "买就送赠品"; break;
                case Enum_GiftType.GiftType_GiftByReach: sType = "满就送赠品"; break;
                case Enum_GiftType.GiftType_DiscountByFull: sType = "全场折"; break;
                case Enum_GiftType.GiftType_DiscountByBuy: sType = "买就折"; break;
                case Enum_GiftType.GiftType_DiscountByReach: sType = "满就折"; break;
                case Enum_GiftType.GiftType_PointsByFull: sType = "全场送积分"; break;
                case Enum_GiftType.GiftType_PointsByBuy: sType = "买就送积分"; break;
                case Enum_GiftType.GiftType_PointsByReach: sType = "满就送积分"; break;
                case Enum_GiftType.GiftType_PortfolioByFull: sType = "全场折赠"; break;
                case Enum_GiftType.GiftType_PortfolioByReach: sType = "满就折赠"; break;
                case Enum_GiftType.GiftType_PortfolioByBuy: sType = "买就折赠"; break;
                default: sType = "未知的活动类型"; break;
            }

            return sType;
        }
        /// <summary>
        /// 转换促销类型
        /// </summary>
        /// <param name="gifttype"></param>
        /// <returns></returns>
        public static Enum_GiftType TransferGiftType(string gifttype)
        {
            // Reverse of the enum-to-label overload. Unknown text, including the unknown-type
            // label, falls back to GiftType_GiftByFull, so a round trip of an unlisted enum value
            // does not give back the original value.
            Enum_GiftType etype = Enum_GiftType.GiftType_GiftByFull;

            switch (gifttype)
            {
                case "全场送赠品":
                    etype = Enum_GiftType.GiftType_GiftByFull; break;
                case "买就送赠品":
                    etype = Enum_GiftType.GiftType_GiftByBuy; break;
                case "满就送赠品":
                    etype = Enum_GiftType.GiftType_GiftByReach; break;
                case "全场折":
                    etype = Enum_GiftType.GiftType_DiscountByFull; break;
                case "买就折":
                    etype = Enum_GiftType.GiftType_DiscountByBuy; break;
                case "满就折":
                    etype = Enum_GiftType.GiftType_DiscountByReach; break;
                case "全场送积分":
                    etype = Enum_GiftType.GiftType_PointsByFull; break;
                case "买就送积分":
                    etype = Enum_GiftType.GiftType_PointsByBuy; break;
                case "满就送积分":
                    etype = Enum_GiftType.GiftType_PointsByReach; break;
                case "全场折赠":
                    etype = Enum_GiftType.GiftType_PortfolioByFull; break;
                case "满就折赠":
                    etype = Enum_GiftType.GiftType_PortfolioByReach; break;
                case "买就折赠":
                    etype = Enum_GiftType.GiftType_PortfolioByBuy; break;
                default:
                    break;
            }

            return etype;
        }


        /// <summary>
        /// 翻译赠送的方式 
        /// </summary>
        /// <param name="giftmodel"></param>
        /// <returns></returns>
        public static string TransferGiftModel(Enum_GiftModel giftmodel)
        {
            // Some labels contain a {0} placeholder for the caller to fill with a count through
            // String.Format. GiftModel_None yields an empty string, while values that are not
            // listed get the unknown-mode label.
            string sGiftModel = string.Empty;

            switch (giftmodel)
            {

                case Enum_GiftModel.GiftModel_GiftAll:
                    sGiftModel = "购买所有商品赠送赠品"; break;
                case Enum_GiftModel.GiftModel_GiftByTypes:
                    sGiftModel = "购买{0}种商品赠送赠品"; break;
                case Enum_GiftModel.GiftModel_GiftByMaxAmount:
                    sGiftModel = "以最高金额赠送"; break;
                case Enum_GiftModel.GiftModel_GiftByReachAmount:
                    sGiftModel = "满足金额叠加赠送"; break;
                case Enum_GiftModel.GiftModel_DicountByAll:
                    sGiftModel = "购买所有商品打折"; break;
                case Enum_GiftModel.GiftModel_DicountByAny:
                    sGiftModel = "购买{0}种商品打折"; break;
                case Enum_GiftModel.GiftModel_GiftByQty:
                    sGiftModel = "购买{0}个商品赠送赠品"; break;
                case Enum_GiftModel.GiftModel_AdaptAll:
                    sGiftModel = "购买全场任意商品，满足金额赠送"; break;
                case Enum_GiftModel.GiftModel_AdaptList:
                    sGiftModel = "购买列表中商品，满足金额赠送"; break;
                case Enum_GiftModel.GiftModel_DicountByQty:
                    sGiftModel = "购买数量为{0}的商品打折"; break;
                case Enum_GiftModel.GiftModel_None:
                    break;
                default:
                    sGiftModel = "未知的赠送模式";
                    break;
            }

            return sGiftModel;

        }




        /// <summary>
        ///转换等级，类型从字符串到数字 
        /// </summary>
        /// <param name="slevel"></param>
        /// <returns></returns>
        public static int TransferLevel(string slevel, Dictionary<string, int> dict = null
            , Enum_FActivityType promotiontype = Enum_FActivityType.FActivityType_RetailGift)
        {
            // Looks up a level name in dict and loads the VIP levels from the database when no
            // dict is given, so repeated calls without one query each time. An unknown name throws
            // KeyNotFoundException.
            if (dict == null)
            {
                dict = GetVIPType();
            }
            int ilevel = dict[slevel];
            return ilevel;
        }


        /// <summary>
        /// 转换等级，类型从数字到字符串  
        /// </summary>
        /// <param name="ilevel"></param>
        /// <returns></returns>
        public static string TransferLevel(int ilevel, Dictionary<string, int> dict = null
            , Enum_FActivityType promotiontype = Enum_FActivityType.FActivityType_RetailGift)
        {
            // Reverse lookup by a linear scan over dict. The scan does not stop at a match, so if
            // two names share an ID the last one enumerated wins; when nothing matches, the result
            // is an empty string.
            if (dict == null)
            {
                dict = GetVIPType();
            }

            string slevel = String.Empty;

            foreach (KeyValuePair<string, int> kvt in dict)
            {
                if (kvt.Value == ilevel)
                {
                    slevel = kvt.Key;
                }
            }
            return slevel;
        }

        /// <summary>
        /// 获取当前的系统时间
        /// </summary>
        /// <returns></returns>
        public static DateTime GetNowTime()
        {
            // Uses the database server's clock, the same source as the GETDATE() calls in this
            // class's SQL, so comparisons with stored times do not depend on the client clock.
            return Convert.ToDateTime(DbHelperSQL.GetSingle("select getdate()"));
        }

        /// <summary>
        /// 获取系统配置项
        /// </summary>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public static string GetSystemProfile(string sKey, string sDefault = "")
        {
            object o = null;
            // Reads a setting from t_SystemProfile within category 'EC'. Only the first row is
            // used, and sDefault is returned when there is no row or its value is NULL. A null
            // sKey is sent as DBNull.
            string sql = "SELECT FValue FROM t_SystemProfile WHERE FCategory='EC' AND FKey=@FKey";

            SqlParameter[] parameters = {
					new SqlParameter("@FKey", SqlDbType.NVarChar,-1)			};
            parameters[0].Value = (object)sKey ?? DBNull.Value;

            DataSet ds = DbHelperSQL.Query(sql, parameters);
            if (ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0][0] != DBNull.Value)
            {
                o = ds.Tables[0].Rows[0][0];
            }

            if (o == null) return sDefault;
            return o.ToString();
        }
        /// <summary>
        /// 获取商品结构
        /// </summary>
        public static DataTable GetEntries()
        {
            // Returns every item's ID and name. It returns null rather than an empty table when
            // t_ICItem has no rows, so callers must check for null.
            string sql = "select FItemID,FName from t_ICItem";
            DataSet ds = DbHelperSQL.Query(sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0];
            }
            else
            {
                return null;
            }
        }
    }
}
