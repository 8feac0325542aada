/*
 * Each test seeds one web order by its FID with plain SQL, builds the host's row vector and calls
 * PrintBill. It then checks the returned string (empty on success), the preview file in
 * HostSettings.PrintFolder and the print-state columns of IC_PrintOrderInfo.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Kingdee.CaiNiaoAdapter;
using Kingdee.K3.Com;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>CaiNiao waybill print as the KIS/K3 bill print menu calls it (needs the schema database in KINGDEE_TEST_DB).</summary>
    public class CaiNiaoPrintTests
    {
        /// <summary>
        /// Fails the test through Assert, not an exception, when the variable is unset.
        /// </summary>
        static string Connection()
        {
            string cnn = Environment.GetEnvironmentVariable("KINGDEE_TEST_DB");
            Assert.False(string.IsNullOrEmpty(cnn), "KINGDEE_TEST_DB (ADO.NET connection string of the test database) is not set");
            return cnn;
        }

        /// <summary>
        /// Runs any batch. For the DELETE and INSERT batches of PrintOrder the returned value is
        /// ignored.
        /// </summary>
        static object Scalar(string cnn, string sql)
        {
            using (var c = new SqlConnection(cnn))
            {
                c.Open();
                return new SqlCommand(sql, c).ExecuteScalar();
            }
        }

        /// <summary>One web order FID with logistics company cp, waybill and print state; the host's row vector and DataSrv.</summary>
        static string PrintOrder(string cnn, int fid, string cp, bool withSetting)
        {
            // The rows for this fid, its waybill "W"+fid and the setting for cp are deleted first,
            // so a rerun starts from the same state. With withSetting false, cp is left with no
            // IC_LogisticsSetElectronic row. For fid 990101 the waybill is W990101, the code the
            // preview test searches for.
            Scalar(cnn, $@"DELETE FROM IC_Web2ERPOrders WHERE FID = {fid}
DELETE FROM IC_Web2ERPOrdersEntry WHERE FID = {fid}
DELETE FROM IC_PrintOrderInfo WHERE FID = {fid}
DELETE FROM IC_TradeOrderInfo WHERE Fwaybill_code = 'W{fid}'
DELETE FROM IC_LogisticsSetElectronic WHERE FNumber = '{cp}'
INSERT INTO IC_Web2ERPOrders (FID, FOrderID, FConsignee, FMobile, FDeliveryAddress, FLogisticsOrder, FAmount) VALUES ({fid}, 'WO{fid}', '李四', '13800000000', '天目山路2号', 'W{fid}', 100)
INSERT INTO IC_Web2ERPOrdersEntry (FID, FIndex, FItemID, FQuantity) VALUES ({fid}, {fid}, 0, 2)
INSERT INTO IC_TradeOrderInfo (Fwaybill_code, FSeller_id, Fshort_address, FShipping_branch_code, FShipping_branch_name) VALUES ('W{fid}', '88001', '300-01', 'B571', '西湖网点')
INSERT INTO IC_PrintOrderInfo (FID, FIsPrintExpress, FPrintExpressCount) VALUES ({fid}, 1, 0)");
            if (withSetting)
                Scalar(cnn, $"INSERT INTO IC_LogisticsSetElectronic (FNumber, FName, FProductName, FPrintLogo) VALUES ('{cp}', '{cp}', '标准快件', 1)");
            // The connection string goes inside braces after a Provider part. UserID 16394 is the
            // value the preview test expects back in FPrintExpressUserID.
            string props = "ConnectString={Provider=SQLOLEDB.1;" + cnn + "};UserID=16394;UserName=administrator;";
            var row = new KFO.Dictionary();
            // The row maps the order FID to the same class type id that is given to
            // DataSrv.ClassTypeID.
            row[fid] = 1014301;
            row["FOrderID"] = "WO" + fid;
            row["FLogisticsNumber"] = cp;
            row["FNotePrintName"] = "";
            var rows = new KFO.Vector();
            rows.Add(row);
            return new CaiNiao().PrintBill(props, new DataSrv { ClassTypeID = 1014301, PropString = props }, rows, true);
        }

        [Fact]
        public void PreviewWritesTheWaybillAndMarksTheOrderPrinted()
        {
            string cnn = Connection();

            Assert.Equal("", PrintOrder(cnn, 990101, "ZTO", true));

            // The folder can hold previews from earlier runs, so the last file containing this
            // waybill's line is the one checked.
            string task = Directory.GetFiles(HostSettings.PrintFolder, "preview_*").Select(File.ReadAllText)
                .Last(t => t.Contains("ali_waybill_waybill_code\tW990101"));
            // Seller_ID 88001 is the FSeller_id seeded in IC_TradeOrderInfo for the waybill.
            Assert.Contains("IDENTITY\tAppKey=YOUR_APP_KEY&Seller_ID=88001", task);
            Assert.Contains("CONTENT\tali_waybill_shipping_branch_name\t西湖网点", task);
            Assert.Contains("CONTENT\tali_waybill_ext_send_date\t", task);
            // FPrintExpressCount was seeded 0, so 1 means exactly one print was counted.
            Assert.Equal(1, Convert.ToInt32(Scalar(cnn, "SELECT FPrintExpressCount FROM IC_PrintOrderInfo WHERE FID = 990101")));
            Assert.Equal(16394, Convert.ToInt32(Scalar(cnn, "SELECT FPrintExpressUserID FROM IC_PrintOrderInfo WHERE FID = 990101")));
        }

        [Fact]
        public void RowsWithoutPrintSettingsAreRefusedAndMarkedUnprinted()
        {
            // An empty row vector with an empty property string and no DataSrv is refused with the
            // missing-document message.
            Assert.Equal("打印或预览失败，未获取到打印单据信息！", new CaiNiao().PrintBill("", null, new KFO.Vector(), true));

            string cnn = Connection();
            // "NOSET" has no print-setting row, so the order is refused. FIsPrintExpress, which
            // was seeded 1, must then read false.
            Assert.Equal("打印或预览失败，未获取到打印设置信息！", PrintOrder(cnn, 990102, "NOSET", false));
            Assert.False(Convert.ToBoolean(Scalar(cnn, "SELECT FIsPrintExpress FROM IC_PrintOrderInfo WHERE FID = 990102")));
        }
    }
}
