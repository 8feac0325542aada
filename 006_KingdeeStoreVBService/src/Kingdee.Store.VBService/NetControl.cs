/*
 * Locks rows for a function through the NetControl.Mutex COM object and later commits those locks.
 * Each SetControl overload builds a KFO.Vector of KFO.Dictionary entries, one per row ID, each
 * carrying the function ID, this machine's name, lock type 3 and the row ID. It sends that vector
 * with the caller's props string to BatchTaskExec. The returned vector is kept in _vctRetIDS,
 * which ReleaseControl hands to BatchCommitTask, so ReleaseControl only commits something after a
 * SetControl call on the same instance.
 */
using System;
using System.Collections.Generic;

namespace Kingdee.Store.VBService
{
    public class NetControl
    {

        /// <summary>
        /// Holds the result vector of the latest BatchTaskExec. Every SetControl call that reaches
        /// BatchTaskExec overwrites it, so ReleaseControl commits only the most recent batch.
        /// </summary>
        private KFO.Vector _vctRetIDS;

        public NetControl()
        {
        }

        public void SetControl(string sFuncID, ref List<string> lFIDs, string propsString)
        {
            dynamic netControl = Microsoft.VisualBasic.Interaction.CreateObject("NetControl.Mutex");
            dynamic vctFIDs = Microsoft.VisualBasic.Interaction.CreateObject("KFO.Vector");
            dynamic vctRetIDS = Microsoft.VisualBasic.Interaction.CreateObject("KFO.Vector");
            dynamic objParam = Microsoft.VisualBasic.Interaction.CreateObject("KFO.Dictionary");
            dynamic l;
            dynamic loopTo = lFIDs.Count;
            // The loop counts from 1 and reads lFIDs[l - 1], so list entries 0 to Count - 1 each
            // become one dictionary. An empty list adds none.
            for (l = 1; l <= loopTo; l++)
            {
                objParam = Microsoft.VisualBasic.Interaction.CreateObject("KFO.Dictionary");
                objParam["FuncID"] = sFuncID;
                objParam["Station"] = System.Environment.MachineName;
                objParam["LockType"] = 3;
                objParam["RowID"] = lFIDs[l - 1];
                vctFIDs.Add(objParam);
            }

            // BatchTaskExec runs only when the vector's UBound is above zero; otherwise the method
            // returns without locking anything or raising an error.
            if (vctFIDs.UBound > 0)
            {
                vctRetIDS = netControl.BatchTaskExec(propsString, vctFIDs);
                _vctRetIDS = (KFO.Vector)vctRetIDS;
                if (vctRetIDS != null)
                {
                    dynamic loopTo1;
                    dynamic i;
                    loopTo1 = vctRetIDS.Size;
                    // Result entries are read from index 1 to Size. Any entry of zero or less
                    // raises Visual Basic error 16390 with source MNetControl, which reaches the
                    // caller as an exception.
                    for (i = 1; i <= loopTo1; i++)
                    {
                        if (vctRetIDS[i] <= 0)
                        {
                            Microsoft.VisualBasic.Information.Err().Raise(16390, "MNetControl");
                        }
                    }

                }
                else
                {
                    // A null result vector raises the same error.
                    Microsoft.VisualBasic.Information.Err().Raise(16390, "MNetControl");
                }
            }
        }

        /// <summary>
        /// Works like the list overload, but locks only the single row iFActivityID.
        /// </summary>
        public void SetControl(string sFuncID, int iFActivityID, string propsString)
        {
            dynamic netControl = Microsoft.VisualBasic.Interaction.CreateObject("NetControl.Mutex");
            dynamic vctFIDs = Microsoft.VisualBasic.Interaction.CreateObject("KFO.Vector");
            dynamic vctRetIDS = Microsoft.VisualBasic.Interaction.CreateObject("KFO.Vector");
            dynamic objParam = Microsoft.VisualBasic.Interaction.CreateObject("KFO.Dictionary");
            objParam = Microsoft.VisualBasic.Interaction.CreateObject("KFO.Dictionary");
            objParam["FuncID"] = sFuncID;
            objParam["Station"] = System.Environment.MachineName;
            objParam["LockType"] = 3;
            objParam["RowID"] = iFActivityID;
            vctFIDs.Add(objParam);
            if (vctFIDs.UBound > 0)
            {
                vctRetIDS = netControl.BatchTaskExec(propsString, vctFIDs);
                _vctRetIDS = (KFO.Vector)vctRetIDS;
                if (vctRetIDS != null)
                {
                    dynamic loopTo;
                    dynamic i;
                    loopTo = vctRetIDS.Size;
                    for (i = 1; i <= loopTo; i++)
                    {
                        if (vctRetIDS[i] <= 0)
                        {
                            Microsoft.VisualBasic.Information.Err().Raise(16390, "MNetControl");
                        }
                    }

                }
                else
                {
                    Microsoft.VisualBasic.Information.Err().Raise(16390, "MNetControl");
                }
            }
        }

        public void ReleaseControl(string propsString)
        {
            dynamic netControl = Microsoft.VisualBasic.Interaction.CreateObject("NetControl.Mutex");
            if (_vctRetIDS == null)
                return;
            // Nothing is committed when no result vector was kept or its UBound is zero or less.
            if (_vctRetIDS.UBound <= 0)
                return;
            netControl.BatchCommitTask(propsString, _vctRetIDS);
        }
    }
}
