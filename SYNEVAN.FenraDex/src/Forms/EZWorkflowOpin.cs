/*
 * Shows one workflow approval record, a DataRow from a table holding every step of the flow, as a
 * small card with a photo, a name, a title badge row, a time and duration row, and an opinion
 * line. A caller creates the control and passes a row to LoadOpinion. LoadOpinion reads the row's
 * columns through DataUtility, chooses the name and photo source, sets the result badge, formats
 * the time, and shows either the whole-flow duration or the step duration depending on where the
 * row sits in its table. Photos are downloaded over HTTP by GetPhotoData and kept in a static
 * cache that every instance shares. For sent-back or refused rows, MarkPrevious walks the sibling
 * cards in the same parent and flags some of them, so it depends on this control being parented
 * and on the siblings already holding rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 处理简易工作流意见用户控件
    /// </summary>
    public class EZWorkflowOpin : UserControl
    {
        /// <summary>
        /// 系统意见
        /// </summary>
        private const string SystemAutoOpinion = "系统自动批转";

        /// <summary>
        /// Holds the row last passed to LoadOpinion and stays null until then. MarkPrevious
        /// compares it by reference to tell this card apart from its siblings.
        /// </summary>
        private DataRow m_OpinRow;
        /// <summary>
        /// Maps a user id to photo bytes for the whole process and is shared by every card. An
        /// empty id is stored under "anonymous". A failed download is stored as null, so later
        /// lookups for that id return null without a new request.
        /// </summary>
        private static Dictionary<string, Byte[]> s_PhotoCache = new Dictionary<string, Byte[]>();

        /// <summary>
        /// OpinRow
        /// </summary>
        public DataRow OpinRow { get { return m_OpinRow; } }

        /// <summary>
        /// Returns true only when STATUS contains "□同意", CLIENTTYPE equals "标准客户端" and OPINRESULT
        /// equals "未批转". An empty STATUS returns false before the other columns are read.
        /// </summary>
        private bool IsExpertOpinion(DataRow row)
        {
            string status = DataUtility.GetValue(row, "STATUS");
            if (string.IsNullOrEmpty(status)) return false;

            string result = DataUtility.GetValue(row, "OPINRESULT");
            string clientType = DataUtility.GetValue(row, "CLIENTTYPE");
            return status.Contains("□同意") && clientType == "标准客户端" && result == "未批转";
        }

        /// <summary>
        /// An empty id gets the default nophoto image URL. Any other id gets the userphoto endpoint
        /// with the shared token and that id. The cache is checked inside the try, before any
        /// download.
        /// </summary>
        private static Byte[] GetPhotoData(string userId)
        {
            string url = null;
            if (string.IsNullOrEmpty(userId))
            {
                userId = "anonymous";
                url = WebService.Url + "Upload/Head/nophoto.jpg";
            }
            else
            {
                url = WebService.Url + string.Format("zdesign/userphoto?token={0}&userid={1}", WebService.s_Token, userId);
            }

            try
            {
                if (s_PhotoCache.ContainsKey(userId))
                    return s_PhotoCache[userId];

                using (WebClient client = new EZWebClient())
                {
                    // Stores the bytes before returning them, so the next card showing this user
                    // is served from the cache.
                    s_PhotoCache[userId] = client.DownloadData(url);
                }

                return s_PhotoCache[userId];
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Records the failure as null. The cache check then returns null for this id on
                // every later call, and the card keeps its current image.
                s_PhotoCache[userId] = null;
            }

            return null;
        }

        #region UI

        private IContainer components;
        private PictureBox picPhoto;
        private Label labName;
        private Label labAppellation;
        private Label labTime;
        private Label labDuration;
        private Label labOpinion;
        private FlowLayoutPanel flowTitle;
        private Label labPrevious;
        private Label labResult;
        private Label labTotalDuration;
        private Panel panTime;
        private Panel panOpinion;
        private Label labLine;
        public EZWorkflowOpin()
        {
            m_OpinRow = null;
            components = null;

            InitializeComponent();
        }

        /// <summary>
        /// Decodes the cached bytes into picPhoto. Null data leaves the existing image unchanged.
        /// If the bytes fail to decode, it logs the error and retries once with a null id, which
        /// shows the default image. The empty-id check stops that retry from recursing again.
        /// </summary>
        private void LoadPhoto(string userId)
        {
            try
            {
                Byte[] data = GetPhotoData(userId);

                if (data != null)
                {
                    using (MemoryStream stream = new MemoryStream(data))
                    {
                        picPhoto.SizeMode = PictureBoxSizeMode.Zoom;
                        picPhoto.Image = Image.FromStream(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);

                if (!string.IsNullOrEmpty(userId)) { LoadPhoto(null); }
            }
        }

        /// <summary>
        /// Builds the text from every row in the same table whose PROCESSTYPE is '填写意见', not only
        /// from the row passed in. For each such row it drops repeated receivers and files them
        /// under 会签 when CONCURRENCYSIGN is set, otherwise under 传阅. For example, receivers a, b, a
        /// with no sign give one entry, "传阅:" followed by a and b joined.
        /// </summary>
        private string GetReceiversText(DataRow row)
        {
            List<string> texts = new List<string>();
            DataRow[] rows = row.Table.Select("PROCESSTYPE='填写意见'");
            foreach (DataRow r in rows)
            {
                List<string> received = new List<string>();
                List<string> signers = new List<string>();
                List<string> readers = new List<string>();
                string sign = DataUtility.GetValue(r, "CONCURRENCYSIGN");
                List<string> receivers = DataUtility.Split(DataUtility.GetValue(r, "RECEIVERADD"));

                foreach (string user in receivers)
                {
                    if (!received.Contains(user))
                    {
                        received.Add(user);

                        if (!string.IsNullOrEmpty(sign))
                        { signers.Add(user); }
                        else
                        { readers.Add(user); }
                    }
                }

                if (signers.Count > 0)
                {
                    texts.Add("会签:" + DataUtility.Join(signers));
                }

                if (readers.Count > 0)
                {
                    texts.Add("传阅:" + DataUtility.Join(readers));
                }
            }

            return DataUtility.Join(texts);
        }

        /// <summary>
        /// The span starts at this row's BIRTHTIME. It ends at the last row's BIRTHTIME when that
        /// row is still 待办, otherwise at the last row's DEAL_TIME. Passing a null accept time makes
        /// ShowDuration start from the birth time.
        /// </summary>
        private void ShowTotalDuration(DataRow row)
        {
            string birthTime = DataUtility.GetValue(row, "BIRTHTIME");
            string dealTime = DataUtility.GetValue(row, "DEAL_TIME");
            DataRow lastRow = row.Table.Rows[row.Table.Rows.Count - 1];
            DataRow todoRow = DataUtility.GetValue(lastRow, "STATUS") == "待办" ? lastRow : null;
            string endTime = todoRow != null ? DataUtility.GetValue(todoRow, "BIRTHTIME") : DataUtility.GetValue(lastRow, "DEAL_TIME");

            ShowDuration(labTotalDuration, birthTime, null, endTime);
        }

        private void ShowStepDuration(DataRow row)
        {
            string birthTime = DataUtility.GetValue(row, "BIRTHTIME");
            string acceptTime = DataUtility.GetValue(row, "ATIME");
            string dealTime = DataUtility.GetValue(row, "DEAL_TIME");

            ShowDuration(labDuration, birthTime, acceptTime, dealTime);
        }

        /// <summary>
        /// Starts from the accept time when there is one, else from the birth time. It ends at the
        /// deal time, or at the current time with the "(进行中)" suffix. Convert.ToInt32 rounds to the
        /// nearest whole number, so 30 hours (1.25 days) shows "1天", while 10 hours (0.42 days
        /// rounds to 0) falls through to "10小时".
        /// </summary>
        private void ShowDuration(Label label, string birthTime, string acceptTime, string dealTime)
        {
            string start = string.IsNullOrEmpty(acceptTime) ? birthTime : acceptTime;
            string end = string.IsNullOrEmpty(dealTime) ? DateTime.Now.ToString() : dealTime;

            // Only the start can be empty at this point, because the end falls back to the current
            // time. In that case the label stays hidden.
            if (string.IsNullOrEmpty(start) || string.IsNullOrEmpty(end))
                return;

            DateTime startTime = Convert.ToDateTime(start);
            DateTime endTime = Convert.ToDateTime(end);

            TimeSpan span = endTime - startTime;

            string suffix = string.IsNullOrEmpty(dealTime) ? "(进行中)" : "";

            int days = Convert.ToInt32(span.TotalDays);

            if (days > 0)
            {
                // && binds tighter than ||. Red applies when an accepted step shows exactly 1 day,
                // or an unaccepted one shows 1 to 3 days; every other day count is orange. For
                // example, accepted and 2 days is orange, while not accepted and 3 days is red.
                if (!string.IsNullOrEmpty(acceptTime) && days == 1 || string.IsNullOrEmpty(acceptTime) && days <= 3)
                {
                    label.BackColor = ColorTranslator.FromHtml("#ff0000");
                }
                else
                {
                    label.BackColor = ColorTranslator.FromHtml("#f58923");
                }

                label.Text = days + "天" + suffix;
            }
            else if (span.TotalHours >= 1)
            {
                label.Text = Convert.ToInt32(span.TotalHours) + "小时" + suffix;
            }
            else if (span.TotalMinutes >= 1)
            {
                label.Text = Convert.ToInt32(span.TotalMinutes) + "分钟" + suffix;
            }
            else if (string.IsNullOrEmpty(dealTime))
            {
                // An open step under one minute shows this text with no suffix, while a finished
                // one shows its seconds.
                label.Text = "<1分钟";
            }
            else
            {
                label.Text = Convert.ToInt32(span.TotalSeconds) + "秒" + suffix;
            }

            // This is the only place the label is made visible; LoadOpinion hides it first on
            // every load.
            label.Visible = true;
        }

        /// <summary>
        /// 设置最近上一级办理环节标签
        /// </summary>
        /// <param name="labText"></param>
        /// <param name="bColor"></param>
        /// <param name="visible"></param>
        public void SetLabPrevious(string labText, Color bColor, bool visible)
        {
            // Called by MarkPrevious running on another card, to badge this card as the step that
            // was sent back or refused.
            labPrevious.Text = labText;
            labPrevious.BackColor = bColor;
            labPrevious.Visible = visible;
        }

        private void MarkPrevious(DataRow row, string text, Color color, bool visible)
        {
            // The split OPINRESULT values are matched against each sibling's PROCESSID. Every
            // other EZWorkflowOpin in the same parent is checked, and every match gets the badge.
            List<string> prevIds = DataUtility.Split(row["OPINRESULT"].ToString());
           
            foreach (Control ctrl in this.Parent.Controls)
            {
                if (ctrl is EZWorkflowOpin)
                {
                    EZWorkflowOpin opin = ctrl as EZWorkflowOpin;

                    if (opin != null && opin.OpinRow != row)
                    {
                        string processId = opin.OpinRow["PROCESSID"].ToString();

                        if (prevIds.Count > 0 && prevIds.Contains(processId))
                        {
                            opin.SetLabPrevious(text, color, visible);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 加载审批意见
        /// </summary>
        /// <param name="opinRow"></param>
        public void LoadOpinion(DataRow opinRow)
        {
            // The row is stored first, and all badges are hidden, so a reused card does not keep
            // the previous row's badges.
            m_OpinRow = opinRow;
            labTotalDuration.Visible = false;
            labDuration.Visible = false;
            labPrevious.Visible = false;
            labResult.Visible = false;

            string status = DataUtility.GetValue(opinRow, "STATUS");
            string attitude = DataUtility.GetValue(opinRow, "ATH");
            string opinion = DataUtility.GetValue(opinRow, "OPIN");
            string result = DataUtility.GetValue(opinRow, "OPINRESULT");
            string receivers = DataUtility.GetValue(opinRow, "RECEIVERADD");
            string processType = DataUtility.GetValue(opinRow, "PROCESSTYPE");
            string dealTime = DataUtility.GetValue(opinRow, "DEAL_TIME");
            string birthTime = DataUtility.GetValue(opinRow, "BIRTHTIME");

            bool isExpert = IsExpertOpinion(opinRow);
            bool isFillOpinion = processType == "填写意见";

            labAppellation.Text = DataUtility.GetValue(opinRow, "APPELLATION");
            // Rows that fill in an opinion, or that carry OPIN text, prefer SIGNATURE for the name
            // and photo. Expert rows show "评审专家" with the default photo. Rows with only receivers
            // show the first receiver. Any other row clears the name.
            if (isFillOpinion || !string.IsNullOrEmpty(opinion))
            {
                string signature = DataUtility.GetValue(opinRow, "SIGNATURE");

                if (!string.IsNullOrEmpty(signature))
                {
                    labName.Text = DataUtility.GetValue(opinRow, "FULLNAME");
                    LoadPhoto(signature);
                }
                else if (!string.IsNullOrEmpty(opinion))
                {
                    string name = DataUtility.GetValue(opinRow, "NAME");
                    labName.Text = isExpert ? "评审专家" : name;
                    if (isExpert) { LoadPhoto(null); } else { LoadPhoto(opinion); }
                }
            }
            else if (!string.IsNullOrEmpty(receivers))
            {
                List<string> users = DataUtility.Split(receivers);
                string userName = DataUtility.GetUserName(users[0]);

                // With three receivers this shows the first user's name followed by "等3人".
                labName.Text = users.Count == 1 ? userName : userName + "等" + users.Count.ToString() + "人";
                LoadPhoto(users[0]);
            }
            else
            {
                labName.Text = string.Empty;
            }

            bool autoDeal = status == "我批" && (string.IsNullOrEmpty(attitude) || attitude == "自动批" | isExpert);
            // 发回 gives a red badge, recolours the title text and marks the matched sibling cards
            // "已发回". 拒绝 marks them "已拒绝". 终止 shows a grey badge and marks nothing. Any other
            // result leaves the badge hidden.
            if (result == "发回")
            {
                autoDeal = false;

                labAppellation.ForeColor = ColorTranslator.FromHtml("#f45a5a");
                labResult.Text = "发回";
                labResult.BackColor = ColorTranslator.FromHtml("#ff0000");

                labResult.Visible = true;
                MarkPrevious(opinRow, "已发回", labResult.BackColor, true);
            }
            else if (result == "拒绝")
            {
                labResult.Text = "拒绝";
                labResult.BackColor = ColorTranslator.FromHtml("#ff0090");

                labResult.Visible = true;
                MarkPrevious(opinRow, "已拒绝", labResult.BackColor, true);
            }
            else if (result == "终止")
            {
                labResult.Text = "终止";
                labResult.BackColor = ColorTranslator.FromHtml("#808080");

                labResult.Visible = true;
            }
            // Uses the deal time, or the birth time when the row is not yet handled. The year is
            // left out when it matches the current year.
            string time = string.IsNullOrEmpty(dealTime) ? birthTime : dealTime;
            if (!string.IsNullOrEmpty(time))
            {
                DateTime date = Convert.ToDateTime(time);

                if (date.Year == DateTime.Now.Year)
                {
                    labTime.Text = date.ToString("M月d日H:mm");
                }
                else
                {
                    labTime.Text = date.ToString("yyyy年M月d日H:mm");
                }
            }

            // Only the first row in the table shows the whole-flow total in the title row; every
            // other row shows its own step time in the time row.
            if (opinRow.Table.Rows.IndexOf(opinRow) == 0)
            {
                ShowTotalDuration(opinRow);
            }
            else
            {
                ShowStepDuration(opinRow);
            }

            // The checks run in priority order: circulation rows list their receivers, and
            // fill-opinion rows show the submitted attitude. Expert or system-transferred rows
            // show "专家评审意见". Otherwise the attitude is shown, or a read or not-yet-transferred
            // marker.
            if (processType == "传阅")
            {
                string receiversText = GetReceiversText(opinRow);
                labOpinion.Text = receiversText;
            }
            else if (isFillOpinion)
            {
                labOpinion.Text = "提交：" + attitude;
            }
            else if (isExpert || (!string.IsNullOrEmpty(attitude) && attitude.Contains("系统自动批转")))
            {
                labOpinion.Text = "专家评审意见";
            }
            else if (!string.IsNullOrEmpty(opinion))
            {
                labOpinion.Text = "" + (string.IsNullOrEmpty(attitude) ? "未表明态度" : attitude);
            }
            else if (!string.IsNullOrEmpty(attitude))
            {
                labOpinion.Text = "" + attitude;
            }
            else
            {
                labOpinion.Text = status == "阅毕" ? "(已阅)" : "(尚未批转)";
            }

            if (isFillOpinion)
            {
                // The text set above is kept, but the line is hidden for fill-opinion rows.
                labOpinion.Visible = false;
            }
        }

        #region 头像圆角

        /// <summary>
        /// On every paint this forces the box square to its shorter side and clips it to the
        /// inscribed circle, so the photo stays round after a resize.
        /// </summary>
        private void picPhoto_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            int size = Math.Min(picPhoto.Width, picPhoto.Height);
            picPhoto.Size = new Size(size, size);

            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddEllipse(0, 0, size, size);
                picPhoto.Region = new Region(path);
            }
        }
        #endregion
        /// <summary>
        /// 按照绘制直角矩形的位置，返回一个用于绘制圆角矩形的路径
        /// 该方法中参数r为圆角的圆形半径
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="r"></param>
        /// <returns></returns>
        private GraphicsPath CreateRoundedPath(Rectangle rect, int r)
        {
            //左上角
            int diameter = r * 2;
            // Each corner uses a square twice the radius on a side, moved clockwise round the
            // rectangle. With r = 4 and a 40×20 rectangle, the squares sit at (0,0), (32,0),
            // (32,12) and (0,12).
            Rectangle arcRect = new Rectangle(rect.Location, new Size(diameter, diameter));
            GraphicsPath path = new GraphicsPath();
            //添加左上圆角
            path.AddArc(arcRect, 180, 90);
            //右上圆角
            arcRect.X = rect.Right - diameter;
            path.AddArc(arcRect, 270, 90);
            //右下圆角
            arcRect.Y = rect.Bottom - diameter;
            path.AddArc(arcRect, 0, 90);
            //左下圆角
            arcRect.X = rect.Left;
            path.AddArc(arcRect, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Shared by the duration and badge labels. The region is rebuilt on each paint, so it
        /// follows the size an AutoSize label takes after its text changes.
        /// </summary>
        private void RoundLabel_Paint(object sender, PaintEventArgs e)
        {
            //注意：要画圆角，首先要清楚绘制圆角的两要素：一是需要有一个直角矩形，二是要知道该矩形的半径。
            Label label = sender as Label;
            Rectangle rect = new Rectangle(0, 0, label.Size.Width, label.Size.Height);

            using (GraphicsPath path = CreateRoundedPath(rect, 4))
            {
                label.Region = new Region(path);
            }
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the component container only when it was created; child controls are
            // released by the base Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region UI代码
        /// <summary>
        /// Lays out a fixed 300×86 card. The photo and name form the left column, and three
        /// 219-wide rows start at x = 72: the title flow, the time panel and the opinion panel. A
        /// 1-pixel line is docked at the bottom as a separator, and the paint handlers are hooked
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            picPhoto = new System.Windows.Forms.PictureBox();
            labName = new System.Windows.Forms.Label();
            labAppellation = new System.Windows.Forms.Label();
            labTime = new System.Windows.Forms.Label();
            labDuration = new System.Windows.Forms.Label();
            labOpinion = new System.Windows.Forms.Label();
            flowTitle = new System.Windows.Forms.FlowLayoutPanel();
            labPrevious = new System.Windows.Forms.Label();
            labResult = new System.Windows.Forms.Label();
            labTotalDuration = new System.Windows.Forms.Label();
            panTime = new System.Windows.Forms.Panel();
            panOpinion = new System.Windows.Forms.Panel();
            labLine = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(picPhoto)).BeginInit();
            flowTitle.SuspendLayout();
            panTime.SuspendLayout();
            panOpinion.SuspendLayout();
            this.SuspendLayout();
            // 
            // picPhoto
            // 
            picPhoto.Location = new System.Drawing.Point(6, 2);
            picPhoto.Name = "picPhoto";
            picPhoto.Size = new System.Drawing.Size(56, 56);
            picPhoto.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            picPhoto.TabIndex = 0;
            picPhoto.TabStop = false;
            picPhoto.Paint += new System.Windows.Forms.PaintEventHandler(picPhoto_Paint);
            // 
            // labName
            // 
            labName.Location = new System.Drawing.Point(1, 59);
            labName.Name = "labName";
            labName.Size = new System.Drawing.Size(75, 20);
            labName.TabIndex = 1;
            labName.Text = "label1";
            labName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labAppellation
            // 
            labAppellation.AutoSize = true;
            labAppellation.Dock = System.Windows.Forms.DockStyle.Left;
            labAppellation.Location = new System.Drawing.Point(1, 1);
            labAppellation.Margin = new System.Windows.Forms.Padding(0);
            labAppellation.Name = "labAppellation";
            labAppellation.Padding = new System.Windows.Forms.Padding(1, 1, 1, 1);
            labAppellation.Size = new System.Drawing.Size(46, 20);
            labAppellation.TabIndex = 2;
            labAppellation.Text = "label2";
            labAppellation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labTime
            // 
            labTime.AutoSize = true;
            labTime.Dock = System.Windows.Forms.DockStyle.Left;
            labTime.Location = new System.Drawing.Point(1, 1);
            labTime.Margin = new System.Windows.Forms.Padding(0);
            labTime.Name = "labTime";
            labTime.Padding = new System.Windows.Forms.Padding(1, 1, 1, 1);
            labTime.Size = new System.Drawing.Size(46, 20);
            labTime.TabIndex = 3;
            labTime.Text = "label2";
            labTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labDuration
            // 
            labDuration.AutoSize = true;
            labDuration.BackColor = System.Drawing.SystemColors.MenuHighlight;
            labDuration.Dock = System.Windows.Forms.DockStyle.Right;
            labDuration.ForeColor = System.Drawing.Color.White;
            labDuration.Location = new System.Drawing.Point(183, 1);
            labDuration.Name = "labDuration";
            labDuration.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            labDuration.Size = new System.Drawing.Size(35, 19);
            labDuration.TabIndex = 4;
            labDuration.Text = "label2";
            labDuration.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            labDuration.Visible = false;
            labDuration.Paint += new System.Windows.Forms.PaintEventHandler(RoundLabel_Paint);
            // 
            // labOpinion
            // 
            labOpinion.AutoSize = true;
            labOpinion.Dock = System.Windows.Forms.DockStyle.Left;
            labOpinion.Location = new System.Drawing.Point(1, 1);
            labOpinion.Name = "labOpinion";
            labOpinion.Padding = new System.Windows.Forms.Padding(1, 1, 1, 1);
            labOpinion.Size = new System.Drawing.Size(64, 20);
            labOpinion.TabIndex = 5;
            labOpinion.Text = "我批(被批)";
            labOpinion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // flowTitle
            // 
            flowTitle.Controls.Add(this.labAppellation);
            flowTitle.Controls.Add(this.labPrevious);
            flowTitle.Controls.Add(this.labResult);
            flowTitle.Controls.Add(this.labTotalDuration);
            flowTitle.Location = new System.Drawing.Point(72, 3);
            flowTitle.Name = "flowTitle";
            flowTitle.Padding = new System.Windows.Forms.Padding(1);
            flowTitle.Size = new System.Drawing.Size(219, 26);
            flowTitle.TabIndex = 6;
            // 
            // labPrevious
            // 
            labPrevious.AutoSize = true;
            labPrevious.BackColor = System.Drawing.Color.MediumVioletRed;
            labPrevious.Dock = System.Windows.Forms.DockStyle.Left;
            labPrevious.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            labPrevious.ForeColor = System.Drawing.Color.White;
            labPrevious.Location = new System.Drawing.Point(50, 1);
            labPrevious.Name = "labPrevious";
            labPrevious.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            labPrevious.Size = new System.Drawing.Size(44, 20);
            labPrevious.TabIndex = 3;
            labPrevious.Text = "已发回";
            labPrevious.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            labPrevious.Visible = false;
            labPrevious.Paint += new System.Windows.Forms.PaintEventHandler(RoundLabel_Paint);
            // 
            // labResult
            // 
            labResult.AutoSize = true;
            labResult.BackColor = System.Drawing.Color.MediumVioletRed;
            labResult.Dock = System.Windows.Forms.DockStyle.Left;
            labResult.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            labResult.ForeColor = System.Drawing.Color.White;
            labResult.Location = new System.Drawing.Point(100, 1);
            labResult.Name = "labResult";
            labResult.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            labResult.Size = new System.Drawing.Size(62, 20);
            labResult.TabIndex = 4;
            labResult.Text = "已发回";
            labResult.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            labResult.Visible = false;
            labResult.Paint += new System.Windows.Forms.PaintEventHandler(RoundLabel_Paint);
            // 
            // labTotalDuration
            // 
            labTotalDuration.AutoSize = true;
            labTotalDuration.BackColor = System.Drawing.SystemColors.MenuHighlight;
            labTotalDuration.Dock = System.Windows.Forms.DockStyle.Left;
            labTotalDuration.ForeColor = System.Drawing.Color.White;
            labTotalDuration.Location = new System.Drawing.Point(168, 1);
            labTotalDuration.Name = "labTotalDuration";
            labTotalDuration.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            labTotalDuration.Size = new System.Drawing.Size(35, 20);
            labTotalDuration.TabIndex = 5;
            labTotalDuration.Text = "label2";
            labTotalDuration.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            labTotalDuration.Visible = false;
            labTotalDuration.Paint += new System.Windows.Forms.PaintEventHandler(RoundLabel_Paint);
            // 
            // panTime
            // 
            panTime.Controls.Add(labDuration);
            panTime.Controls.Add(labTime);
            panTime.Location = new System.Drawing.Point(72, 29);
            panTime.Name = "panTime";
            panTime.Padding = new System.Windows.Forms.Padding(1);
            panTime.Size = new System.Drawing.Size(219, 26);
            panTime.TabIndex = 7;
            // 
            // panOpinion
            // 
            panOpinion.Controls.Add(this.labOpinion);
            panOpinion.Location = new System.Drawing.Point(72, 54);
            panOpinion.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            panOpinion.Name = "panOpinion";
            panOpinion.Padding = new System.Windows.Forms.Padding(1);
            panOpinion.Size = new System.Drawing.Size(219, 26);
            panOpinion.TabIndex = 8;
            // 
            // labLine
            // 
            labLine.BackColor = System.Drawing.SystemColors.Control;
            labLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            labLine.Location = new System.Drawing.Point(0, 85);
            labLine.Name = "labLine";
            labLine.Size = new System.Drawing.Size(300, 1);
            labLine.TabIndex = 9;
            // 
            // EZWorkflowOpin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(labLine);
            this.Controls.Add(panOpinion);
            this.Controls.Add(panTime);
            this.Controls.Add(flowTitle);
            this.Controls.Add(labName);
            this.Controls.Add(picPhoto);
            this.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.Name = "EZWorkflowOpin";
            this.Size = new System.Drawing.Size(300, 86);
            ((System.ComponentModel.ISupportInitialize)(picPhoto)).EndInit();
            flowTitle.ResumeLayout(false);
            flowTitle.PerformLayout();
            panTime.ResumeLayout(false);
            panTime.PerformLayout();
            panOpinion.ResumeLayout(false);
            panOpinion.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
