/*
 * Keeps an in-memory copy of the IC_Area region hierarchy and turns an address's country,
 * province, city and district names into region IDs, one level at a time. For China it does
 * lenient matching against the cache and returns 0 for any level it cannot find. For other
 * countries, the first level that fails an exact match, and every level below it, is created as a
 * new row in a pending table with a generated ID. The working view then becomes the loaded rows
 * plus the pending ones. A background thread calls Excute every second to bulk-copy pending rows
 * into IC_Area and fold them into the loaded table. The three cached tables are shared by all
 * callers through the single Instance and are guarded by lockObject.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using Kingdee.ECP.Model;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.SQLServerDAL
{
    internal class AreaDAL
    {
        #region ==============变量==============
        /// <summary>
        /// Rows loaded from IC_Area with FType above zero, plus any pending rows once Excute has
        /// written them.
        /// </summary>
        private static DataTable _dtArea = null;//所有地理位置，缓存区
        /// <summary>
        /// New regions not yet written to IC_Area. It is null when nothing is pending.
        /// </summary>
        private static DataTable _dtAreaWaitInsertToDB = null;//待插入数据库地理位置，缓存区
        /// <summary>
        /// Working view used for lookups: a copy of _dtArea, rebuilt as the union with the pending
        /// rows whenever one is added. Null means it must be rebuilt from _dtArea.
        /// </summary>
        private static DataTable _dtUnion = null;//地址表联合缓存
        private static object lockObject = new object();
        private const int TaskExecuteInterval = 1000;
        /// <summary>
        /// Worker that runs TaskPostThread. It is replaced whenever it is null or no longer alive
        /// and a new pending row appears.
        /// </summary>
        private Thread thread;
        #endregion

        #region ==============属性==============
        /// <summary> 
        /// 获取单例对象 
        /// </summary> 
        public static AreaDAL Instance { get { return Nested.instance; } }
        #endregion

        #region==============外部方法==============

        /// <summary> 
        /// 获取地理位置 
        /// </summary> 
        /// <returns></returns>
        internal DataTable GetArea()
        {
            // Rebuilds the working view lazily from _dtArea after ReSetArea clears it. The table
            // returned is the shared one, not a copy.
            lock (lockObject)
            {
                try
                {
                    if (_dtUnion == null)
                    {
                        _dtUnion = _dtArea.Copy();                     
                    }
                    return _dtUnion;
                }
                catch (Exception ex)
                {
                    // Any failure, such as _dtArea being null, is logged only when LogLevel is
                    // above 3, and null is returned.
                    if (ECPConfig.LogLevel>3)
                    {
                        LogProxy.Logger().Write("AreaDAL.GetArea 异常"+ex.Message);
                    }              
                    return null;
                }
            }
        }

        /// <summary> 
        /// 查询并获取欢迎接口传送过来的ID 
        /// </summary> 
        /// <returns></returns>
        internal AreaInfo GetAreaInfo(AreaInfo areaInfo)
        {
           
            //欢迎的省份和城市是为中文的，速卖通返回的是英文的，欢迎的地区数据表没有存速卖通返回的数据，导致在匹配订单数据时地址匹配不上

            //如果此订单是中国，则从地区表获取结果
            if (string.Compare(areaInfo.Country, "中国") == 0)
            {
                // China branch: each level is looked up under the previous level's ID. A miss
                // gives 0, and the next level is then searched under parent 0. Nothing is added to
                // the cache on this path.
                var dt = GetArea();
                ////国家匹配
                var country_id = GetAreaID(0,areaInfo.Country,dt);
                ////省份匹配
                var province_id = GetAreaID(country_id, areaInfo.Province, dt);
                ////城市匹配
                var city_id = GetAreaID(province_id, areaInfo.City, dt);
                ////区县匹配
                var district_id = GetAreaID(city_id, areaInfo.District,dt);

                // The name fields are overwritten with ID text, so the caller gets IDs back in the
                // same AreaInfo object.
                areaInfo.Country = country_id.ToString();
                areaInfo.Province = province_id.ToString();
                areaInfo.City = city_id.ToString();
                areaInfo.District = district_id.ToString();

                return areaInfo;
            }

            //否则当新地址处理
            var var_row =GetArea().AsEnumerable().FirstOrDefault(item => item.Field<int>("FParentID") == 0
                && (item.Field<string>("FName") == areaInfo.Country || item.Field<string>("FName_CHT") == areaInfo.Country ||
                item.Field<string>("FShortCode") == areaInfo.Country));

            // A country is matched only among top-level rows (parent 0), by FName, FName_CHT or
            // FShortCode. On a miss, the country and all lower levels are created from level 1
            // down.
            if (var_row == null)
            {
                SaveToMemoryByLevel(1, ref areaInfo);
                return areaInfo;
            }
            else
            {
                areaInfo.Country = var_row["FID"].ToString();
            }

            ////匹配省份
            var_row = GetArea().AsEnumerable().FirstOrDefault(item => item.Field<int>("FParentID") == int.Parse(areaInfo.Country) &&
                                                                                                      (item.Field<string>("FName") == areaInfo.Province || item.Field<string>("FName_CHT") == areaInfo.Province));
            // From here on each level matches only FName or FName_CHT under the parent ID just
            // found. GetArea is called again each time, so rows added earlier are visible.
            if (var_row == null)
            {
                SaveToMemoryByLevel(2, ref areaInfo);
                return areaInfo;
            }
            else
            {
                areaInfo.Province = var_row["FID"].ToString();
            }

            ////匹配城市
            var_row = GetArea().AsEnumerable().FirstOrDefault(item => item.Field<int>("FParentID") == int.Parse(areaInfo.Province) &&
                                                                      (item.Field<string>("FName") == areaInfo.City || item.Field<string>("FName_CHT") == areaInfo.City));
            if (var_row == null)
            {
                // Example: country and province found but city missing. The city is created under
                // the province, then the district under the new city.
                SaveToMemoryByLevel(3, ref areaInfo);
                return areaInfo;
            }
            else
            {
                areaInfo.City = var_row["FID"].ToString();
            }

            var_row = GetArea().AsEnumerable().FirstOrDefault(item => item.Field<int>("FParentID") == int.Parse(areaInfo.City) &&
                                                                     (item.Field<string>("FName") == areaInfo.District || item.Field<string>("FName_CHT") == areaInfo.District));
            if (var_row == null)
            {
                SaveToMemoryByLevel(4, ref areaInfo);
                return areaInfo;
            }
            else
            {
                areaInfo.District = var_row["FID"].ToString();
            }

            return areaInfo;
        }

        /// <summary> 
        /// 重新缓存地区表信息（定时同步会调用）
        /// </summary> 
        internal void ReSetArea()
        {

            Excute();

            lock (lockObject)
            {
                try
                {
                    _dtUnion = null;
                    string strSql = String.Empty;                 
                    strSql = "Select * from IC_Area Where FType>0";
                    _dtArea = MidData.ExecuteDt(strSql);                   
                }
                catch (Exception ex)
                {
                    if (ECPConfig.LogLevel > 3)
                    {
                        LogProxy.Logger().Write("AreaDAL.ReSetArea 异常" + ex.Message);
                    }                 
                }
                
            }
        }

        #endregion

        //=================内部方法===========

        #region 5.分层级保存匹配项缓存表
        /// <summary> 
        /// 分层级保存匹配项缓存表
        /// </summary> 
        /// <param name="type">1:国家 2：省份 3：城市 4：区 tb:跳过该级别匹配继续加下一级</param>
        /// <param name="area">填充的地区类</param> 
        private void SaveToMemoryByLevel(int type,ref AreaInfo area)
        {
            // Creates or finds the given level and then recurses to the next, each time passing
            // the ID just assigned as the parent. Level 4 ends the chain, and values outside 1–4
            // do nothing.
            switch (type)
            {
                case 1:
                    area.Country = SaveToMemory(type, "0", area.Country, area.ZipCode);
                    SaveToMemoryByLevel(type + 1, ref area);
                    break;
                case 2:
                    area.Province = SaveToMemory(type, area.Country, area.Province, area.ZipCode);
                    SaveToMemoryByLevel(type + 1, ref area);
                    break;
                case 3:
                    area.City = SaveToMemory(type, area.Province, area.City, area.ZipCode);
                    SaveToMemoryByLevel(type + 1, ref area);
                    break;
                case 4:
                    area.District= SaveToMemory(type, area.City, area.District, area.ZipCode);
                    break;
                default:
                    break;
            }

        }
        #endregion

        #region 6.保存到内存中
        /// <summary> 
        /// 保存到内存中
        /// </summary> 
        /// <param name="type"></param>
        /// <param name="parentid"></param>
        /// <param name="name"></param>
        /// <param name="zipcode"></param> 
        private string SaveToMemory(int type, string parentid, string name, string zipcode)
        {
            // Returns the FID for name under parentid at this level, adding a pending row when
            // none matches. It runs under the shared lock so ID generation and the union rebuild
            // cannot interleave with Excute.
            lock (lockObject)
            {
                try
                {
                    // A null name throws here, which the catch turns into "0". A blank name also
                    // gives "0", so the next level is then filed under parent "0".
                    name = name.Trim();
                    if (string.IsNullOrEmpty(name))
                    {
                        return "0";
                    }

                    //缓存取值
                    DataRow dr = _dtUnion.AsEnumerable().FirstOrDefault(item => item.Field<int>("FType") == type
                                                                            && item.Field<int>("FParentID").ToString() == parentid
                                                                            && (item.Field<string>("FName") == name
                                                                               || item.Field<string>("FName_CHT") == name));
                    if (dr != null)
                    {
                        return dr["FID"].ToString();
                    }

                    ////取值为空时，插入缓存和保存到待新增表
                    if (_dtAreaWaitInsertToDB == null)
                    {
                        // Clone copies only the schema of the loaded table, giving the pending
                        // table the IC_Area columns that SqlBulkCopy writes.
                        _dtAreaWaitInsertToDB = _dtArea.Clone();
                    }

                    DataRow drs = _dtAreaWaitInsertToDB.NewRow();
                    drs["FID"] = GetMaxID();
                    drs["FType"] = type;
                    drs["FName"] = name;
                    // The single given name fills all three name columns, and short code and
                    // region are left empty.
                    drs["FName_EN"] = name;
                    drs["FName_CHT"] = name;
                    drs["FParentID"] = parentid;
                    drs["FZipCode"] = zipcode;
                    drs["FShortCode"] = "";
                    drs["FAreaRegion"] = "";


                    _dtAreaWaitInsertToDB.Rows.Add(drs);

                    // Rebuilds the working view as the loaded rows plus every pending row.
                    // DataRowComparer compares rows by their values.
                    _dtUnion = _dtArea.AsEnumerable().Union(_dtAreaWaitInsertToDB.AsEnumerable(), DataRowComparer.Default).CopyToDataTable();

                    ////创建线程操作（异步写入数据库）
                    if (thread == null || !thread.IsAlive)
                    {
                        thread = new Thread(TaskPostThread);
                        thread.Start();
                    }

                    return drs["FID"].ToString();
                }
                catch (Exception ex)
                {
                    if (ECPConfig.LogLevel > 3)
                    {
                        LogProxy.Logger().Write("AreaDAL.SaveToMemory 异常" + ex.Message);
                    }
                    // On failure the level gets "0" rather than an ID.
                    return "0";
                }
            }
        }
        #endregion

        #region 7.异步写入数据
        /// <summary> 
        /// 获取最大id 
        /// </summary> 
        /// <returns></returns>
        private int GetMaxID()
        {
            // Generated IDs are kept above 2000000 so they stay apart from lower loaded IDs.
            // Example: a maximum of 150 gives 2000002, and a maximum of 2000005 gives 2000006.
            int intMaxID = 0;
            intMaxID = Convert.ToInt32(_dtUnion.Compute("Max(FID)", ""));
            if (intMaxID < 2000000)
            {
                intMaxID = 2000001;
            }
            return intMaxID + 1;
        }

        /// <summary> 
        /// 异步写入任务线程 
        /// </summary> 
        private void TaskPostThread()
        {
            // Flushes every TaskExecuteInterval milliseconds. The loop does not end by itself;
            // Excute aborts this thread after a successful flush.
            while (true)
            {
                Excute();
                Thread.Sleep(TaskExecuteInterval);
            }
        }
        #endregion

        #region 8.构造函数，析构函数
        /// <summary> 
        /// 初始化一次 避免频繁查询查找功能 
        /// </summary> 
        internal AreaDAL()
        {
            // If the load below throws, _dtArea stays this empty table and the failure is only
            // logged.
            _dtArea = new DataTable();
            try
            {
                string strSql = String.Empty;
                strSql = "Select * from IC_Area Where FType>0";
                _dtArea = MidData.ExecuteDt(strSql);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel>3)
                {
                    LogProxy.Logger().Write("AreaDAL.GetAreaData 异常"+ex.Message);
                }              
            }
        }

        /// <summary>
        /// Makes a last attempt to write pending rows when the instance is finalized.
        /// </summary>
        ~AreaDAL()
        {
            Excute();

        }
        #endregion

        #region 9.内部方法
        /// <summary> 
        /// 将待插入的地址写入数据库
        /// </summary> 
        private void Excute()
        {
            lock (lockObject)
            {
                try
                {
                    // With nothing pending this does nothing, including leaving the worker thread
                    // running.
                    if (_dtAreaWaitInsertToDB != null)
                    {
                        //将内存数据一次性写入数据库
                        SqlBulkCopy sqlbulkcopy = new SqlBulkCopy(MidData.strConnection);
                        sqlbulkcopy.DestinationTableName = "IC_Area";
                        sqlbulkcopy.BulkCopyTimeout = 300;
                        sqlbulkcopy.NotifyAfter = 100;
                        // If this write throws, the pending rows and _dtArea are left as they are,
                        // so the next tick retries the same rows.
                        sqlbulkcopy.WriteToServer(_dtAreaWaitInsertToDB);

                        // After a successful write, the working view, which already holds the
                        // pending rows, becomes the loaded table and the pending table is dropped.
                        _dtArea = _dtUnion.Copy();
                        _dtAreaWaitInsertToDB = null;
                        thread.Abort();
                    }
                }
                catch (Exception ex)
                {
                    if (ECPConfig.LogLevel>3)
                    {
                        LogProxy.Logger().Write("AreaDAL异步写入地址信息异常：" + ex.Message);
                    }                  
                }
            }

        }

        /// <summary> 
        /// 在地区表中查找父级为pID且名称为tbArea的地区FID
        /// 若为空 或 字符串个数少于等于1个则返回0
        /// 若大于两个 ，第一次匹配 若is null，继续匹配area like 前两位值 +%的统一化处理
        /// </summary> 
        /// <param name="pID">地区父级</param> 
        /// <param name="tbArea">地区名称</param> 
        /// <param name="dt">地区表</param> 
        /// <returns></returns>
        private int GetAreaID(int pID, string tbArea, DataTable dt)
        {
            // Names that are null, empty or one character long give 0 without a lookup.
            if (string.IsNullOrEmpty(tbArea) || tbArea.Length < 2)
            {
                return 0;
            }

            DataRow var_row = dt.AsEnumerable().FirstOrDefault(item => item.Field<int>("FParentID") == pID
                                                                    && (item.Field<string>("FName") == tbArea
                                                                     || item.Field<string>("FName_CHT") == tbArea));
            //取第一个结果集
            if (var_row != null)
            {
                return Convert.ToInt32(var_row["FID"]);
            }

            ////否则继续匹配，取前两位
            var_row = dt.AsEnumerable().FirstOrDefault(item => item.Field<int>("FParentID") == pID 
                                                            && item.Field<string>("FName").StartsWith(tbArea.Substring(0, 2)));                                                 
            if (var_row != null)
            {
                return Convert.ToInt32(var_row["FID"]);
            }
 
            return 0;
        }
        #endregion


        #region ==============私有类==============
        /// <summary>
        /// The static constructor creates the single instance on the first read of Instance, and
        /// the runtime runs it only once, even when several threads reach it together.
        /// </summary>
        private class Nested
        {
            internal static readonly AreaDAL instance;

            static Nested()
            {
                instance = new AreaDAL();
            }
        }
        #endregion
    }
}
