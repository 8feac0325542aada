/*
 * Reads and writes the SQL Server tables behind downloaded web-shop orders: delivery addresses,
 * refund state on order lines, a per-shop list of order ids not yet downloaded, and refund
 * records. The class is static with no fields, so calls share no state and need no order. Each
 * method builds SQL text and runs it through MidData.ExecuteDt, ExecuteScalar or ExecuteSql.
 * Values formatted into SQL text pass through SqlText, except the pre-quoted id lists taken by
 * GetOrdersByTids and DeleteUnDownTids; other writes bind SqlParameter values.
 */
#region
using System;
using System.Collections.Generic;       // List
using System.Data.SqlClient;            // SqlParameter
using Kingdee.ECP.Resources;
using Kingdee.Order100.SDK.Model;
using Kingdee.ECP.Model;                // WebShopInfo
using System.Data;                      // DataTable
using System.Text;
using Kingdee.ECP.ILogger;
using static Kingdee.ECP.SQLServerDAL.DownLoadDAL;
using Kingdee.ECP.KISOpAdapter;
using Trade = Kingdee.ECP.Model.Trade;
#endregion

namespace Kingdee.ECP.SQLServerDAL
{
                public static class CheckAddressRefund
    {
		/// <summary>
		/// 获取交易地址信息
		/// </summary>
		public static DataTable GetTradeAddressInfo(List<string> tids, WebShopInfo shopInfo)
		{

			// Each tid is escaped, then joined with "','" inside in('...'), so ["A","B"] becomes
			// in('A','B') and an empty list becomes in(''), which matches no ids. A null list
			// throws on ConvertAll.
			string s_sql = string.Format("SELECT  FSiteOrderID, FDeliveryProvince, FDeliveryCity, FDeliveryDistrict,FDeliveryAddress,FConsignee,FZipCode,FTelephone,FMobile FROM IC_Web2ERPOrders with(nolock) where FSiteOrderID in('{0}') and FWebShopFID={1}", string.Join("','", tids.ConvertAll(t => SqlText(t))), shopInfo.FID);
			return MidData.ExecuteDt(s_sql);
		}

		/// <summary>
		/// 更新订单收货地址
		/// </summary>
		public static void UpdateTradeAddress(WebShopInfo shopInfo, string tid, int Province, int City, int District, Trade trade)
		{
			SqlParameter[] para = new SqlParameter[]{
					new SqlParameter("@tid",tid),
					new SqlParameter("@FWebShopFID",shopInfo.FID),
					new SqlParameter("@Province",Province),
					new SqlParameter("@City",City),
					new SqlParameter("@District",District),
					new SqlParameter("@Address",trade.ReceiverAddress),
					new SqlParameter("@FConsignee",trade.ReceiverName),
			        new SqlParameter("@FZipCode",trade.ReceiverZip),
					new SqlParameter("@FTelephone",trade.ReceiverPhone),
			        new SqlParameter("@FMobile",trade.ReceiverMobile)
			 };
			// The fisLocalChangeAddr = 0 filter leaves rows whose address was marked as changed
			// locally untouched, so a download cannot overwrite them.
			string sql = "update IC_Web2ERPOrders set FDeliveryProvince=@Province,FDeliveryCity=@City,FDeliveryDistrict=@District,FDeliveryAddress=@Address,FConsignee=@FConsignee,FZipCode=@FZipCode,FTelephone=@FTelephone,FMobile=@FMobile where fisLocalChangeAddr =0 and FSiteOrderID =@tid and FWebShopFID=@FWebShopFID";
			MidData.ExecuteSql(sql, para);
		}

