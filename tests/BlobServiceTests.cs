/*
 * Covers the blob service's sign-in start and token refresh against the local server fixture, and
 * the rules of ParameterCollection. Each test gets a new instance, whose constructor points the
 * service's settings at the fixture's port and clears the shared static token, so every test
 * starts signed out. The UI tests pass a start action to OnUiThread, which runs it on an STA
 * thread with a message loop. A timer there hands each newly shown form to a callback, which fills
 * FrmLogin through its private fields or reads and closes a message box. The token and parameter
 * tests call the code directly and compare values before and after.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BackgroundTasks;
using EZBlobService;
using EZBlobService.Core;
using ParameterData;
using RemoteDataClient;
using Xunit;

namespace FenraDex.Tests
{
    /// <summary>
    /// EZBlobService: its start (sign-in, token refresh) against the server replacement, and the rules of
    /// ParameterCollection, whose INPUT table is what the requests carry as eParams.
    /// </summary>
    public class BlobServiceTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// This bounds how long OnUiThread waits for the UI thread. A form left open then fails the
        /// test instead of hanging the run.
        /// </summary>
        private static readonly TimeSpan s_Timeout = TimeSpan.FromSeconds(30);
        private readonly ServerFixture server;

        public BlobServiceTests(ServerFixture server)
        {
            this.server = server;
            // The fixture picks its port at run time, so the service URL is rebuilt from it each
            // time a test class instance is made.
            EZBlobService.Properties.Settings.Default["ServiceUrl"] = "http://127.0.0.1:" + server.Port + "/";
            // The token is static state that all tests share. Clearing it here is what lets the
            // wrong-password test assert that no token was set.
            DataServiceClient.SetAuthToken(null);
        }

        [Fact]
        public void StartSignsInTheSeedAccountRefreshesTheTokenShowsTheNoticeAndEnds()
        {
            // These are written by callbacks on the UI thread and read only after OnUiThread has
            // joined that thread.
            DialogResult loginResult = DialogResult.None;
            string signInToken = null, noticeToken = null, notice = null;
            // The start action invokes the program's entry point with an empty argument array, as
            // a launch would. The test waits until that Main returns.
            OnUiThread(form =>
            {
                if (form is FrmLogin)
                {
                    // The token is read when the form closes because the later refresh replaces
                    // it. Comparing this token with the one seen at the notice shows that a
                    // refresh happened in between.
                    form.FormClosed += (s, e) =>
                    {
                        loginResult = form.DialogResult;
                        signInToken = DataServiceClient.GetAuthToken();
                    };
                    // There is no follow-up action: a successful click closes the form itself with
                    // DialogResult.OK.
                    SignIn((FrmLogin)form, "admin", "admin123", null);
                }
                else if (IsMessageBox(form))
                {
                    // The notice appears after the refresh, so the token at this point should be
                    // the refreshed one.
                    noticeToken = DataServiceClient.GetAuthToken();
                    notice = CloseMessageBox(form);
                }
            }, () => typeof(FrmLogin).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));

            Assert.Equal(DialogResult.OK, loginResult);
            Assert.False(string.IsNullOrEmpty(signInToken));
            Assert.Contains("EZStorage", notice);
            Assert.False(string.IsNullOrEmpty(noticeToken));
            Assert.NotEqual(signInToken, noticeToken);
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessageAndTheFormStays()
        {
            string message = null;
            bool stayed = false;
            DialogResult result = DialogResult.None;
            OnUiThread(form =>
            {
                if (form is FrmLogin)
                {
                    // Once the click has returned (its message box closed), the form is still up and has no result.
                    SignIn((FrmLogin)form, "admin", "wrong", () =>
                    {
                        stayed = form.Visible;
                        result = form.DialogResult;
                        // Closing is what ends ShowDialog and the UI thread. Left open, the join
                        // would time out.
                        form.Close();
                    });
                }
                else if (IsMessageBox(form))
                {
                    message = CloseMessageBox(form);
                }
            }, () =>
            {
                // The form is shown modally on its own, without Main, so only the refused sign-in
                // path runs.
                using (FrmLogin login = new FrmLogin())
                {
                    login.ShowDialog();
                }
            });

            Assert.Equal("用户名或密码错误！", message);
            Assert.True(stayed);
            Assert.Equal(DialogResult.None, result);
            Assert.Null(DataServiceClient.GetAuthToken());
        }

        [Fact]
        public void TokenRefreshReplacesTheTokenAndTheOldOneIsRefused()
        {
            // This token comes straight from the fixture, not from the form.
            string old = server.Login();
            DataServiceClient.SetAuthToken(old);

            // RefreshTokenId swaps the client's current token for a new one from the server.
            new AppPaths().RefreshTokenId();
            string refreshed = DataServiceClient.GetAuthToken();
            // The old token is put back before a second refresh, to see what the server does with
            // a token it has already replaced.
            DataServiceClient.SetAuthToken(old);
            new AppPaths().RefreshTokenId();

            Assert.False(string.IsNullOrEmpty(refreshed));
            Assert.NotEqual(old, refreshed);
            // The server refuses the replaced token; the refusal leaves the current token as it was.
            Assert.Equal(old, DataServiceClient.GetAuthToken());
        }

        [Fact]
        public void NamesAreCaseInsensitiveAndReAddingMovesTheEntryToTheEnd()
        {
            ParameterCollection options = new ParameterCollection();
            options.AddValue("account", "a");
            options.AddValue("pwd", "p");
            // The name matches "account" regardless of case. The old entry is removed and the new
            // one appended with the new spelling, giving the order pwd, ACCOUNT, with value "b".
            options.AddTypedValue("ACCOUNT", typeof(string), "b");

            Assert.Equal(new[] { "pwd", "ACCOUNT" }, options.GetParameters().Select(p => p.GetName()));
            Assert.Equal("b", options.GetParameters()[1].GetValue());
        }

        [Fact]
        public void TableIsInputWithOneRowAndOnlyOutputColumnsAreRead()
        {
            ParameterCollection options = new ParameterCollection();
            options.AddValue("account", "admin");
            // Arguments: name, size 4, type int, Direction.Output, value 7.
            options.AddTypedParameter("Total", 4, typeof(int), Direction.Output, 7);

            DataTable table = options.GetDataTable();

            Assert.Equal("INPUT", table.TableName);
            Assert.Equal(1, table.Rows.Count);
            // An output parameter's column carries the "$OUTPUT" suffix, while an input column
            // keeps its plain name.
            Assert.Equal(new[] { "account", "Total$OUTPUT" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // GetValue answers only for output parameters. The input "account" yields null even
            // though it was given a value.
            Assert.Equal(7, options.GetValue("Total"));
            Assert.Null(options.GetValue("account"));
            Assert.Equal(7, ParameterCollection.GetValueFromDataSet(options.GetDataSet(), "Total"));
            Assert.Null(ParameterCollection.GetValueFromDataSet(options.GetDataSet(), "account"));
        }

        [Fact]
        public void DataSetIsCachedUntilClear()
        {
            ParameterCollection options = new ParameterCollection();
            options.AddValue("account", "admin");
            // The first call builds the data set and caches it.
            DataSet first = options.GetDataSet();
            options.AddValue("pwd", "admin123");

            // Parameters added after that are not reflected: the same cached instance comes back,
            // still without "pwd".
            Assert.Same(first, options.GetDataSet());
            Assert.False(first.Tables[0].Columns.Contains("pwd"));

            // Clear drops both the parameters and the cache. With no parameters, GetDataSet
            // returns null.
            options.Clear();
            Assert.Null(options.GetDataSet());
            options.AddValue("pwd", "admin123");
            Assert.True(options.GetDataSet().Tables[0].Columns.Contains("pwd"));
        }

        [Fact]
        public void ColumnsTakeTheGivenSizeOrTheValuesType()
        {
            ParameterCollection options = new ParameterCollection();
            // The given size becomes the column's MaxLength, here 3.
            options.AddSizedParameter("code", 3, typeof(string), "abc");
            // No type is given, so the column type comes from the value's runtime type: 5L gives
            // long.
            options.AddValue("count", 5L);
            // A null value has no type, so the column falls back to string and the cell holds
            // DBNull.
            options.AddValue("note", null);

            DataTable table = options.GetDataTable();

            Assert.Equal(3, table.Columns["code"].MaxLength);
            Assert.Equal(typeof(long), table.Columns["count"].DataType);
            Assert.Equal(typeof(string), table.Columns["note"].DataType);
            Assert.Equal(DBNull.Value, table.Rows[0]["note"]);
        }

        /// <summary>
        /// Fills the sign-in form and clicks its button after the current timer tick, as a user would; then runs clicked.
        /// </summary>
        private static void SignIn(FrmLogin form, string account, string password, Action clicked)
        {
            // The text boxes are private fields of FrmLogin, so they are reached by reflection.
            Field<TextBox>(form, "txtAccount").Text = account;
            Field<TextBox>(form, "txtPassword").Text = password;
            // BeginInvoke posts the click to run after the current tick returns, so it does not
            // nest inside OnUiThread's loop over forms. A message box the click opens runs its own
            // loop, where the timer keeps handing out forms.
            form.BeginInvoke(new MethodInvoker(() =>
            {
                Field<Button>(form, "btnLogin").PerformClick();
                // This runs only after PerformClick returns, which means after any modal box the
                // click showed has been closed.
                if (clicked != null)
                {
                    clicked();
                }
            }));
        }

        private static T Field<T>(Form form, string name)
        {
            // The field is looked up on FrmLogin, whatever the form's runtime type. An unknown
            // name gives no FieldInfo and fails here with a NullReferenceException.
            return (T)typeof(FrmLogin).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>Mono's MessageBox is a form of its own type (MessageBox+MessageBoxForm).</summary>
        private static bool IsMessageBox(Form form)
        {
            // The message box form is a type nested in MessageBox, so its declaring type
            // identifies it.
            return form.GetType().DeclaringType == typeof(MessageBox);
        }

        /// <summary>Closes a message box and returns its text (Mono keeps it in msgbox_text).</summary>
        private static string CloseMessageBox(Form form)
        {
            // The text is read before Close, while the form still holds it.
            string text = (string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            form.Close();
            return text;
        }

        /// <summary>
        /// Runs start on an STA thread with a message loop; a timer there hands every form that opens to `opened`
        /// once. Fails when start does not return within the timeout.
        /// </summary>
        private static void OnUiThread(Action<Form> opened, Action start)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // Forms stay in OpenForms across many ticks. This set makes sure each form reaches
                // the callback only once.
                HashSet<Form> seen = new HashSet<Form>();
                // A Windows Forms timer ticks on the thread that created it, inside whichever
                // message loop is pumping: Application.Run, ShowDialog or a message box.
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    timer.Tick += (s, e) =>
                    {
                        // ToList takes a snapshot, because the callback may open or close forms
                        // and so change OpenForms during the loop.
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        {
                            // Forms that exist but are not shown yet are skipped and picked up on
                            // a later tick.
                            if (form.Visible && seen.Add(form))
                            {
                                opened(form);
                            }
                        }
                    };
                    timer.Start();
                    try
                    {
                        // start must run a message loop, or the timer never ticks. It returns once
                        // its last form has closed.
                        start();
                    }
                    catch (Exception ex)
                    {
                        // An exception on this thread would not fail the test. It is kept and
                        // rethrown after the join on the test thread.
                        error = ex;
                    }
                }
            });
            // Windows Forms needs a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive if it hangs past the timeout.
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(s_Timeout), "the forms did not close within " + s_Timeout);
            if (error != null)
            {
                // The original exception is kept as the inner exception.
                throw new Exception("the UI thread failed", error);
            }
        }
    }
}
