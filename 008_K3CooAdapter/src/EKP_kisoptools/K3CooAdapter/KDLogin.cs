/*
 * Wraps two late-bound COM login objects: Login drives the interactive KDLogin.clsLogin, and
 * NoUILogin drives KDLogin.NoUILogin with supplied credentials. After a call counted as
 * successful, each copies session details from the COM object into the private fields that the
 * properties expose. A failed call clears PropsString, and a thrown exception is swallowed and
 * reported only through the return code.
 */
using System;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Kingdee.ECP.KISOpAdapter
{
	public class KDLogin
	{
		private string propsStringValue;
		private string acctNameValue;
		private long acctIdValue;
		private string sLoginUsr;
		private string sLoginEncPwd;

		public KDLogin()
		{
			
		}

		public string PropsString
		{
		get
			{
				return propsStringValue;
			}
			set
			{
				propsStringValue = value;
			}
		}
			
		public string AcctName
		{
		get
			{
				return acctNameValue;
			}
			set
			{
				acctNameValue = value;
			}
		}

		public long AcctID
		{
		get
			{
				return acctIdValue;
			}
		}

		//登录用户的用户名
		public string LoginUsr
		{
		get
			{
				return sLoginUsr;
			}
		}

		//登录用户的密码
		public string LoginEncPwd
		{
		get
			{
				return sLoginEncPwd;
			}
		}


		/// <summary>
		/// Passes 3 along with the subsystem id, name and switch flag, with one argument given by
		/// name. A result of 0 means failure and clears PropsString. Any other value, negative
		/// included, counts as success and all five session values are read. Exceptions, such as a
		/// ProgID that cannot be created, become 0.
		/// </summary>
		public long Login(string cSubID, string cSubName, bool bChangeMts)
		{
			Object itemobj = null;
			long lRet;
			try
			{
				itemobj = Interaction.CreateObject("KDLogin.clsLogin");
				object result = Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(itemobj, null, "Login", new object[] {3, cSubID, cSubName, bChangeMts}, new string[] {"sysNumber"}, null, new bool[] {false, true, true, true});
				lRet = Conversions.ToLong(result);
				if (0L == lRet)
				{
					this.propsStringValue = "";
				}
				else
				{
					this.propsStringValue = Conversions.ToString(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(itemobj, null, "PropsString", new object[0], null, null, null));
					this.acctNameValue = Conversions.ToString(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(itemobj, null, "AcctName", new object[0], null, null, null));
					this.acctIdValue = Conversions.ToLong(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(itemobj, null, "AcctID", new object[0], null, null, null));
					this.sLoginUsr = Conversions.ToString(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(itemobj, null, "UserName", new object[0], null, null, null));
					this.sLoginEncPwd = Conversions.ToString(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(itemobj, null, "HRtest", new object[0], null, null, null));
				}
			}
			catch (Exception e)
			{
				lRet = 0L;
			}
			return lRet;
		}

		/// <summary>
		/// Unlike Login, any result of 0 or more is success, only a negative value clears
		/// PropsString, and exceptions map to -1. Only PropsString and AcctName are refreshed, so
		/// AcctID, LoginUsr and LoginEncPwd keep the values from an earlier Login call, or their
		/// defaults.
		/// </summary>
		public long NoUILogin(string cSubID, long lAcctID, string cUser, string cPwd)
		{
			Object itemobj = null;
			long lRet;
			try
			{
				itemobj = Interaction.CreateObject("KDLogin.NoUILogin");
				object result = Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(itemobj, null, "Login", new object[] {cSubID, "", lAcctID, cUser, cPwd}, null, null, new bool[] {true, false, true, true, true});
				lRet = Conversions.ToLong(result);
				if (0L > lRet)
				{
					this.propsStringValue = "";
				}
				else
				{
					this.propsStringValue = Conversions.ToString(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(itemobj, null, "PropsString", new object[0], null, null, null));
					this.acctNameValue = Conversions.ToString(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(itemobj, null, "AcctName", new object[0], null, null, null));
				}
			}
			catch (Exception e)
			{
				lRet = -1L;
			}
			return lRet;
		}
	}
}