		/// <summary>
		/// 更新退款状态
		/// </summary>
		public static int UpdateRefund(Refund refundObj, int refundStatus, WebShopInfo shopInfo)
		{
			// Stays 0 when the update throws, so callers get 0 both for a failure and for whatever
			// ExecuteSql returns when nothing matched.
			int count = 0;

			try
			{
				string delSql = string.Empty;

				// OneShop order lines are matched by item number (FNumID from NumIid); every other
				// shop type is matched by child order id (FChildOrderID from Oid).
				if (shopInfo.WebShopType == ShopType.OneShop)
				{
					delSql = string.Format("update IC_Web2ERPOrdersEntry set FRefundID='{1}',FRefundStatus={2}  where FSiteOrderID='{0}' and FNumID='{3}'", SqlText(refundObj.Tid), SqlText(refundObj.RefundId), refundStatus, SqlText(refundObj.NumIid));
				}
				else
				{
					// The placeholder numbers differ from the OneShop branch because the argument
					// order differs; {3} here is the status.
					delSql = string.Format("update IC_Web2ERPOrdersEntry set FRefundID='{2}',FRefundStatus={3}  where FSiteOrderID='{0}' and FChildOrderID='{1}' ", SqlText(refundObj.Tid), SqlText(refundObj.Oid), SqlText(refundObj.RefundId), refundStatus);
				}

				count = MidData.ExecuteSql(delSql);
																			
			}
			catch(Exception ex)
			{
				// The exception is logged and not rethrown, so the caller continues with the
				// returned count.
				LogProxy.Logger().Write("UpdateRefund异常：" + ex.Message);
															}

            return count;
		}

		/// <summary>
		/// 获取时间范围内的订单
		/// </summary>
		public static List<KeyValuePair<string, string>> GetTidLst(WebShopInfo shopInfo, string ordStatu, string startTime, string endTime)
		{
			// Enum.Parse accepts a TransActionState member name or a numeric string and throws
			// ArgumentException for anything else, before any query runs.
			int transActionState = Convert.ToInt32(Enum.Parse(typeof(TransActionState), ordStatu));

			// BETWEEN includes both ends, so an order modified exactly at endTime is returned.
			string query = string.Format("select FSiteOrderID,FSiteModifydate from IC_Web2ERPOrders with(nolock) where FWebShopFID={0} and FSiteModifydate between '{1}' and '{2}' and FTransactionStatus={3}", shopInfo.FID, SqlText(startTime), SqlText(endTime), transActionState);

			DataTable dt = MidData.ExecuteDt(query);

			List<KeyValuePair<string, string>> tidLst = new List<KeyValuePair<string, string>>();

			foreach (DataRow row in dt.Rows)
			{
				// Both values come back as strings; a NULL column becomes an empty string through
				// DBNull.ToString.
				tidLst.Add(new KeyValuePair<string, string>(row["FSiteOrderID"].ToString(), row["FSiteModifydate"].ToString()));
			}

			return tidLst;
		}

		/// <summary>
		/// 返回已下载的订单
		/// </summary>
		public static string[] GetOrdersByTids(string tids)
		{
			// tids must already be a quoted, comma-separated list such as 'A','B'; an empty value
			// becomes '' so IN () stays valid SQL and matches nothing.
			if (string.IsNullOrEmpty(tids))
			{
				tids = "''";
			}

			// distinct is needed because the entry table holds one row per order line, so an order
			// with several lines would repeat.
			string strQuery = string.Format("select distinct(FSiteOrderID) from IC_Web2ERPOrdersEntry with(nolock) where FSiteOrderID in ({0})", tids);
			DataTable dataDt = MidData.ExecuteDt(strQuery);

			List<string> orderLst = new List<string>();

			foreach (DataRow row in dataDt.Rows)
			{
				orderLst.Add(row["FSiteOrderID"].ToString());
			}

			return orderLst.ToArray();
		}

		/// <summary>
		/// 返回未下载的订单
		/// </summary>
		public static string[] GetUnDownTids(string FWebShopID)
		{
			string strQuery = string.Format("select FTid from IC_UnDownOrders where FWebShopID = '{0}'", SqlText(FWebShopID));

			DataTable dataDt = MidData.ExecuteDt(strQuery);

			List<string> orderLst = new List<string>();

			foreach (DataRow row in dataDt.Rows)
			{
				orderLst.Add(row["FTid"].ToString());
			}

			return orderLst.ToArray();
		}

