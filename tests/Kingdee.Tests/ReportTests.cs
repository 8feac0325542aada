/*
 * Checks the logistics-fee reconciliation report against a SQL Server database. The test seeds one
 * carrier and two web orders, then loads the report grid with the form's own SQL. It writes the
 * carrier's fee lines back through the report's ExcelData.SqlCopySave and reloads to check the
 * difference, the type text and the reconciled flag. The SQL is read by reflection from constant
 * fields of Frm_MainApp, so the test runs exactly the statements the form uses.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Kingdee.ECP.SQLServerDAL;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>009 logistics-fee reconciliation: the carrier's fee lines of the grid saved through the report's own SQL and
    /// matched to the web orders by carrier and logistics order number; balance marks them reconciled.</summary>
    public class ReportTests
    {
        /// <summary>Needs the SQL Server stand-in with db/*.sql: the connection string in KINGDEE_TEST_DB.</summary>
        sealed class DbFactAttribute : FactAttribute
        {
            /// <summary>
            /// Setting Skip in the constructor makes xUnit report the test as skipped rather than
            /// failed when there is no database to connect to.
            /// </summary>
            public DbFactAttribute() { if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("KINGDEE_TEST_DB"))) Skip = "KINGDEE_TEST_DB not set"; }
        }

        static readonly Type Form = typeof(Kingdee.EC.Report.Frm_MainApp);
        /// <summary>
        /// GetRawConstantValue returns the literal of a const field; a wrong name makes GetField
        /// return null, and this line then throws.
        /// </summary>
        static string Sql(string name) => (string)Form.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();

        static void CopySave(DataTable dt, string insertSql)
        {
            // ExcelData is looked up by name in the form's assembly. SqlCopySave gets the grid,
            // the temp and target table names from the form, the insert statement, and a progress
            // callback that ignores the count.
            object excel = Activator.CreateInstance(Form.Assembly.GetType("Kingdee.EC.Report.ExcelData"));
            excel.GetType().GetMethod("SqlCopySave").Invoke(excel, new object[] { dt, Sql("strTemptable"), insertSql, Sql("strTableName"), (Action<long>)(n => { }) });
        }

        /// <summary>
        /// The filter keeps only the two seeded logistics numbers, and the sort puts T15-A at row 0
        /// and T15-B at row 1, which every index-based assert relies on.
        /// </summary>
        static DataTable Rows() => MidData.ExecuteDt(Sql("strHead") + " WHERE FLogisticsOrder IN ('T15-A','T15-B') ORDER BY FLogisticsOrder");

        [DbFact]
        public void FeeLinesMatchOrdersByCarrierAndLogisticsOrderAndBalance()
        {
            MidData.strConnection = Environment.GetEnvironmentVariable("KINGDEE_TEST_DB");
            // Deleting before inserting lets reruns start from the same rows; only order 915001
            // gets region codes '1','2','3' and a street address.
            MidData.ExecuteSql(@"DELETE FROM IC_LogisticsFeeBalance WHERE FLogisticsOrder IN ('T15-A','T15-B')
                DELETE FROM IC_Web2ERPOrders WHERE FID IN (915001, 915002)
                DELETE FROM IC_Logistics WHERE FItemID = 915
                INSERT INTO IC_Logistics (FItemID, FName, FUnUsed) VALUES (915, '测试快递', 0)
                INSERT INTO IC_Web2ERPOrders (FID, FOrderID, FSiteOrderID, FLogisticsID, FLogisticsOrder, FWeight, FLogisticsCost, FDeliveryProvince, FDeliveryCity, FDeliveryDistrict, FDeliveryAddress)
                VALUES (915001, 'XSD915A', 'T915A', 915, 'T15-A', 1, 10, '1', '2', '3', '文三路100号')
                INSERT INTO IC_Web2ERPOrders (FID, FOrderID, FSiteOrderID, FLogisticsID, FLogisticsOrder, FWeight, FLogisticsCost)
                VALUES (915002, 'XSD915B', 'T915B', 915, 'T15-B', 2, 20)");

            // the orders without fee lines; the user enters the carrier's weight and cost on both (修改 → 保存)
            DataTable grid = Rows();
            Assert.Equal(2, grid.Rows.Count);
            Assert.All(grid.Rows.Cast<DataRow>(), r => Assert.Equal(DBNull.Value, r["FotherCost"]));
            // FArea is expected to be the names for region codes 1, 2 and 3 followed by the street
            // address.
            Assert.Equal("浙江省杭州市西湖区文三路100号", grid.Rows[0]["FArea"]);
            grid.Rows[0]["FotherWeight"] = 1m; grid.Rows[0]["FotherCost"] = 10m;
            grid.Rows[1]["FotherWeight"] = 2.5m; grid.Rows[1]["FotherCost"] = 25m; grid.Rows[1]["Fnotice"] = "超重";
            // The modify and data statements are concatenated into one insert statement for the
            // copy-save.
            CopySave(grid, Sql("strModify") + Sql("strData"));

            grid = Rows();
            Assert.Equal(new[] { "测试快递", "测试快递" }, grid.Rows.Cast<DataRow>().Select(r => (string)r["FLogisticsCompany"]));
            // The difference is order cost minus carrier cost: 10 − 10 = 0 here, and 20 − 25 = −5
            // on the second line.
            Assert.Equal(0m, grid.Rows[0]["FDiffAmount"]);
            Assert.Equal(-5m, grid.Rows[1]["FDiffAmount"]);
            // The negative difference is what yields this type text; the note typed into the grid
            // is also read back.
            Assert.Equal("物流公司金额大", grid.Rows[1]["FtypeName"]);
            Assert.Equal("超重", grid.Rows[1]["Fnotice"]);
            Assert.Equal("Y", grid.Rows[1]["FlogisticsToOrder"]);

            // 对账 of the second line only
            DataTable balance = grid.Clone();
            // Clone copies only the schema, and ImportRow adds just T15-B. The balance statement
            // therefore marks one line, and T15-A reads back as an empty string.
            balance.ImportRow(grid.Rows[1]);
            CopySave(balance, Sql("strBalance"));
            Assert.Equal(new[] { "", "Y" }, Rows().Rows.Cast<DataRow>().Select(r => (string)r["FLogisticsbalance"]));
        }
    }
}
