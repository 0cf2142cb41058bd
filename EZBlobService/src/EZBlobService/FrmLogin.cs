/*
 * Sends the entered account and password to the data service's "account.login" query. A non-empty
 * string reply is the token: it is stored with SetAuthToken and the form closes with
 * DialogResult.OK. A blank account, a thrown call or any other reply shows a message and keeps the
 * form open for another try.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Diagnostics;
using ParameterData;
using RemoteDataClient;

namespace EZBlobService
{
    /// <summary>
    /// 登录：账号和密码交给数据服务，成功后保存令牌
    /// </summary>
    public partial class FrmLogin : Form
    {
        public FrmLogin()
        {
            InitializeComponent();
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            string account = txtAccount.Text.Trim();
            // The account is trimmed first, so one of only spaces counts as empty and no request
            // is sent.
            if (string.IsNullOrEmpty(account))
            {
                MessageBox.Show(this, "请输入账号！", "登录", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtAccount.Focus();
                return;
            }

            ParameterCollection options = new ParameterCollection();
            options.AddValue("account", account);
            options.AddValueFlag("pwd", txtPassword.Text, true);
            object result;
            try
            {
                Cursor = Cursors.WaitCursor;
                result = DataServiceClient.QueryObjectByOptions(Properties.Settings.Default.ServiceUrl, "account.login", options);
            }
            catch (Exception ex)
            {
                Logger.Write(ex.ToString());
                MessageBox.Show(this, "登录失败：" + ex.Message, "登录", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                // Runs on every path, including the return in the catch block, so the wait cursor
                // never stays on.
                Cursor = Cursors.Default;
            }

            // The token comes back as the value; a refusal gives the whole reply with its message.
            string token = result as string;
            if (string.IsNullOrEmpty(token))
            {
                Dictionary<string, object> reply = result as Dictionary<string, object>;
                // A missing reply, or one without a usable message, falls back to the generic
                // failure text.
                string message = reply != null && reply.ContainsKey("message") && reply["message"] != null ? reply["message"].ToString() : "登录失败！";
                MessageBox.Show(this, message, "登录", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtPassword.Focus();
                txtPassword.SelectAll();
                return;
            }
            DataServiceClient.SetAuthToken(token);
            // Setting DialogResult ends ShowDialog, and Startup.Program goes on only on OK.
            DialogResult = DialogResult.OK;
        }
    }
}
