using System.Data.SqlClient;
using Kingdee.ECP.Model;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.SQLServerDBUtility;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 第三方物流（普货、jd）
    /// </summary>
    public partial class TPLDAL
    {
    }
}
