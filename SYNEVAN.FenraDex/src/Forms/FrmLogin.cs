/*
 * Runs the login dialog. On load it reads the saved LoginInfo, fills the account, password and
 * remember box, and loads the channel list for the saved or configured organisation. OK, or Enter
 * in either text box, picks an organisation through SelectORGUID, which may ask YZService or open
 * FrmSetting. It then points WebService at the chosen channel and checks the credentials. On
 * success it clears caches, saves LoginInfo and closes with a result from the upgrade check.
 * lk_ORGUID.Name holds the current organisation id that these methods share.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using System.IO;
using Autodesk.AutoCAD.Internal;
using ICSharpCode.SharpZipLib.Zip;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class FrmLogin : BaseForm
    {
        /// <summary>
        /// Set in OnLoad and used by every later handler, which read its members without a null
        /// check, so they rely on OnLoad having run first.
        /// </summary>
        LoginInfo loginInfo = null;
        IContainer components = null;

        public FrmLogin()
        {
            
            InitializeComponent();
            loginInfo = null;
            components = null;
        }



        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Text = CadApp.s_BIMCadMenuName + "用户登录"; 

            // When no organisation was saved, the DefaultORGUID config value is only shown and
            // used for the channel list. loginInfo.Orguid stays empty until a login succeeds.
            loginInfo = LoginInfo.Read();
            string orguid = loginInfo.Orguid;
            if (string.IsNullOrEmpty(orguid)) {
                orguid = CadApp.GetDLLConfigValue("DefaultORGUID"); 
            }
            tbx_Account.Text = loginInfo.Account;
            tbx_Pwd.Text = loginInfo.Pwd;
            cbx_Remember.Checked = loginInfo.RememberPwd == "1";

            SetORGUIDDesc(orguid);

        }


        /// <summary>
        /// Stores the id in lk_ORGUID.Name as well as the label, because SelectORGUID and
        /// btn_OK_Click read the id back from Name. The first Refresh repaints the new label before
        /// the service call.
        /// </summary>
        void SetORGUIDDesc(string orguid) {
            lk_ORGUID.Text = "组织标识："+orguid;
            lk_ORGUID.Name = orguid;
            Refresh();

            System.Data.DataTable dt = null;
            try
            {
                dt = YZService.GetNetTypes(orguid);  //选择域名类型，有可能多个地址
            }
            catch (Exception exc)
            {
                BIMHelper.ShowMessage(exc.Message);
                // If the service call throws, the combo keeps its previous data source, so any
                // earlier channel list stays selectable.
                return; 
            }

            cbx_netTypes.DataSource = dt.DefaultView;
            // 城市 is the channel value matched against loginInfo.NetType. 简称 is shown to the user,
            // and btn_OK_Click later uses it as WebService.s_Url.
            cbx_netTypes.ValueMember = "城市";
            cbx_netTypes.DisplayMember = "简称"; 

            try
            {
                // If the saved channel cannot be selected, the error is only logged and the combo
                // keeps its default selection.
                cbx_netTypes.SelectedValue = loginInfo.NetType;
                Refresh();
            }
            catch (Exception exc) {
                Log.Write(exc); 
            }
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult= DialogResult.None;

            Close();
        }

        string ShowSelectORGUID(string[] orguids) {
            string result = null;
            using (FrmSetting frm = new FrmSetting())
            {
                // ShowOrgids is hooked to Shown so it runs once the dialog is on screen. The saved
                // GarbledChecked flag (1 or 0) becomes its bool argument.
                frm.Shown += delegate(object ss, EventArgs ee) { frm.ShowOrgids(orguids, loginInfo.GarbledChecked == 1); };
                // Only OK yields an id. Any other result returns null and leaves the label, the
                // channel list and GarbledChecked unchanged.
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    result = frm.ORGUID;
                    loginInfo.GarbledChecked = frm.GarbledChecked ? 1 : 0;
                    
                    lk_ORGUID.Text = "组织标识：" + result;
                    lk_ORGUID.Name = result;
                     //设置通道
                    SetORGUIDDesc(result); 
                }
                else
                {
                    return null;
                }
            }

            return result;
        }



        /// <summary>
        /// An id already in lk_ORGUID.Name is reused without asking the service. Otherwise the
        /// trimmed account is looked up. For example, "A,B" splits into two ids and opens the
        /// chooser, while "A" is used directly.
        /// </summary>
        string SelectORGUID()
        {
            string result = null;

            if (string.IsNullOrEmpty(lk_ORGUID.Name)) {
                string orguidsStr = YZService.GetUserOrguids(tbx_Account.Text.Trim());
                if (string.IsNullOrEmpty(orguidsStr))
                {
                    result = ShowSelectORGUID(null);
                } else {
                    string[] orguids = orguidsStr.Split(new char[] { ',' });
                    if (orguids.Length == 0)
                    {
                        result = ShowSelectORGUID(null);
                    }
                    else if (orguids.Length == 1)
                    {
                        // With one entry the whole string is the id. SetORGUIDDesc then loads its
                        // channels so the combo matches it.
                        result = orguidsStr;
                        SetORGUIDDesc(result);
                    }
                    else {
                        result = ShowSelectORGUID(orguids);
                    }
                }
            } else{
                result = lk_ORGUID.Name;
            }
           



            return result; 
        }

        private void btn_OK_Click(object sender, EventArgs e) {
            if (string.IsNullOrEmpty(tbx_Account.Text.Trim())) {
                BIMHelper.ShowMessage(this, "用户名不可以为空，请输入用户名。");
                tbx_Account.Focus();
                return;
            }

            //1:设置组织标识
            try
            {
                string account = tbx_Account.Text.Trim();
               
                // The organisation is resolved before the channel is read, because choosing one
                // can reload cbx_netTypes.
                string orguid = SelectORGUID();
                if (string.IsNullOrEmpty(orguid))
                {
                    BIMHelper.ShowMessage(this, "该用户没有设置组织");
                    return;
                }

                //获取type
                System.Data.DataRowView drvNetType = cbx_netTypes.SelectedItem as System.Data.DataRowView;
                if (drvNetType == null)
                {
                    BIMHelper.ShowMessage(this, "请选择网络类型。");
                    cbx_netTypes.Focus();
                    return;
                }
                // s_Url must be set before CheckAccount, which is called next against the selected
                // channel.
                WebService.s_Url = drvNetType["简称"].ToString();

                bool blfalg = false;
                string msg = null;
                try
                {
                    blfalg = WebService.CheckAccount(tbx_Account.Text.Trim(), tbx_Pwd.Text.Trim(), orguid, out msg);
                }
                catch (Exception exc)
                {
                    if (!string.IsNullOrEmpty(exc.Message)) {
                        // Network and socket errors are shown with the WebException prefix
                        // removed. Any other exception text is wrapped in an ask-the-administrator
                        // message.
                        if (exc.Message.Contains("System.Net.WebException:") || exc.Message.Contains("System.Net.Sockets.SocketException:"))
                        {
                            msg = exc.Message.Replace("System.Net.WebException: ","");
                        }
                        else {
                            msg = "系统错误，请联系管理员:\n" + exc.Message + "\n如果重复出现，请截图联系相关管理员。";
                        }
                    }
                    BIMHelper.ShowMessage(this,msg );
                    return;
                }
                if (blfalg)
                {

                    // Caches are cleared only after a successful credential check, so a failed
                    // attempt leaves the current session's data in place.
                    FileService.ClearCache();
                    DataUtility.ClearCache();
                    DataService.ClearCache();
                    BIMConfig.InitConfigCache();
                    Commands.ProjectSelect.ClearCache();
                    CADExt.ECheckPoint.ClearCache();

                   
                    loginInfo.Account = tbx_Account.Text.Trim();
                    loginInfo.Orguid = orguid;
                    // The password is stored only when remember is checked. Otherwise an empty
                    // string is saved over any earlier one.
                    loginInfo.Pwd = cbx_Remember.Checked ? tbx_Pwd.Text : "";
                    loginInfo.RememberPwd = cbx_Remember.Checked ? "1" : "0";

                    // The channel id read here from the 城市 column is the value SetORGUIDDesc selects
                    // again on the next load.
                    loginInfo.NetType = Convert.ToInt32(drvNetType["城市"]);
                    WebService.s_NetType = loginInfo.NetType;
                    LoginInfo.Save(loginInfo);

                    //验证是否是他人登录
                   WebService.CheckIsRepeatLogin(); 
                   
                   int ret= UpgradeService.CheckAndUpgrate(this); 

                    // A return of 0 closes with OK and -1 closes with Cancel. Any other value
                    // closes without changing DialogResult here.
                    if (ret == 0)
                    {
                        DialogResult= DialogResult.OK;
                    }
                    else if (ret == -1)
                    {
                        DialogResult = DialogResult.Cancel;
                    }
                 
                    Close();
                }
                else
                {
                    BIMHelper.ShowMessage(msg); 
                    DialogResult = DialogResult.None;
                    return;
                }


            }
            catch (Exception exc)
            {
                BIMHelper.ShowMessage(this, exc.Message);
            }
        }

      


        /// <summary>
        /// Wired to KeyDown on both text boxes, so Enter in either runs the full OK path. The
        /// KeyEventArgs is passed on as EventArgs.
        /// </summary>
        private void FrmLogin_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) {
                btn_OK_Click(btn_OK,e);
            }
        }


        /// <summary>
        /// Hover colour for the settings link, which is reset to black by the MouseLeave handler
        /// below.
        /// </summary>
        private void lk_ORGUID_LinkColor_Changed(object sender, EventArgs e)
        {
           lk_Setting.LinkColor=Color.Orange;
        }

        private void lk_ORGUID_LinkColor_Changed2(object sender, EventArgs e)
        {
            lk_Setting.LinkColor = Color.Black;
        }

        /// <summary>
        /// Offers the saved organisation as the only listed choice, or passes null when none is
        /// saved. A chosen id is written to LoginInfo at once, before any login.
        /// </summary>
        private void lk_ORGUID_LinkClicked(object sender, EventArgs e)
        {
            //弹出对话框选择orguid
            string[] orguids = null;
            if(!string.IsNullOrEmpty( loginInfo.Orguid)){
                orguids = new string[]{loginInfo.Orguid};
            }
            string result = ShowSelectORGUID( orguids);
            if (!string.IsNullOrEmpty(result))
            {
                loginInfo.Orguid = result;
                LoginInfo.Save(loginInfo);
                 
            }
        }


        /// <summary>
        /// Loads the blob client by reflection only when DBS_URL equals one fixed address and the
        /// DLL exists beside this one. StartService is invoked with a null target, so it must be
        /// static. It receives the token, organisation and URL from WebService.
        /// </summary>
        public void StartBlobService()
        {
            try
            {
                string houtaiUrl = BIMConfig.GetBIMValue("DBS_URL");
                string blobDll = Path.Combine(BIMHelper.DllDirectory, "SYNEVAN.DBS.BlobClient.dll");

                if (string.Equals(houtaiUrl,"http://v3.api.example/dbs") && File.Exists(blobDll))
                {
                    System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(blobDll);
                    Type type = assembly.GetType("SYNEVAN.DBS.BlobClient.YZService");
                    if (type != null)
                    {
                        System.Reflection.MethodInfo method = type.GetMethod("StartService");

                        if (method != null)
                        {
                            method.Invoke(null, new object[] { WebService.s_Token, WebService.s_Orguid, WebService.s_Url });
                        }
                        else
                        {
                            Log.Write("StartService start mothod  is null !");
                        }
                    }
                    else
                    {
                        Log.Write("type ==null ! ");
                    }
                }
            }
            catch (Exception exc) {
                Log.Write("BlobClient dll start error"); 
                Log.Write(exc);
            }
        }

    }



}
