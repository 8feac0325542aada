using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Kingdee.Tests
{
    /// <summary>
    /// The account database of the tests: the SQL Server stand-in that ./test.sh starts (KINGDEE_TEST_DB).
    /// Points every MidData and DbHelperSQL at it.
    /// </summary>
    public abstract class AccountDb
    {
        /// <summary>
        /// xUnit builds the class anew for each test, so both static connection strings are set
        /// before every test. Because they are shared statics, the assembly turns parallel runs
        /// off.
        /// </summary>
        protected AccountDb()
        {
            string cs = Environment.GetEnvironmentVariable("KINGDEE_TEST_DB");
            if (string.IsNullOrEmpty(cs))
                throw new InvalidOperationException("KINGDEE_TEST_DB is not set: run the tests through ./test.sh, which starts the SQL Server stand-in");
            Kingdee.SyncStock.Common.MidData.strConnection = cs;
            Kingdee.Store.DbHelperSQL.connectionString = cs;
        }
    }
}
