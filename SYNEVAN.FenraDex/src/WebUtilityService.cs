/*
 * Wraps calls to a remote workflow web service and a user message service for the desktop client.
 * FlowService puts named arguments into a dictionary and sends them through WebService.Call to
 * FlowServiceUrl. It then returns the success flag, the error message or the response dictionary.
 * It also opens workflow pages in an external browser process through BIMHelper.ShowWebBrowser and
 * records each process id against its work item in s_ProcessWorkItems, under s_SyncRoot;
 * GetPdfSignOpenFlows later reads that map to find which work items are still open. The
 * CreateWfInstance overload that takes a tree node chains these steps: workflow lookup, optional
 * SOP selection, instance creation and opening the page. IMService sends three kinds of messages
 * through one private call that differ only in two flags.
 */
using System;
using System.Data;
using System.Web;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 网站流程Web服务
    /// </summary>
    internal static class FlowService
    {
        /// <summary>
        /// Lock object guarding s_ProcessWorkItems; WorkItemIsClosed also takes it, so its remote
        /// call is serialised with the process-map reads and writes.
        /// </summary>
        private static object s_SyncRoot = new object();
        /// <summary>
        /// Maps a browser process id to the work item it shows. OpenWorkflowItem adds an entry when
        /// it starts a process, and that process's Exited handler removes it. GetPdfSignOpenFlows
        /// reads it while holding s_SyncRoot.
        /// </summary>
        internal static System.Collections.Generic.Dictionary<int, int> s_ProcessWorkItems = new System.Collections.Generic.Dictionary<int, int>();
        internal static System.Collections.Generic.Dictionary<int, int> s_WorkItemIsClosed = new System.Collections.Generic.Dictionary<int, int>();

        /// <summary>
        /// Direction codes sent as the direction argument by GetWfActivityUsers and
        /// TransmitWorkItem and compared by equality in GetActionText and GetDefaultOpinion, so the
        /// three values must stay distinct.
        /// </summary>
        public const int c_direction_next = 1;
        public const int c_direction_previous = 2;
        public const int c_direction_countersign = 3;

        /// <summary>
        /// Recomputed on every read by appending a fixed path to WebService.Url, so a change to
        /// WebService.Url takes effect on the next call.
        /// </summary>
        internal static string FlowServiceUrl
        {
            get { return WebService.Url + BWPM.RuQLMGGAUkH("CaAIvIAIfQYLiAwjucH"); }
        }

        public static string GetActionText(int direction)
        {
            // Any direction other than the three codes returns null, so callers that display the
            // text must handle null.
            if (direction == FlowService.c_direction_next) return BWPM.RuQLMGGAUkH("CaAIvIAIllADggHHTTg"); else if (direction == FlowService.c_direction_previous) return BWPM.RuQLMGGAUkH("CaAIvIAImIHIyxflallAPoDxkP"); else if (direction == FlowService.c_direction_countersign) return BWPM.RuQLMGGAUkH("CaAIvIAIJvjG"); else return null;
        }
        /// <summary>
        /// Replaces only a null or empty opinion, and only for the next and previous directions;
        /// for countersign or an unknown code the empty value comes back unchanged, e.g. direction
        /// 3 with "" returns "".
        /// </summary>
        public static string GetDefaultOpinion(int direction, string opinion)
        {
            if (string.IsNullOrEmpty(opinion))
            {
                if (direction == FlowService.c_direction_next)
                {
                    opinion = BWPM.RuQLMGGAUkH("CuB2yxDxDJADAUFmvAV");
                }
                else if (direction == FlowService.c_direction_previous)
                {
                    opinion = BWPM.RuQLMGGAUkH("CuB2yxDxDJADAUFmJyfdGRMZ");
                }
            }
            return opinion;
        }

        #region WFActivityService Function
        /// <summary>
        /// Sends just the work item id; the result object is ignored and the caller gets the
        /// success flag and error message from WebService.Call.
        /// </summary>
        public static bool CancelWorkItem(int workitemid, out string errorMessage)
        {
            bool success = false;
            object result = null;

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
            args["workitemid"] = workitemid;

            WebService.Call(FlowService.FlowServiceUrl, BWPM.RuQLMGGAUkH("NCMFJOkIkCBFvd.MlbT"), args, null, out success, out errorMessage, out result);
            return success;
        }
        /// <summary>
        /// Success and error message are thrown away, so a caller learns of a failure only if
        /// WebService.Call throws; OpenWorkflowItem catches and logs such exceptions so its close
        /// handler still runs.
        /// </summary>
        public static void CheckDeleteStartWorkItem(int workitemid)
        {
            bool success = false;
            object result = null;
            string errorMessage = null;

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
            args["workitemid"] = workitemid;

            WebService.Call(FlowService.FlowServiceUrl, BWPM.RuQLMGGAUkH("NzvJxrtcCJH.iInivCFJkio"), args, null, out success, out errorMessage, out result);
        }
        /// <summary>
        /// Same call pattern as CancelWorkItem, aimed at a different remote method.
        /// </summary>
        public static bool SetWorkItemTerminated(int workitemid, out string errorMessage)
        {
            bool success = false;
            object result = null;

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
            args["workitemid"] = workitemid;

            WebService.Call(FlowService.FlowServiceUrl, BWPM.RuQLMGGAUkH("QifMJbEgw0DkgfQFcBlaQef"), args, null, out success, out errorMessage, out result);
            return success;
        }

        public static void OpenCreateWfForm(string title, string workflowid, string grid_dataid, string grid_checked_ids, EventHandler documentCompleted, EventHandler formClosed)
        {
            // The format arguments fill its placeholders in order: base URL, workflow id, user id,
            // token, org id, grid data id and checked ids. Reordering them puts values into the
            // wrong query slots.
            string url = string.Format(BWPM.RuQLMGGAUkH("VFAxBmPllll8UOffbyWNFVLoolCQqllllCQBBcQlttCNBfBMlltO1K5QtBC8lttANBUUVATl44IlA0AhVYllCIm7lllCBNs1UhKtlllC7aaTkarfSoolLEoolAEoollAEKlllCViCKNuAtJqlHjInndAnFFoCmSRIaIDHKtllCHCOElll99GCXlllCT.7oooMLLL5j9lllC5BFWB2OM.lk0TjE6lmOPmHwrCVBBAlslJrailCNDTp6Oe5lllCtBNAAmcmQKlllCFOAoljWf"), WebService.Url, workflowid, WebService.s_UserID, WebService.s_Token, WebService.s_Orguid, grid_dataid, grid_checked_ids);
            BIMHelper.ShowWebBrowser(title, url, documentCompleted, formClosed);
        }

        /// <summary>
        /// Returns the response dictionary from the extra out parameter whether or not the call
        /// succeeded; the error message is not passed back.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, object> GetWfDataEntityInfo(int workitemid)
        {
            bool success = false;
            object result = null;
            string errorMessage = null;
            System.Collections.Generic.Dictionary<string, object> data = null;

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
            args["workitemid"] = workitemid;

            WebService.Call(FlowService.FlowServiceUrl, BWPM.RuQLMGGAUkH("CzuxA1lMCQQxgBPyClbeFlfirUQblm"), args, null, out success, out errorMessage, out result, out data);
            return data;
        }
        public static System.Collections.Generic.Dictionary<string, object> CreateCounterSignWorkItems(int workitemid,System.Collections.Generic.List<string> userids,string opinion)
        {
            bool success = false;
            object result = null;
            string errorMessage = null;
            System.Collections.Generic.Dictionary<string, object> data = null;

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
            args["workitemid"] = workitemid;
            // The list of user ids is joined into one string with a fixed separator before
            // sending, so the server receives a single value rather than a list.
            args[BWPM.RuQLMGGAUkH("UmXgbrJOLIrp")] = DataUtility.Join(userids,BWPM.RuQLMGGAUkH("ClKljCdIl6k38Bll"));
            args[BWPM.RuQLMGGAUkH("E7kolKUJ")] = opinion;

            WebService.Call(FlowService.FlowServiceUrl, BWPM.RuQLMGGAUkH("}E7J7Abs4kht4I1kL7s"), args, null, out success, out errorMessage, out result, out data);
            return data;
        }
        /// <summary>
        /// Forwards with a null project id, which leaves the project argument out of the request
        /// entirely.
        /// </summary>
        public static bool CreateWfInstance(string workflowid, string dataEntity, out int workitemid, out string workitemname, out string errorMessage)
        {
            return CreateWfInstance(workflowid, null, dataEntity, out workitemid, out workitemname, out errorMessage);
        }
        public static bool CreateWfInstance(string workflowid, string proj_id, string dataEntity, out int workitemid, out string workitemname, out string errorMessage)
        {
            // Out values default to -1 and null, so a failed call or a response without the
            // checked key leaves them there; OpenWorkflowItem returns at once for an id of -1.
            workitemid = -1;
            workitemname = null;
            
            bool success = false;
            object result = null;
            System.Collections.Generic.Dictionary<string, object> data = null;

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
            args[BWPM.RuQLMGGAUkH("PoIlUMFMlgl4")] = workflowid;
            args[BWPM.RuQLMGGAUkH("UFRIyMk48ll7QsC5iEl5")] = dataEntity;
            // The project id is added only when non-empty, so the server sees the key absent
            // instead of empty.
            if (!string.IsNullOrEmpty(proj_id))
            {
                args[BWPM.RuQLMGGAUkH("NgB7yguVFUQkkmkuCEC8rCJ")] = proj_id;
            }
            WebService.Call(FlowService.FlowServiceUrl, BWPM.RuQLMGGAUkH("M1KDA55433Wll9PkC53XMS1M53AJ553XKPkQf454BlJB573CPB"), args, null, out success, out errorMessage, out result, out data);

            // Id and name are read only when the call succeeded and the response has the checked
            // key; Convert.ToInt32 throws if the stored value cannot be converted.
            if (success && data.ContainsKey(BWPM.RuQLMGGAUkH("VpTkOMl7XRMXVPll")))
            {
                workitemid = System.Convert.ToInt32(data[BWPM.RuQLMGGAUkH("JFDlYXIBKCmGiCDE")]);
                workitemname = data[BWPM.RuQLMGGAUkH("UvE8QFAboll8cMOl")].ToString();
            }

            return success;
        }
        /// <summary>
        /// Takes the work item id as a string, unlike most other methods here, and sends the remark
        /// text along with it.
        /// </summary>
        public static bool GetBackWorkItem(string workitemid, string remark, out string errorMessage)
        {
            bool success = false;
            object result = null;
            System.Collections.Generic.Dictionary<string, object> data = null;

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
            args["workitemid"] = workitemid;
            args[BWPM.RuQLMGGAUkH("423Cl3")] = remark;
            WebService.Call(FlowService.FlowServiceUrl, BWPM.RuQLMGGAUkH("LOkkZSwllaEi9krllFGjF3OiZpn3d"), args, null, out success, out errorMessage, out result, out data);
            return success;
        }
        /// <summary>
        /// Same pattern as GetBackWorkItem without a remark; the response dictionary is fetched but
        /// only the success flag is returned.
        /// </summary>
        public static bool RestoreWorkItemState(string workitemid, out string errorMessage)
        {
            bool success = false;
            object result = null;
            System.Collections.Generic.Dictionary<string, object> data = null;

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
            args["workitemid"] = workitemid;
            WebService.Call(FlowService.FlowServiceUrl, BWPM.RuQLMGGAUkH("MBLkjkcFEOGD91COlUNBHbFkSNlUMC"), args, null, out success, out errorMessage, out result, out data);
            return success;
        }
        /// <summary>
        /// Shorter overloads default checkAndCancel to false and formClosed to null.
        /// </summary>
        public static void OpenWorkflowItem(string workitemname, int workitemid, bool viewOnly)
        {
            OpenWorkflowItem(workitemname, workitemid, viewOnly, false, null);
        }
        public static void OpenWorkflowItem(string workitemname, int workitemid, bool viewOnly, bool checkAndCancel)
        {
            OpenWorkflowItem(workitemname, workitemid, viewOnly, checkAndCancel, null);
        }
        public static void OpenWorkflowItem(string workitemname, int workitemid, bool viewOnly, bool checkAndCancel, EventHandler formClosed)
        {
            // Non-positive ids leave before any browser opens, e.g. the -1 left by a failed
            // CreateWfInstance.
            if (workitemid <= 0) return;

            // Falls back to a fixed title when the name is empty; otherwise the name is formatted
            // into a title template.
            string title = string.IsNullOrEmpty(workitemname) ? BWPM.RuQLMGGAUkH("ClooafPCVMyZJ4bioFlOl2UilmlA") : string.Format(BWPM.RuQLMGGAUkH("Emlm1NA2ayyNrt5gloCrQIClpicmNtoRl6"), workitemname);
            // viewOnly is sent as 1 or 0, and the session values (user, token, org, project,
            // plugin) are embedded in the URL in the order the format expects.
            string urlParam = string.Format(BWPM.RuQLMGGAUkH("VFAcJgTllll3.WfJMgi0xl5MOJSIkiFNlkl0dIJHgRtSLBPqvyJsoUvrIg2YJC86kljK5zcyP7ClJg7TtzlXzBJGwDYBfh.7yJU1BGCk.Iy3FB3GIo1OI0Rgk5ojlD.COIZUEPBp8rMghkqcD7YJ6Ipa4TwK4J83FH91ILunsmKA.ARlBkA0YMBpsvB.V894XzCNDyAE.AUJBp5insnvKlB0fcHpYBlTKFpljFGYpY"), WebService.Url, WebService.s_UserID, workitemid, viewOnly ? 1 : 0, WebService.s_Token, WebService.s_Orguid, WebService.s_Proj_id, WebService.s_Plugin_id);

            // The lambda is the browser's close handler; there is no document-completed handler
            // here.
            System.Diagnostics.Process p = BIMHelper.ShowWebBrowser(title, urlParam, null, (s, e) =>
            {
                // The start-item check runs only for editable items opened with checkAndCancel.
                // Its exceptions are logged rather than rethrown, so formClosed is still raised.
                if (!viewOnly && checkAndCancel)
                {
                    try
                    {
                        FlowService.CheckDeleteStartWorkItem(workitemid);
                    }
                    catch (Exception exp)
                    {
                        Log.Write(exp);
                    }
                }
                if (formClosed != null)
                {
                    // When BIMProjectPanel.Instance exists, the callback is run on that panel's UI
                    // thread through a synchronous Invoke; otherwise it runs on whatever thread
                    // raised the close.
                    if (Forms.BIMProjectPanel.Instance == null)
                    {
                        formClosed(s, e);
                    }
                    else
                    {
                        Forms.BIMProjectPanel.Instance.Invoke(new System.Windows.Forms.MethodInvoker(() =>
                        {
                            formClosed(s, e);
                        }));
                    }
                }
            });
            // ShowWebBrowser may return null, in which case the work item is not tracked and
            // GetPdfSignOpenFlows will not see it.
            if (p != null)
            {
                lock (FlowService.s_SyncRoot)
                {
                    // Indexer assignment overwrites any existing entry, so a reused process id
                    // maps to the newest work item.
                    FlowService.s_ProcessWorkItems[p.Id] = workitemid;
                }
                // On exit the entry is removed under the same lock; any exception there is
                // swallowed so it never surfaces from the event.
                p.Exited += (s, e) =>
                {
                    try
                    {
                        lock (FlowService.s_SyncRoot)
                        {
                            if (FlowService.s_ProcessWorkItems.ContainsKey(p.Id))
                            {
                                FlowService.s_ProcessWorkItems.Remove(p.Id);
                            }
                        }
                    }
                    catch { }
                };
            }
        }

        /// <summary>
        /// Sends the direction with the id and returns the raw response dictionary; errors are
        /// discarded and the caller gets whatever WebService.Call left in data.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, object> GetWfActivityUsers(int workitemid, int direction)
        {
            bool success = false;
            object result = null;
            string errorMessage = null;
            System.Collections.Generic.Dictionary<string, object> data = null;

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
            args[BWPM.RuQLMGGAUkH("MDglH4k3YRI36.dB")] = direction;
            args["workitemid"] = workitemid;

            WebService.Call(FlowService.FlowServiceUrl, BWPM.RuQLMGGAUkH("XCDGKphClD9IoEr/GvUkGtARwLclVoB"), args, null, out success, out errorMessage, out result, out data);
            return data;
        }
        /// <summary>
        /// Sends opinion, direction, id, name and the activities string in one request and returns
        /// the response dictionary; success and error text are not exposed.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, object> TransmitWorkItem(int workitemid, string workitemname, string opinion, int direction,string activities)
        {
            bool success = false;
            object result = null;
            string errorMessage = null;
            System.Collections.Generic.Dictionary<string, object> data = null;

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
            args[BWPM.RuQLMGGAUkH("GpTqCU6WTU8pC7hL6mcll")] = opinion;
            args[BWPM.RuQLMGGAUkH("qdPMRtcVCKlppZ1ACLRlCJdVEBlagG7AlbkK")] = direction;
            args["workitemid"] = workitemid;
            args[BWPM.RuQLMGGAUkH("UvE8QFAboll8cMOl")] = workitemname;
            args[BWPM.RuQLMGGAUkH("CmTQ2fZK5PiNLxzMVV")] = activities;

            WebService.Call(FlowService.FlowServiceUrl, BWPM.RuQLMGGAUkH("TflXJeFlgfGAvUilY.jfHJXGJWber"), args, null, out success, out errorMessage, out result, out data);
            return data;
        }
        /// <summary>
        /// Returns true only when the send dialog ends with OK. When requested, that is also the
        /// point where the workflow panel moves to the next item.
        /// </summary>
        public static bool OpenSendWorkItem(int workitemid, int direction, bool checkAndCancel,bool refreshWfPanel)
        {
            Forms.FrmSendWorkItem f = new Forms.FrmSendWorkItem(workitemid, direction);
            bool res = false;
            bool loadResult = false;
            // If LoadData fails, the dialog is never shown and the result comes from the form's
            // current DialogResult. The FormClosing hook is then never attached, so no start-item
            // check runs.
            if (f.LoadData(out loadResult))
            {
                // Runs on every close of the dialog, including after OK, whenever checkAndCancel
                // is set.
                f.FormClosing += (s,e)=> {
                    if (checkAndCancel)
                    {
                        FlowService.CheckDeleteStartWorkItem(workitemid);
                    }
                };
                res = f.ShowDialog() == System.Windows.Forms.DialogResult.OK;
            }
            else
            {
                res = f.DialogResult == System.Windows.Forms.DialogResult.OK;
            }
            // The panel refresh needs a successful send, the caller's request and an existing
            // panel instance.
            if (res && refreshWfPanel)
            {
                if (Forms.EZWorkflowPanel.Instance != null)
                {
                    Forms.EZWorkflowPanel.Instance.ShowNextWorkflowItem();
                }
            }
            return res;
        }
        #endregion

        #region FenraDex Function
        /// <summary>
        /// Builds a dataset of workflow instances whose browser processes are still running and
        /// tracked, then keeps only rows owned by the current user whose id appears in the signing
        /// list.
        /// </summary>
        public static System.Data.DataSet GetPdfSignOpenFlows()
        {
            System.Data.DataSet pdfSignOpenFlows = null;
            System.Data.DataSet result = null;
            // The process scan and the lookups run under the lock so Exited handlers cannot remove
            // entries partway through.
            lock (FlowService.s_SyncRoot)
            {
                // Only processes with one fixed name are examined; running processes absent from
                // s_ProcessWorkItems are skipped.
                System.Diagnostics.Process[] ps = System.Diagnostics.Process.GetProcessesByName(BWPM.RuQLMGGAUkH("LoTJuMlPAwfJmsLCmtVlVDAEqwCjk4clCCS8PDlvbdDxarPchhBxeRr"));
                foreach (System.Diagnostics.Process p in ps)
                {
                    if (FlowService.s_ProcessWorkItems.ContainsKey(p.Id))
                    {
                        int wfworkitemid = FlowService.s_ProcessWorkItems[p.Id];
                        System.Data.DataSet d = DataUtility.GetWfInstance(wfworkitemid);
                        // The first dataset found becomes the accumulator and gains an int column
                        // holding the process id for each of its rows.
                        if (pdfSignOpenFlows == null)
                        {
                            pdfSignOpenFlows = d;
                            pdfSignOpenFlows.Tables[0].Columns.Add(BWPM.RuQLMGGAUkH("4tVlnBll8ftgLA9PKDflFpUl232l"), typeof(int));
                            foreach (System.Data.DataRow dr in pdfSignOpenFlows.Tables[0].Rows)
                            {
                                dr[BWPM.RuQLMGGAUkH("4tVlnBll8ftgLA9PKDflFpUl232l")] = p.Id;
                            }
                        }
                        else
                        {
                            foreach (System.Data.DataRow dr in d.Tables[0].Rows)
                            {
                                // Later rows are imported only when no accumulated row matches a
                                // filter built from that row's id, so two processes showing the
                                // same instance yield one row tagged with the first process id.
                                if (pdfSignOpenFlows.Tables[0].Select(BWPM.RuQLMGGAUkH("orCBA0Rl1ivlECllfVsAmPtc6") + dr[BWPM.RuQLMGGAUkH("M7vjdami7YQjRDAMSofz")].ToString()).Length == 0)
                                {
                                    dr[BWPM.RuQLMGGAUkH("4tVlnBll8ftgLA9PKDflFpUl232l")] = p.Id;
                                    pdfSignOpenFlows.Tables[0].ImportRow(dr);
                                }
                            }
                        }
                    }
                }
            }

            if (pdfSignOpenFlows != null)
            {
                // Clone copies the schema without rows, so result starts empty and fills only
                // through the filter below.
                result = pdfSignOpenFlows.Clone();
                System.Collections.Generic.List<string> signids = DataUtility.GetSignDwgFileFlowDataIds();
                // With no signing ids the method returns an empty dataset with the schema, not
                // null; null comes back only when no tracked process was found.
                if (signids.Count > 0)
                {
                    foreach (System.Data.DataRow dr in pdfSignOpenFlows.Tables[0].Rows)
                    {
                        // The id is lowercased before lookup, so matching relies on signids
                        // holding lowercase values.
                        if (dr[BWPM.RuQLMGGAUkH("MIUmS2Pshlf3VRCl")].ToString() == WebService.s_UserID && signids.Contains(dr[BWPM.RuQLMGGAUkH("EJx87Ifxs3X2")].ToString().ToLower()))
                        {
                            result.Tables[0].ImportRow(dr);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Asks the check service for a count for this work item; any value above zero counts as
        /// closed.
        /// </summary>
        public static bool WorkItemIsClosed(int workitemid)
        {
            lock (FlowService.s_SyncRoot)
            {
                ParameterBuilder pb = new ParameterBuilder();
                pb.AddParameter(BWPM.RuQLMGGAUkH("N7XIJiXbIKlJE3XRdXhll"), workitemid);
                return WebService.CallInt(CheckService.CheckServiceUrl, BWPM.RuQLMGGAUkH("Mggq5iJOPZimcDdKloVYJWcoqBAG"), pb) > 0; 
            }
        }
        /// <summary>
        /// Takes the name from the first row of the first table and returns null when the dataset
        /// is null, has no tables or has no rows.
        /// </summary>
        public static string GetWorkItemName(int workitemid)
        {
            System.Data.DataSet d = DataUtility.GetWorkItem(workitemid);
            if (d != null && d.Tables.Count > 0 && d.Tables[0].Rows.Count > 0)
            {
                return d.Tables[0].Rows[0][BWPM.RuQLMGGAUkH("UvE8QFAboll8cMOl")].ToString();
            }
            return null;
        }
        public static System.Data.DataSet GetWorkItem(int workitemid)
        {
            return DataUtility.GetWorkItem(workitemid);
        }
        public static int GetWfInstanceID(int workitemid)
        {
            return DataUtility.GetWfInstanceID(workitemid);
        }

        /// <summary>
        /// 根据模板ID创建审批流程
        /// </summary>
        public static void CreateWfInstance(System.Windows.Forms.TreeNode catalogNode, string dataid, string sopdataid, string sopchecked, string mynodetype, string ez_moduleid, string ez_formid, string biztype)
        {
            // Returns silently without a message when either input is missing.
            if (string.IsNullOrEmpty(dataid) || catalogNode == null) return;

            string workflowName = null;
            // Also returns the workflow name through the out parameter, which is used later in the
            // progress text.
            string workflowid = DataService.GetWorkFlowID(dataid, out workflowName);
            if (string.IsNullOrEmpty(workflowid))
            {
                // Reached only when the id is empty, so the concatenated workflowid adds nothing
                // to the message.
                BIMHelper.ShowMessage(BWPM.RuQLMGGAUkH("QdoAKBKIF4gtSkAyibMTMtQ72QlR4MC.Bfl") + workflowid + BWPM.RuQLMGGAUkH("AloXYJU4sVNQpfipp"));
                return;
            }

            string sheetClassCode = null;
            System.Collections.Generic.List<string> sopvalues = new System.Collections.Generic.List<string>();

            // The SOP dialog appears only when an SOP data id is given. Cancelling it aborts the
            // whole creation, while a failed LoadData continues with no SOP values.
            if (!string.IsNullOrEmpty(sopdataid))
            {
                Forms.BIMDesignPanel.DesignNodeTag tag = catalogNode.Tag as Forms.BIMDesignPanel.DesignNodeTag;
               
                using (Forms.FrmSelectSop f = new Forms.FrmSelectSop(catalogNode, sopdataid, sopchecked, mynodetype, dataid))
                {
                    if (f.LoadData())
                    {
                        if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            sopvalues = f.GetSOPValues();
                            sheetClassCode = f.GetSheetClassCode();
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }

            // An empty string is added as a single placeholder so the loop below still creates one
            // instance without an SOP.
            if (sopvalues.Count == 0)
            {
                sopvalues.Add(string.Empty);
            }

            int indexid = 0, indextype = 0;
            BIMHelper.GetTaskId(catalogNode, out indexid, out indextype);

            // Progress total is three steps per SOP value, e.g. 2 values give 6, matching the
            // three Next calls each successful iteration makes.
            using (Progress p = new Progress(sopvalues.Count * 3, BWPM.RuQLMGGAUkH("gpYGQwZNLbEg5Nw74ZkWZwaA5FBApbjUSFFy") + workflowName + BWPM.RuQLMGGAUkH("UFBjmuBAK2ilC6mA34POv")))
            {
                foreach (string sopid in sopvalues)
                {
                    p.Next();

                    int workitemid = -1;
                    string workitemname = null;
                    string errorMessage = null;
                    string dataEntity = BIMHelper.CreateDataEntity(dataid, sopid, indexid, indextype, mynodetype, sheetClassCode, ez_moduleid, ez_formid, biztype);
                    p.Next();
                    // Uses the overload without a project id, so no project argument is sent.
                    bool success = FlowService.CreateWfInstance(workflowid, dataEntity, out workitemid, out workitemname, out errorMessage);
                    if (success)
                    {
                        p.Next();
                        // Opened editable with checkAndCancel true, so closing the page triggers
                        // CheckDeleteStartWorkItem for this item.
                        FlowService.OpenWorkflowItem(workitemname, workitemid, false,true);
                    }
                    else
                    {
                        // The progress display is closed before the error message appears, and the
                        // remaining SOP values are skipped; instances created in earlier
                        // iterations stay open.
                        p.Dispose();
                        BIMHelper.ShowMessage(errorMessage);
                        return;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// 获取审批意见列表
        /// </summary>
        public static void GetOpinionList(int workitemid,int wfinstanceid, out DataTable columns, out DataTable dataRows)
        {
            // Both outputs stay null unless the call succeeds and the response carries the
            // matching key.
            columns = null;
            dataRows = null;

            bool success = false;
            object result = null;
            string errorMessage = null;
            System.Collections.Generic.Dictionary<string, object> data = null;

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
            args[BWPM.RuQLMGGAUkH("M.ckZFWKsl8F")] = 2;
            args[BWPM.RuQLMGGAUkH("MFRyBjEtA5E9cqcjJDDBQCBQpEIC")] = 1;
            args["workitemid"] = workitemid;
            args[BWPM.RuQLMGGAUkH("OoqKoFkfBjl3RFl2kRiAc1M")] = wfinstanceid;
            WebService.Call(FlowService.FlowServiceUrl, BWPM.RuQLMGGAUkH("MDYDCHNcp0QKBkFyjOA8IDVJNDcwNn"), args, null, out success, out errorMessage, out result, out data);
            if (success && data.ContainsKey(BWPM.RuQLMGGAUkH("HzjESlKYikHCBBBA"))) 
            {
                // The stored value is a JSON string deserialized into a DataTable by JsonUtil; the
                // row data below is handled the same way.
                columns= JsonUtil.DeserializeObject<DataTable>(data[BWPM.RuQLMGGAUkH("HzjESlKYikHCBBBA")].ToString());
            }

            if (success && data.ContainsKey(BWPM.RuQLMGGAUkH("HYh0C9fPlBFErrTyBiJZ9cPKHAcLd"))) 
            {
                dataRows = JsonUtil.DeserializeObject<DataTable>(data[BWPM.RuQLMGGAUkH("HYh0C9fPlBFErrTyBiJZ9cPKHAcLd")].ToString());
            }
        }
    }

    /// <summary>
    /// 系统消息服务
    /// </summary>
    internal class IMService
    {
        /// <summary>
        /// Shared sender: both flags travel as 1 or 0, and the request goes to
        /// DataService.UserAPIServiceUrl rather than the flow service; only the success flag is
        /// returned.
        /// </summary>
        private static bool _SendSysMessage(bool tipManagers, string receiver, string msgtext, bool ifgroup)
        {
            bool success = false;
            object result = null;
            string errorMessage = null;

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
            args[BWPM.RuQLMGGAUkH("PxyxbNvtiUo6yM64JXK")] = tipManagers ? 1 : 0;
            args[BWPM.RuQLMGGAUkH("ZJajBKl1oLsxlWB1N")] = ifgroup?1:0;
            args[BWPM.RuQLMGGAUkH("PxyxbNvtiUo6yM64JXKkPIMtX425")] = msgtext;
            args[BWPM.RuQLMGGAUkH("MJqMSplddllleKsgudRbQQZ0iW85")] = receiver;

            WebService.Call(DataService.UserAPIServiceUrl, BWPM.RuQLMGGAUkH("UBoLCefYlFG0kB7Awll40Ell6EnaSBFcI6m9HpCBjWAi6HYThKp7ZEuj4QJ2pmK"), args, null, out success, out errorMessage, out result);
            return success;
        }

        /// <summary>
        /// 发送系统消息
        /// </summary>
        /// <param name="receiver">个人可以直接是姓名，也可以使用dataid;群组只能使用dataid,多个receiver使用";"分割</param>
        public static bool SendUserMessage(string receiver, string msgtext)
        {
            return _SendSysMessage(false, receiver, msgtext, false);
        }

        /// <summary>
        /// 发送系统消息
        /// </summary>
        /// <param name="receiver">个人可以直接是姓名，也可以使用dataid;群组只能使用dataid,多个receiver使用";"分割</param>
        public static bool SendGroupMessage(string receiver, string msgtext)
        {
            return _SendSysMessage(false, receiver, msgtext,true);
        }
        /// <summary>
        /// The only public variant that sets tipManagers; it sends as an individual message, not a
        /// group one.
        /// </summary>
        public static bool SendEZXaiMessage(string receiver, string msgtext)
        {
            return _SendSysMessage(true, receiver, msgtext, false);
        }
    }
}