		/// <summary>
		/// 保存未下载订单
		/// </summary>
		public static int SaveUnDownTids(List<string> lstTids, string FWebShopID)
		{
			// Returning early avoids building an INSERT with no VALUES rows, which would be
			// invalid SQL.
			if (lstTids == null || lstTids.Count == 0)
			{
				return 0;
			}

			StringBuilder strBul = new StringBuilder();

			// The whole batch (create temp table, fill, copy, drop) runs as one ExecuteSql call,
			// so the temp table exists only within that batch.
			strBul.AppendLine(@"create table #IC_UnDownOrders ");
			strBul.AppendLine(@"( ");
			// The primary key on FTid makes the temp insert fail if two different rows share an
			// id; select distinct collapses exact duplicate rows first.
			strBul.AppendLine(@" FTid nvarchar(80) not null primary key, ");
			strBul.AppendLine(@" FWebShopID nvarchar(50) not null, ");
			strBul.AppendLine(@" FTime datetime not null ");
			strBul.AppendLine(@") ");

			strBul.AppendLine(@"insert into #IC_UnDownOrders (FTid,FWebShopID,FTime) select distinct FTid,FWebShopID,FTime from (values ");

			foreach (string tid in lstTids)
			{
				// Each id becomes one row ending in a comma; getdate() is written as SQL text so
				// the server stamps the time.
				strBul.AppendLine(string.Format(@"('{0}','{1}',{2}),", SqlText(tid), SqlText(FWebShopID), "getdate()"));
			}

			// The last comma in the text is the trailing one after the final row, because only a
			// line break follows it; removing it makes ('A','S',getdate()),('B','S',getdate())
			// valid.
			strBul.Remove(strBul.ToString().LastIndexOf(','), 1);
			strBul.AppendLine(@") as v (FTid,FWebShopID,FTime) ");

			strBul.AppendLine(@"insert into IC_UnDownOrders (FTid,FWebShopID,FTime) select FTid,FWebShopID,FTime from #IC_UnDownOrders ");
			// The existence check compares FTid only, not FWebShopID, so an id already stored
			// under any shop is skipped.
			strBul.AppendLine(@"where not exists (select 1 from IC_UnDownOrders with(nolock) where IC_UnDownOrders.FTid = #IC_UnDownOrders.FTid) ");

			strBul.AppendLine(@"drop table #IC_UnDownOrders ");

			return MidData.ExecuteSql(strBul.ToString());
		}

		/// <summary>
		/// 删除未下载订单
		/// </summary>
		public static int DeleteUnDownTids(string FWebShopID, string tids)
		{
			// An empty list becomes '', and since FTid not in ('') is true for every non-empty id,
			// all of that shop's rows are deleted.
			if (string.IsNullOrEmpty(tids))
			{
				tids = "''";
			}

			// DATEDIFF(DD, ...) counts day boundaries crossed, not full 24-hour periods: a row
			// stored on day 1 is deleted from day 9 onward, whether or not its id is still listed.
			string strQuery = string.Format("delete from IC_UnDownOrders where FWebShopID = '{0}' and (FTid not in ({1}) or DATEDIFF(DD,FTime,GETDATE()) > 7)", SqlText(FWebShopID), tids);
			return MidData.ExecuteSql(strQuery);
		}

