/*
 * Buffers log messages in memory and writes them in batches to daily text files under
 * C:\K3PromotionSaleLog. If a file write fails, it falls back to a database table. Add queues a
 * LogInfo stamped with the time and thread id. When the 10000-entry buffer is full, Clear drains
 * it to the file from GetLogWriter before the new entry is queued, and the finalizer also runs
 * Clear. GetLogWriter and WriteLog share the rotation rules: one file per day, renamed aside once
 * it exceeds 10485760 bytes, with month-old files deleted when a new file is created. WriteLog
 * writes one entry at once and on failure passes it to WriteDBLog, which swallows its own errors.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading;
using System.IO;
using System.Net;
using System.Linq.Expressions;

namespace Kingdee.Store.PromotionService
{
    /// <summary>
    /// 日志存放类，临时缓存日志对象，然后批量清除存放
    /// </summary>
    public class CacheLog
    {

        /// <summary>
        /// 日志对象，
        /// </summary>
        CacheList<LogInfo> _cacheLog;

        /// <summary>
        /// 基础数据类实例句
        /// </summary>
        CacheEntities _cacheEntities;
        /// <summary>
        /// The buffer holds at most 10000 entries. cacheEntities is used only by WriteDBLog, for
        /// the user id and the database helper.
        /// </summary>
        public CacheLog(CacheEntities cacheEntities)
        {
            _cacheLog = new CacheList<LogInfo>(10000);
            _cacheEntities = cacheEntities;
        }

        /// <summary>
        /// Flushes whatever is still buffered when the object is finalized, so entries never
        /// cleared explicitly still reach the file.
        /// </summary>
        ~CacheLog()
        {
            Clear();
        }
        /// <summary>
        /// 新增数据
        /// </summary>
        /// <param name="message"></param>
        public void Add(string message)
        {


            try
            {
                _cacheLog.Add(new LogInfo { Date = DateTime.Now, Message = message, ThreadID = Thread.CurrentThread.ManagedThreadId });
            }
            catch (QueueOverFlowException)
            {
                // The overflowing entry is not lost: the full buffer is drained to disk first,
                // then the same message is queued again.
                Clear();
                _cacheLog.Add(new LogInfo { Date = DateTime.Now, Message = message, ThreadID = Thread.CurrentThread.ManagedThreadId });
            }
            catch (Exception exp)
            {
                // Any other failure bypasses the buffer and writes the error text, then the
                // message, straight to the file.
                WriteLog(DateTime.Now.ToString() + "\t" + exp.Message);
                WriteLog(DateTime.Now.ToString() + "\t" + message);
            }


        }

        /// <summary>
        /// 清除数据并保存数据库
        /// </summary>
        public void Clear()
        {

            if (_cacheLog.Count > 0)
            {
                // TakeAll empties the buffer before anything is written. OrderBy is a stable sort,
                // so entries are grouped by thread while each thread keeps its queued order. The
                // sort is lazy, so the catch below enumerates the same already-taken entries again
                // rather than rereading the queue.
                var list = _cacheLog.TakeAll().OrderBy(log => log.ThreadID);
                try
                {
                    StreamWriter sw = this.GetLogWriter();

                    foreach (var log in list)
                    {
                        // Each line is the thread id, an underscore, the time with a 12-hour hh
                        // field, a tab and the message.
                        sw.Write(log.ThreadID.ToString() + "_" + log.Date.ToString("yyyy-MM-dd hh:mm:ss"));
                        sw.Write("\t");
                        sw.Write(log.Message);
                        sw.Write(Environment.NewLine);
                    }
                    sw.Flush();
                    // Closing here releases the stream that GetLogWriter opened and left to its
                    // caller.
                    sw.Close();
                }
                catch
                {

                    // If opening or writing the file fails, the drained entries are written one at
                    // a time through WriteLog. That path has its own fallback to the database, so
                    // the batch is not simply dropped.
                    foreach (var log in list)
                    {
                        WriteLog(log.Date + "\t" + log.Message);
                    }
                }


            }

        }
        /// <summary>
        /// 获取日志的StreamWriter调用类，外部调用完后必须关闭
        /// </summary>
        /// <returns></returns>
        private StreamWriter GetLogWriter()
        {
            // Starts true so the cleanup of old files runs at most once per call, and only when
            // the day's file has to be created.
            bool blCheckFile = true;
            string strLogPath = "C:\\K3PromotionSaleLog";
            string strCurrentFileName = string.Empty;
            if (!Directory.Exists(strLogPath))
            {
                Directory.CreateDirectory(strLogPath);
                DirectoryInfo df = new DirectoryInfo(strLogPath);
                df.Attributes = 0;
                df = null;
            }
            // The active file is named after today's date in yyyy-MM-dd form with a .log
            // extension.
            strCurrentFileName = strLogPath + "\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            FileInfo file;
            while (true)
            {
                //检查文件是否存在

                file = new FileInfo(strCurrentFileName);
                if (!file.Exists)
                {
                    if (blCheckFile)
                    {

                        DirectoryInfo dp = new DirectoryInfo(strLogPath);
                        foreach (FileInfo info in dp.GetFiles())
                        {
                            // Deletes every file in the folder created more than one month ago,
                            // whatever its name.
                            if (info.CreationTime < DateTime.Now.AddMonths(-1))
                            {
                                info.Delete();
                            }
                        }
                        dp = null;

                    }
                    FileStream file1 = File.Create(strCurrentFileName);
                    file1.Close();
                    file = new FileInfo(strCurrentFileName);
                }
                // 10485760 is 10 × 1024 × 1024 bytes. A file at or under that size is reused as it
                // is.
                if (file.Length <= 10485760)
                {
                    break;
                }
                else
                {
                    // A file over the limit is renamed with a date-and-time suffix. The loop then
                    // repeats, finds no file under the day's name, and creates an empty one
                    // without running the cleanup again.
                    file.MoveTo(strLogPath + "\\" + DateTime.Now.ToString("yyyy-MM-dd hh-mm-ss") + ".log");
                    blCheckFile = false;
                }
            }
            FileStream file2 = file.OpenWrite();
            StreamWriter sw = new StreamWriter(file2);
            // OpenWrite starts at position 0 without truncating, so this seek to the end makes
            // writes append. The caller must close the returned writer.
            sw.BaseStream.Seek(0, SeekOrigin.End);
            return sw;
        }

        /// <summary>
        /// 记录日志到文件
        /// </summary>
        /// <param name="strLog"></param>
        private void WriteLog(string strLog)
        {
            try
            {
                // Uses the same rotation as GetLogWriter, with two differences: cleanup skips
                // files whose names are shorter than 10 characters, and the renamed file gets the
                // short date plus the time of day with ':' and '.' replaced by '_'.
                bool blCheckFile = true;
                string strLogPath = "C:\\K3PromotionSaleLog";
                string strCurrentFileName = string.Empty;
                if (!Directory.Exists(strLogPath))
                {
                    Directory.CreateDirectory(strLogPath);
                    DirectoryInfo df = new DirectoryInfo(strLogPath);
                    df.Attributes = 0;
                    df = null;
                }
                strCurrentFileName = strLogPath + "\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";

                FileInfo file;
                while (true)
                {
                    //检查文件是否存在
                    
                    file = new FileInfo(strCurrentFileName);
                    if (!file.Exists)
                    {
                        if (blCheckFile)
                        {
                           
                            DirectoryInfo dp = new DirectoryInfo(strLogPath);
                            foreach (FileInfo info in dp.GetFiles())
                            {
                                if (info.Name.Length >= 10)
                                {
                                    if (info.CreationTime < DateTime.Now.AddMonths(-1))
                                    {
                                        info.Delete();
                                    }
                                }
                            }
                            dp = null;
                            
                        }
                        FileStream file1 = File.Create(strCurrentFileName);
                        file1.Close();
                        file = new FileInfo(strCurrentFileName);
                    }
                    if (file.Length <= 10485760)
                    {
                        break;
                    }
                    else
                    {
                        file.MoveTo(strLogPath + "\\" + DateTime.Now.ToShortDateString().ToString() + " " + DateTime.Now.TimeOfDay.ToString().Replace(":", "_").Replace(".", "_") + ".log");
                        blCheckFile = false;
                    }
                }
                using (FileStream file1 = file.OpenWrite())
                {
                    StreamWriter sw = new StreamWriter(file1);
                    sw.BaseStream.Seek(0, SeekOrigin.End);
                    // Each entry is preceded by a line break, so it starts on its own line after
                    // whatever the file already holds.
                    sw.Write(Environment.NewLine);
                    sw.Write(strLog);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (IOException exp1)
            {
                // IO errors and any other failure both go to the database log, which never throws
                // back to this method.
                WriteDBLog("写入本地日志IO异常！" + exp1.ToString());
            }
            catch (Exception exp)
            {
                WriteDBLog("写入本地日志异常！" + exp.ToString());
            }
        }

        /// <summary>
        /// 将日志写入数据库
        /// </summary>
        /// <param name="strLog"></param>
        public void WriteDBLog(string strLog)
        {
            try
            {
                // Text values sit inside single-quoted SQL literals with embedded quotes doubled,
                // so it's becomes it''s; UserID is inserted unquoted. The row also carries the
                // fixed values 990101 and 99, the host name, and the second address returned for
                // that host. Any exception while building or running the insert is swallowed and
                // the entry is dropped.
                string strSql = string.Format(@"insert into t_Log 
(FDate,FUserID ,FFunctionID ,FStatement ,FDescription ,FMachineName ,FIPAddress ,FIsSend ,FAppVisitPos ,
FClientOS ,FResolution) values (GETDATE(),{0},990101,99,'{1}','{2}','{3}',0,0,'','')",
_cacheEntities.UserID,strLog.Replace("'", "''"), Dns.GetHostName().Replace("'", "''"), Dns.GetHostAddresses(Dns.GetHostName())[1].ToString().Replace("'", "''"));
_cacheEntities.GetDBHelper().ExecuteSql(strSql);
            }
            catch
            {
            }
        }

    }
}
