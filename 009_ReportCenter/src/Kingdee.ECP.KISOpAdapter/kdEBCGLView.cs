/*
 * Declares two empty classes; kdEBCGLView adds nothing to inherited OperationGateway behavior.
 */
using System;

namespace Kingdee.ECP.KISOpAdapter
{
    /// <summary>
    /// K3权限、许可与帮助（物流费用对账使用），同 OperationGateway
    /// </summary>
    public class kdEBCGLView : OperationGateway
    {
    }

    /// <summary>
    /// Has no members or base class beyond object.
    /// </summary>
    public class NetControlPro
    {
    }
}