		/// <summary>
		/// 保存退款信息
		/// </summary>
		public static void SaveRefund(WebShopInfo shopInfo, Refund refundObj)
		{
			// A refund is identified by shop FID plus refund id; the count decides between insert
			// and update.
			string countSql = string.Format("select count(1) from IC_Refunds where fwebshopfid={0} and frefund_id='{1}'", shopInfo.FID, SqlText(refundObj.RefundId));
			object recodCount = MidData.ExecuteScalar(countSql);

			// Convert.ToInt32 turns the scalar count into a number; any value below 1 means no
			// stored row, so the full record is inserted.
			if (Convert.ToInt32(recodCount) < 1)
			{
				string sql = "insert IC_Refunds(fwebshopfid,fwebshopid,frefund_id,ftid,foid,fcreated,fmodified,fbuyer_nick,forder_status,frefund_status,fgood_status,fhas_good_return,frefund_fee,fpayment,freason,fdesc,fnum_iid,fprice,fnum,fsid,fcompany_name,faddress,frefund_phase,frefund_version) values(@fwebshopfid,@fwebshopid,@frefund_id,@ftid,@foid,@fcreated,@fmodified,@fbuyer_nick,@forder_status,@frefund_status,@fgood_status,@fhas_good_return,@frefund_fee,@fpayment,@freason,@fdesc,@fnum_iid,@fprice,@fnum,@fsid,@fcompany_name,@faddress,@frefund_phase,@frefund_version)";
				SqlParameter[] para = new SqlParameter[]{
					new SqlParameter("@fwebshopfid",shopInfo.FID),
					new SqlParameter("@fwebshopid",shopInfo.WebshopID),
					new SqlParameter("@frefund_id",refundObj.RefundId),
					new SqlParameter("@ftid",parser.NullColumnString(refundObj.Tid)),
					new SqlParameter("@foid",parser.NullColumnString(refundObj.Oid)),
					new SqlParameter("@fcreated",parser.NullColumnDate(refundObj.Created)),
					new SqlParameter("@fbuyer_nick",parser.NullColumnString(refundObj.BuyerNick)),
					new SqlParameter("@fpayment",parser.NullColumnDouble(refundObj.Payment)),
					new SqlParameter("@fnum_iid",parser.NullColumnString(refundObj.NumIid)),
					new SqlParameter("@fprice",parser.NullColumnDouble(refundObj.Price)),
					new SqlParameter("@fnum",parser.NullColumnDouble(refundObj.Num)),
					new SqlParameter("@fhas_good_return",refundObj.HasGoodReturn),

					new SqlParameter("@fmodified",parser.NullColumnDate(refundObj.Modified)),
					new SqlParameter("@forder_status",parser.NullColumnString(refundObj.OrderStatus)),
					new SqlParameter("@frefund_status",parser.NullColumnString(refundObj.Status)),
					new SqlParameter("@fgood_status",parser.NullColumnString(refundObj.GoodStatus)),
					new SqlParameter("@frefund_fee",parser.NullColumnDouble(refundObj.RefundFee)),
					new SqlParameter("@freason",parser.NullColumnString(refundObj.Reason)),
					new SqlParameter("@fdesc",parser.NullColumnString(refundObj.Desc)),

					new SqlParameter("@fsid",parser.NullColumnString(refundObj.Sid)),
					new SqlParameter("@fcompany_name",parser.NullColumnString(refundObj.CompanyName)),
					new SqlParameter("@faddress",parser.NullColumnString(refundObj.Address)),
					new SqlParameter("@frefund_phase",parser.NullColumnString(refundObj.RefundPhase)),
					new SqlParameter("@frefund_version",refundObj.RefundVersion)
				};
				MidData.ExecuteSql(sql, para);
			}
			else
			{
				// Only the fields that can change over a refund's life are rewritten; tid, oid,
				// created time, buyer nick, payment, item, price, quantity, good-return flag and
				// refund phase keep their first stored values.
				string sql = "update IC_Refunds set fmodified=@fmodified,forder_status=@forder_status, frefund_status=@frefund_status, fgood_status=@fgood_status,frefund_fee=@frefund_fee,freason=@freason, fdesc=@fdesc,fsid=@fsid, fcompany_name=@fcompany_name, faddress=@faddress,frefund_version=@frefund_version where  fwebshopfid=@fwebshopfid and frefund_id=@frefund_id";
				SqlParameter[] para = new SqlParameter[]{
					new SqlParameter("@fwebshopfid",shopInfo.FID),
					                      new SqlParameter("@frefund_id",refundObj.RefundId),
					new SqlParameter("@fmodified",parser.NullColumnDate(refundObj.Modified)),
					new SqlParameter("@forder_status",parser.NullColumnString(refundObj.OrderStatus)),
					new SqlParameter("@frefund_status",parser.NullColumnString(refundObj.Status)),
					new SqlParameter("@fgood_status",parser.NullColumnString(refundObj.GoodStatus)),
					new SqlParameter("@frefund_fee",parser.NullColumnDouble(refundObj.RefundFee)),
					new SqlParameter("@freason",parser.NullColumnString(refundObj.Reason)),
					new SqlParameter("@fdesc",parser.NullColumnString(refundObj.Desc)),

					new SqlParameter("@fsid",parser.NullColumnString(refundObj.Sid)),
					new SqlParameter("@fcompany_name",parser.NullColumnString(refundObj.CompanyName)),
					new SqlParameter("@faddress",parser.NullColumnString(refundObj.Address)),
					new SqlParameter("@frefund_version",refundObj.RefundVersion)
				};
				MidData.ExecuteSql(sql, para);
			}
		}

		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		private static string SqlText(object value)
		{
			// Doubling single quotes lets a value sit inside a '...' SQL literal: O'Neil becomes
			// O''Neil. A null value stays null, which string.Format renders as empty text.
			return value == null ? null : value.ToString().Replace("'", "''");
		}
    }
}
