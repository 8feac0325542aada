/*
 * Stages a list of integer IDs in a newly named SQL Server table, passes that table to
 * BatchCheckByTable, and drops the table on release. SetNetControl calls GetMiddleTableName,
 * CreateMidleTable and InsertValue in that order. GetMiddleTableName also stores the name in
 * _tableName, which RelaseNetControl drops. Release must therefore follow one of those calls on
 * the same instance.
 */
using System;
using System.Text;

namespace Kingdee.Store.VBService
{
    public partial class NetControlPro
    {

        public string _rowID;
        public string _tableName;

        private DBHelper DbHelperSQL;

        public NetControlPro(string sDsn)
        {
            this.DbHelperSQL = new DBHelper(sDsn);
        }

        public bool SetNetControl(ref System.Collections.Generic.List<int> fidList)
        {
            string middleTableNmae = GetMiddleTableName("IC_WebEC");
            CreateMidleTable(middleTableNmae);
            InsertValue(ref fidList, middleTableNmae);

            bool reutrnValue = BatchCheckByTable(3110201, "EC3110201", middleTableNmae);

            return reutrnValue;
        }

        public void CreateMidleTable(string tableName)
        {
            StringBuilder sb = new StringBuilder();
            // The same SQL batch that creates the table also gives the FID column a clustered
            // index named after the table, through P_IC_AddIndex.
            sb.Append("Create Table " + tableName + "(id_num int IDENTITY(1,1) Primary Key,FID int not null);");
            sb.Append("EXECUTE P_IC_AddIndex @Indexname='IX_FID_" + tableName + "',");
            sb.Append("                      @tablename='" + tableName + "',");
            sb.Append("                      @Fieldname='FID',");
            sb.Append("                      @IsClustered=1");

            DbHelperSQL.ExecuteSql(sb.ToString());
        }

        public string GetMiddleTableName(string Root)
        {
            string returnValue;
            DateTime t = Microsoft.VisualBasic.DateAndTime.Now;
            Microsoft.VisualBasic.VBMath.Randomize();
            // The name is Root, then hour, minute and second without padding, then a random number
            // from 0 to 999. At 9:05:07 with Rnd 0.4231, the root IC_WebEC gives IC_WebEC957423,
            // and _rowID becomes 957423.
            returnValue = Root + (Microsoft.VisualBasic.CompilerServices.Conversions.ToString(Microsoft.VisualBasic.DateAndTime.Hour(t)) + (Microsoft.VisualBasic.CompilerServices.Conversions.ToString(Microsoft.VisualBasic.DateAndTime.Minute(t)) + (Microsoft.VisualBasic.CompilerServices.Conversions.ToString(Microsoft.VisualBasic.DateAndTime.Second(t)) + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(Microsoft.VisualBasic.Conversion.Int(Microsoft.VisualBasic.VBMath.Rnd() * 1000)))));
            _tableName = returnValue;
            _rowID = returnValue.Replace("IC_WebEC", "");
            return returnValue;
        }

        public void InsertValue(ref System.Collections.Generic.List<int> sfidlist, string tableName)
        {
            decimal fetchSize = decimal.Parse("10000");
            //每次插入的条数

            int i = 0;//表示插入的总数量

            // n is the index of the last batch. For 25000 IDs, Ceiling(2.5) - 1 = 2, giving three
            // batches of 10000, 10000 and 5000. An empty list gives -1, so nothing is inserted.
            int n = System.Convert.ToInt32(Math.Ceiling(System.Convert.ToDecimal(sfidlist.Count) / fetchSize) - 1m);
            for (int j = 0; j <= n; j++)
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                dt.Columns.Add("FID", typeof(int));
                // i carries over between batches, so each ID is added exactly once. The break
                // stops each DataTable at fetchSize rows.
                for (int k = i; k <= sfidlist.Count - 1; k++)
                {
                    if (dt.Rows.Count >= fetchSize)
                        break;
                    dt.Rows.Add(sfidlist[k]);
                    i += 1;
                }
                DbHelperSQL.InsertTable(dt, tableName, dt.Columns);
            }
        }

        public void RelaseNetControl()
        {
            StringBuilder sb = new StringBuilder();
            // The drop runs only when a user table with that name exists in sysobjects, so calling
            // release again does nothing.
            sb.Append("IF EXISTS(SELECT 1 from sysobjects where xtype='u' and name='" + _tableName + "') ");
            sb.Append("BEGIN ");
            sb.Append("DROP TABLE " + _tableName + " ");
            sb.Append("END");
            DbHelperSQL.ExecuteSql(sb.ToString());
        }

    }
}
