/*
 * Holds one log record from a third-party tool (TPL), tied to a task and a data record. The
 * parameterless constructor fills every field with a non-null default and stamps the creation
 * time. The WebTPLInfo constructor first runs those defaults, then copies the tool's type, ID, FID
 * and name when a tool is given. Id is never set here, so it stays 0 until a caller assigns it.
 */
using System;
using System.Data.SqlClient;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    /**
     *  用于记录从前端写入到后端的日志结构
     *  记录日志的来源或位置。分为前端写入或后端后台线程写入
     *  前端写入：写入的类型，以及写入的目标ID．数值采集：订单号
     *  
     *  v8.0分为三种日志：
     *  第三方工具日志、电商主日志、OA日志、字段改写日志暂时放在这
     */
    public class KTPLLogInfo
    {
        /// <summary>
        /// 日志的第三方工具类型
        /// </summary>
        public int WebTPLType { get; set; }
        /// <summary>
        /// 日志的第三方工具FID
        /// </summary>
        public int WebTPLFID { get; set; }
        /// <summary>
        /// 日志的第三方工具ID
        /// </summary>
        public string WebTPLID { get; set; }
        /// <summary>
        /// 日志的第三方工具名称
        /// </summary>
        public string WebTPLName { get; set; }
        /// <summary>
        /// 日志所属的任务
        /// </summary>
        public string TaskId { get; set; }
        /// <summary>
        /// 日志所属的数据对象类型
        /// </summary>
        public int RecordType { get; set; }
        /// <summary>
        /// 日志所属的数据ID
        /// </summary>
        public String OrderID { get; set; }
        /// <summary>
        /// 自动获取的当前id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 自动获取的当前值
        /// </summary>
        public System.DateTime CreateTime { get; set; }

        // 具体日志的分类
        private int _logTypeCode=-1;//默认为非错误
        /// <summary>
        /// 日志类型：日志的类型编码
        /// </summary>
        public int TypeCode
        {
            // TypeCode only passes the value through to _logTypeCode and does no range check.
            get { return _logTypeCode; }
            set { _logTypeCode = value; }
        }

        /// <summary>
        /// 日志的具体描述
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// Strings start as "" rather than null, so callers can concatenate or compare them without
        /// null checks.
        /// </summary>
        public KTPLLogInfo()
        {
            //默认值
            WebTPLType = 0;//声明为空值
            WebTPLID = "";
            WebTPLFID = 0;
            WebTPLName = "";
            TaskId = "";
            RecordType = 0;
            OrderID = "";
            // DateTime.Now is local machine time, taken when the object is built and not when the
            // log is written.
            CreateTime = DateTime.Now;
            // This overrides the -1 field initializer, so every new instance reports TypeCode 0.
            TypeCode = 0;
            Desc ="";
        }
        /// <summary>
        /// The this() chain runs first, so any field not copied below keeps its default.
        /// </summary>
        public KTPLLogInfo(WebTPLInfo tplInfo):this()
        {
            // With a null tplInfo the instance is identical to one built by the parameterless
            // constructor.
            if (tplInfo != null)
            {
                // The tool's type is stored as its int value.
                WebTPLType = (int)(tplInfo.FWebtplType);
                WebTPLID = tplInfo.FWebtplID;
                WebTPLFID = tplInfo.FID;
                WebTPLName = tplInfo.FWebtplName;
            }
        }
    }
}
