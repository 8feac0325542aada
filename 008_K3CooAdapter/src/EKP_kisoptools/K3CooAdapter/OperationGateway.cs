/*
 * Gateway to COM services reached by ProgID through Visual Basic late binding: logging, access
 * checks, batch tasks, help, license bookkeeping and a message display. Each method creates its
 * own COM object per call and invokes a member on it. Most convert the result and turn any
 * exception into false or null. The license methods share state: AcquireLicense caches the
 * terminal IP that ReleaseLicense passes to the license manager, and ReleaseLicense with
 * SaveUsingLic keeps a dictionary of license use counts under the LicUsing property, keyed by the
 * current process id.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using KFO;

namespace Kingdee.ECP.KISOpAdapter
{
	public class OperationGateway
	{
		//----------安全审计用------------
		private long m_lProc;
		//用来标识当前正在运行的是那一个程序(原函数：lProc)
		private Object m_oPropsSP;
		//属性管理器	
		private String m_TermialIP;

		//终端IP


		public OperationGateway()
		{
			
		}

			
		//++++日志服务器部分开始++++
		public bool Writelog(string sDsn, string FunctionID, int Statement, string Description = "", string sMachineName = "", string sIPAddress = "")
		{
			// Returns the boolean the log server reports. If LogServer cannot be created or
			// Writelog throws, the error is swallowed and false is returned, so a refused entry
			// looks the same as a missing service.
			Object LogApp = null;
			bool bLogSrvOk = false;
			try
			{
				//告诉系统，记录日志
				LogApp = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("EBSBase.LogServer"));
				object[] logArgs = new object[] {sDsn, FunctionID, Statement, Description, sMachineName, sIPAddress};
				object result = Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(LogApp, null, "Writelog", logArgs, null, null, new bool[] {true, true, true, true, true, true});
				bLogSrvOk = Conversions.ToBoolean(result);
				LogApp = null;
			}
			catch (Exception e)
			{
				bLogSrvOk = false;
			}
			return bLogSrvOk;
		}
		//++++日志服务器部分结束++++
		//*************************************************************
		//摘    要：检查权限
		public bool CheckAccess(string PropString, int FobjectType, int FobjectID, int FAccessMask)
		{
			// Forwards the four values to SecurityInfo.AccessCheck and returns its result as a
			// boolean. Any exception yields false, the same answer as a refusal.
			Object SecurityObject = null;
			bool Result = false;
			try
			{
				SecurityObject = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("EBSBase.SecurityInfo"));
				object[] checkArgs = new object[] {PropString, FobjectType, FobjectID, FAccessMask};
				object result = Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(SecurityObject, null, "AccessCheck", checkArgs, null, null, new bool[] {true, true, true, true});
				Result = Conversions.ToBoolean(result);
				SecurityObject = null;
			}
			catch (Exception e)
			{
				Result = false;
			}
			return Result;
		}
		//*************************************************************
		//摘    要：批处理任务执行
		public Object BatchTaskExec(string PropString, Vector m_Vector)
		{
			// Returns the raw BatchTaskExec result, unwrapped with GetObjectValue so a boxed value
			// type is copied. Null comes back both when the call throws and when the component
			// itself returns null.
			Object BatchObject = null;
			Object retValue = null;
			try
			{
				BatchObject = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("NetControl.Mutex"));
				object[] taskArgs = new object[] {PropString, m_Vector};
				object result = Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(BatchObject, null, "BatchTaskExec", taskArgs, null, null, new bool[] {true, true});
				retValue = RuntimeHelpers.GetObjectValue(result);
				BatchObject = null;
			}
			catch (Exception e)
			{
				retValue = null;
			}
			return retValue;
		}
		//*************************************************************
		//摘    要：批处理任务提交
		public bool BatchCommitTask(string PropString, Vector m_Vector)
		{
			// Uses the same ProgID as BatchTaskExec but creates its own instance rather than
			// reusing one. Exceptions become false.
			Object BatchObject = null;
			bool Result = false;
			try
			{
				BatchObject = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("NetControl.Mutex"));
				object[] taskArgs = new object[] {PropString, m_Vector};
				object result1 = Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(BatchObject, null, "BatchCommitTask", taskArgs, null, null, new bool[] {true, true});
				Result = Conversions.ToBoolean(result1);
				BatchObject = null;
			}
			catch (Exception e)
			{
				Result = false;
			}
			return Result;
		}
		//*************************************************************
		//摘    要：帮助调用
		public bool showHelp(long Keycode, long VBHelpID)
		{
			// Help opens only when Keycode is 112. Any other value skips the COM call and returns
			// false. The help id is the first of six arguments, and the rest are zero or empty.
			Object AppName = null;
			bool bHelpRes = default(bool);
			try
			{
				AppName = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3CHMResTool.ClsCHMHelp"));
				if (Keycode == 112L)
				{
					object AppName0 = AppName;
					object[] AppName1 = new object[] {VBHelpID, 0, "", 0, "", 0};
					string argsName00 = "ShowHELP";
					bool[] argsName000 = new bool[]{true, false, false, false, false, false};
					object result = Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(AppName0, null, argsName00, AppName1, null, null, argsName000);
					// If the binder copied the first argument back, VBHelpID takes the new value.
					// It is a by-value parameter, so the change stays inside this method.
					if (argsName000[0])
					{
						VBHelpID = (long) Conversions.ChangeType(AppName1[0], typeof(long));
					}
					bHelpRes = Conversions.ToBoolean(result);
				}
				AppName = null;
			}
			catch (Exception e)
			{
				bHelpRes = false;
			}
			return bHelpRes;
		}
		//*************************************************************
		public void AcquireLicense()
		{
			// Reads only the TerminalIP entry of the Base profile into m_TermialIP. ReleaseLicense
			// sends this field to the license manager, so it is null there unless this method ran
			// first on the same instance. Exceptions propagate.
			Object _oAcctMgr = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("KDSvrmgr.AcctMgr"));
			this.m_TermialIP = Conversions.ToString(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(_oAcctMgr, null, "GetProfile", new object[] {"TerminalIP", "Base"}, null, null, null));
			_oAcctMgr = null;
		}
		//========================
		//资源使用情况消减
		public void ReleaseLicense(string subID)
		{
			// Lowers the use count for subID in the LicUsing dictionary. Example: a Number of 2
			// becomes 1 and the entry is written back. A Number of 1 becomes 0, so
			// LicenseMgr.ReleaseLicense gets subID, the terminal IP and 1, and the entry is
			// removed. A count already at 0 becomes -1 and is written back without a release. If
			// subID has no entry, nothing is released or saved. Exceptions propagate.
			Object _dctUsing = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("PropsMgr.ShareProps"));
			Object _oAcctMgr = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("KDSvrmgr.AcctMgr"));
			Object _dctLicCurrent = null;
			Object _oLicensemgr = null;
			_oLicensemgr = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("KDSvrmgr.LicenseMgr"));
			// The process id is the key for LicUsing, so this read and the write in SaveUsingLic
			// target the same slot.
			m_lProc = Process.GetCurrentProcess().Id;
			object[] propArgs = new object[] {m_lProc, "LicUsing"};
			bool[] propCopyBack = new bool[] {true, false};
			Object ObjectValue = RuntimeHelpers.GetObjectValue(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(_dctUsing, null, "GetProperty", propArgs, null, null, propCopyBack));
			if (propCopyBack[0])
			{
				this.m_lProc = (long) Conversions.ChangeType(propArgs[0], typeof(long));
			}
			// With no stored dictionary, a new KFO.Dictionary is created so the GetValue lookup
			// below has an object to call.
			if (ObjectValue == null)
			{
				ObjectValue = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("KFO.Dictionary"));
			}
			_dctLicCurrent = ObjectValue;
			String _sUsr = subID;
			object[] keyArgs = new object[] {_sUsr, null};
			bool[] keyCopyBack = new bool[] {true, false};
			Object _licCurUsr = RuntimeHelpers.GetObjectValue(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(_dctLicCurrent, null, "GetValue", keyArgs, null, null, keyCopyBack));
			if (keyCopyBack[0])
			{
				_sUsr = (string) Conversions.ChangeType(keyArgs[0], typeof(string));
			}
			if (_licCurUsr != null)
			{
				// Number is read, reduced by 1 with VB object arithmetic and stored back before
				// the zero test reads it again.
				Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateIndexSet(_licCurUsr, new object[] {"Number", Operators.SubtractObject(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateIndexGet(_licCurUsr, new object[] {"Number"}, null), (object) 1)}, null);
				if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(RuntimeHelpers.GetObjectValue(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateIndexGet(_licCurUsr, new object[] {"Number"}, null)), 0, false))
				{
					object[] releaseArgs = new object[] {_sUsr, this.m_TermialIP, 1};
					bool[] releaseCopyBack = new bool[] {true, true, false};
					Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(_oLicensemgr, null, "ReleaseLicense", releaseArgs, null, null, releaseCopyBack, true);
					if (releaseCopyBack[0])
					{
						_sUsr = (string) Conversions.ChangeType(releaseArgs[0], typeof(string));
					}
					if (releaseCopyBack[1])
					{
						this.m_TermialIP = (string) Conversions.ChangeType(releaseArgs[1], typeof(string));
					}
					object[] removeArgs = new object[] {_sUsr};
					bool[] removeCopyBack = new bool[] {true};
					Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(_dctLicCurrent, null, "Remove", removeArgs, null, null, removeCopyBack, true);
					if (removeCopyBack[0])
					{
						_sUsr = (string) Conversions.ChangeType(removeArgs[0], typeof(string));
					}
				}
				else
				{
					Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateIndexSet(_dctLicCurrent, new object[] {_sUsr, _licCurUsr}, null);
				}
				// Saves after either branch, so the next reader of LicUsing sees the removed entry
				// or the lowered count.
				SaveUsingLic(ref _dctLicCurrent);
			}
			//取消使用许可资源
			_oLicensemgr = null;
			_dctUsing = null;
			_oAcctMgr = null;
		}

		/// <summary>
		/// Writes the dictionary to the shared properties under the process id and the LicUsing
		/// key. m_lProc and m_oPropsSP are filled only while unset, so one ShareProps object is
		/// reused across calls. A positive lLogStatus also stores LogStatus, but ReleaseLicense
		/// passes none, so that branch does not run from there. The dictionary is passed by ref
		/// because copy-back may replace it.
		/// </summary>
		private void SaveUsingLic(ref Object dctLicCurrent, long lLogStatus = 0)
		{
			if (this.m_lProc == 0L)
			{
				this.m_lProc = Process.GetCurrentProcess().Id;
			}
			if (this.m_oPropsSP == null)
			{
				this.m_oPropsSP = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("PropsMgr.ShareProps"));
			}
			object[] licArgs = new object[] {this.m_lProc, "LicUsing", dctLicCurrent};
			bool[] licCopyBack = new bool[] {true, false, true};
			Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(this.m_oPropsSP, null, "addproperty", licArgs, null, null, licCopyBack, true);
			if (licCopyBack[0])
			{
				this.m_lProc = (long) Conversions.ChangeType(licArgs[0], typeof(long));
			}
			if (licCopyBack[2])
			{
				dctLicCurrent = RuntimeHelpers.GetObjectValue(licArgs[2]);
			}
			if (lLogStatus > 0L)
			{
				object[] logArgs = new object[] {this.m_lProc, "LogStatus", lLogStatus};
				bool[] logCopyBack = new bool[] {true, false, true};
				Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(this.m_oPropsSP, null, "addproperty", logArgs, null, null, logCopyBack, true);
				if (logCopyBack[0])
				{
					this.m_lProc = (long) Conversions.ChangeType(logArgs[0], typeof(long));
				}
				if (logCopyBack[2])
				{
					lLogStatus = (long) Conversions.ChangeType(logArgs[2], typeof(long));
				}
			}
		}

		/// <summary>
		/// Builds a one-column display under a fixed title, with one row for each segment of sMess
		/// split on "|". Each segment gets its "|" back before add, so "A|B" adds "A|" and then
		/// "B|". Show runs only after every row is added. Exceptions propagate.
		/// </summary>
		public void DispBuilder(string sMess)
		{
			string sMsging = "";
			int i;
			Object obDisp = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3Displayer.DispBuilder"));
			Object ObjectValue = RuntimeHelpers.GetObjectValue(obDisp);
			Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateSet(ObjectValue, null, "Cols", new object[] {1}, null, null);
			ObjectValue = RuntimeHelpers.GetObjectValue(obDisp);
			Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateSet(ObjectValue, null, "Row", new object[] {0}, null, null);
			ObjectValue = RuntimeHelpers.GetObjectValue(obDisp);
			Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateSet(ObjectValue, null, "Titles", new object[] {"提示信息|"}, null, null);
			ObjectValue = RuntimeHelpers.GetObjectValue(obDisp);
			Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(ObjectValue, null, "SetColWidth", new object[] {1, 5000}, null, null, null, true);
			string[] args = Strings.Split(sMess, "|", -1, Microsoft.VisualBasic.CompareMethod.Binary);
			// The loop bounds are inclusive, so the last segment is added too.
			i = Information.LBound(args, 1);
			int UBound = Information.UBound(args, 1);
			for (; i <= UBound; i++)
			{
				sMsging = args[i] + "|";
				ObjectValue = RuntimeHelpers.GetObjectValue(obDisp);
				object[] objArg = new object[] {sMsging};
				bool[] addCopyBack = new bool[] {true};
				Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(ObjectValue, null, "add", objArg, null, null, addCopyBack, true);
				if (addCopyBack[0])
				{
					sMsging = (string) Conversions.ChangeType(objArg[0], typeof(string));
				}
			}
			ObjectValue = RuntimeHelpers.GetObjectValue(obDisp);
			Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(ObjectValue, null, "Show", new object[] {1}, null, null, null, true);
			obDisp = null;
		}
	}
}
