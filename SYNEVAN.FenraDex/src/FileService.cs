/*
 * Moves files between the local disk and the server: uploads and downloads keyed by an affix id,
 * CAD project files rebuilt from a full version plus incremental deltas, and helpers for
 * attributes, copies, backups and share paths. Transfers use a per-project file server when
 * GetFileServerUrls yields a URL, and the central FileService.asmx otherwise; server ids and URL
 * lists are cached in static dictionaries under CacheLocker. Instance fields carry per-call state
 * between the public wrappers, the private workers and the progress events. In background mode the
 * workers only hand parameters to FrmUploadQueue, under keys that QueueUpload and QueueDownload
 * read back.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Web;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace SYNEVAN.FenraDex
{
	/// <summary>
	/// 文件上传下载服务器
	/// </summary>
	internal abstract class FileService
	{
		internal const string ActionCopy = "复制";

		/// <summary>
		/// 校审提资记录是否都属于同一工作项，以及是否都由当前用户提交
		/// </summary>
		internal static void GetECheckFileConditionForWfCheckRecreate(List<string> submitIds, out bool equalsWf, out bool equalsWfCurrentUser)
		{
			equalsWf = false;
			equalsWfCurrentUser = false;
			// Each id must parse as an integer. Convert.ToInt32 throws on any other text, and
			// nothing here catches it. Both flags start false, so a null DataSet or an empty
			// result reports neither condition.
			List<int> ids = submitIds.ConvertAll(id => Convert.ToInt32(id));
			DataSet ds = CheckService.GetECheckSubmits2("workitemId,Check_UserName", ids);
			if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
			{
				return;
			}
			DataTable dt = ds.Tables[0];
			// ToTable(true, ...) keeps only distinct workitemId values, so the flag is true only
			// when exactly one distinct value remains. For example, work items 7, 7, 7 leave one
			// row, while 7, 7, 9 leave two and the flag stays false.
			equalsWf = dt.Columns.Contains("workitemId") && dt.DefaultView.ToTable(true, "workitemId").Rows.Count == 1;
			// The filter selects rows whose checker name differs from the current user. Single
			// quotes in the user name are doubled so the name stays a valid filter literal. Zero
			// selected rows means every submit was made by the current user.
			equalsWfCurrentUser = dt.Columns.Contains("Check_UserName") && dt.Select("Check_UserName <> '" + WebService.s_UserName.Replace("'", "''") + "'").Length == 0;
		}

		/// <summary>
		/// CAD文件后缀
		/// </summary>
		const string ZIPEXT = ".xde";
		/// <summary>
		/// Holds the last failure text. Catch blocks store the exception message here, and the
		/// public wrappers clear it before each call and copy it into their errorMessage output.
		/// </summary>
		public string ErrorString;
		const string MESSAGEBIMCANCELDOWNLOAD = "BIM";
		/// <summary>
		/// UpdateFileBackOnDownloadError searches ErrorString for this text, the merge-error text
		/// and c_versionError to decide whether a failed download is recorded as a version error.
		/// </summary>
		const string MESSAGE_ERROR_FILE = "文件不正确";
		const string MESSAGE_FILE_MERGE_ERROR = "文件合并出错";
		const string MESSAGE_NETWORK_UNEXCEPTION = "网络异常";
		internal const string c_versionError = "服务器版本有误";
		/// <summary>
		/// c_versionError2 takes the file path and an optional bracketed id. c_versionError3 has
		/// only the path slot, so string.Format drops the extra argument passed with it.
		/// </summary>
		const string c_versionError2 = "文件[{0}]服务器版本有误，请联系设计人员{1}重新上传！";
		const string c_versionError3 = "文件[{0}]服务器版本有误，请重新上传！";

		/// <summary>
		/// 签章文件和文件版信息保存的目录
		/// </summary>
		internal const string c_Sign_FilePath = @"BIM\SignFile";
		internal const string c_Standard_FilePath = @"BIM\StandardFile";
		/// <summary>
		/// Template uploads go under this server folder through Upload3, just as signature and
		/// certificate uploads go under c_Sign_FilePath.
		/// </summary>
		internal const string c_Template_FilePath = @"BIM\TemplateFile";

		/// <summary>
		/// 文件项目名称缓存
		/// </summary>
		static object CacheLocker = new object();
		/// <summary>
		/// Maps a project id to its file server id and is guarded by CacheLocker together with
		/// s_url_ext_Cache. It is filled only by GetFileServerID calls that pass no affix id, and
		/// ClearCache empties both dictionaries.
		/// </summary>
		static Dictionary<string, int> s_prjTableCache = new Dictionary<string, int>();
		/// <summary>
		/// Maps a file server id to its ordered URL list. The cached list object itself is returned
		/// to callers. An empty list is cached as well, so a failed lookup is not retried until
		/// ClearCache runs.
		/// </summary>
		static Dictionary<int, List<string>> s_url_ext_Cache = new Dictionary<int, List<string>>();

		/// <summary>
		/// The shell delete marshals _SHFILEOPSTRUCT as a Unicode, sequential class passed in and
		/// out. The return value is the shell's status code, which is zero on success.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "SHFileOperation", CharSet = CharSet.Unicode, SetLastError = true)]
		static extern int SHFileOperation([In][Out] _SHFILEOPSTRUCT p);

		/// <summary>
		/// Installs the TLS protocol set and the certificate callback on ServicePointManager before
		/// any member of this class is used. Because these settings are process-wide, every later
		/// request that relies on ServicePointManager sees them.
		/// </summary>
		static FileService()
		{
			InitServerCertificateValidation();
		}

		/// <summary>
		/// 删除文件夹到回收站
		/// </summary>
		/// <param name="path"></param>
		/// <returns>成功，返回0；取消删除，返回1</returns>
		public static int DeleteToRecycle(string path)
		{

			_SHFILEOPSTRUCT op = new _SHFILEOPSTRUCT();
			op.wFunc = FO_DELETE;
			// pFrom is a list of paths that must end in a double null. Marshaling appends one
			// terminator and the explicit '\0' supplies the second, so only this one path is
			// taken.
			op.pFrom = path + '\0';//因为它是以‘\0’结尾的
			op.pTo = null;
			// FOF_ALLOWUNDO sends the item to the Recycle Bin instead of erasing it.
			// FOF_NOCONFIRMATION suppresses the shell prompt, so the call never waits on the user.
			op.fFlags = FOF_ALLOWUNDO | FOF_NOCONFIRMATION;
			return SHFileOperation(op);
		}

		#region 文件服务

		/// <summary>
		/// 下载完成事件
		/// </summary>
		public event EventHandler<DownloadProgressEventArgs> DownloadProgressChanged;

		/// <summary>
		/// 上传完成事件
		/// </summary>
		public event EventHandler<UploadProgressEventArgs> UploadProgressChanged;

		/// <summary>
		/// 当前的文件索引
		/// </summary>
		int DirFilePartIndex = 0;
		/// <summary>
		/// 上传下载进度的次数
		/// </summary>
		int DirFilePartCount = 0;
		/// <summary>
		/// 当前文件ID
		/// </summary>
		int DirFileID = 0;
		/// <summary>
		/// DirFileID and DirFileVersion record the project file and version being rebuilt by
		/// DownloadCadProjectFile. That method zeroes both at entry and sets them only once a
		/// download plan exists.
		/// </summary>
		int DirFileVersion = 0;

		/// <summary>
		/// 当前上传文件的ID
		/// </summary>
		int arch_id = 0;

		/// <summary>
		/// Base64 MD5 of the last file passed to Upload. It is reused for the id lookup, the FILES
		/// record and the post-upload check, and UploadCadProjectFile hands it back as
		/// fileabstract.
		/// </summary>
		string DirFileMD5 = null;

		/// <summary>
		/// RollBackVersionSuccess switches UpdateFileBackOnDownloadError into server rollback mode,
		/// and RollBackUpdateOk reports that the rollback went through. RollBackReupload is raised
		/// while RollBackAndUploadFile re-uploads. RollBackAndUploadFile is the method that sets
		/// the first flag and reads the second.
		/// </summary>
		bool RollBackVersionSuccess = false;
		bool RollBackUpdateOk = false;
		bool RollBackReupload = false;

		/// <summary>
		/// Snapshot number of the row whose download failed during a rollback.
		/// RollBackAndUploadFile treats zero as no snapshot copy and restarts the version at zero.
		/// </summary>
		int snapshotNo = 0;

		const int DirDeleteFileCount = 3;

		/// <summary>
		/// 不出现确认对话框
		/// </summary>
		const ushort FOF_NOCONFIRMATION = 0x10;
		/// <summary>
		/// 将文件移到回收站
		/// </summary>
		const ushort FOF_ALLOWUNDO = 0x40;
		/// <summary>
		/// 删除操作
		/// </summary>
		const uint FO_DELETE = 3;

		bool b_BackgroundDownload;
		bool b_BackgroundUpload;
		/// <summary>
		/// queueFilePath, queueGroupName and queueCreateTime are passed to FrmUploadQueue only when
		/// a transfer is enqueued. An empty QueueFilePath makes the queued entry use the transfer's
		/// own path.
		/// </summary>
		string queueFilePath;
		string queueGroupName;
		DateTime queueCreateTime;

		/// <summary>
		/// 后台上传文件的标记
		/// </summary>
		bool b_QueueUpload;

		/// <summary>
		/// 后台下载文件标记
		/// </summary>
		bool b_QueueDownload;

		/// <summary>
		/// Read only through CallWebClientAsync, which ignores this flag while a queued transfer
		/// runs.
		/// </summary>
		bool c_CallWebClientAsync;
		bool fullUploadDwg;
		string overriteAffixid;
		/// <summary>
		/// Feeds the default server folder BIM\&lt;proj_id&gt; in Upload. UploadCadProjectFile
		/// overwrites it with its own proj_id argument, and the value then stays on the instance
		/// for later uploads.
		/// </summary>
		string _proj_id;

		/// <summary>
		/// 是否全量上传dwg文件
		/// </summary>
		public bool FullUploadDwg
		{
			get { return fullUploadDwg; }
			set { fullUploadDwg = value; }
		}

		/// <summary>
		/// 覆盖上传时使用的文件ID
		/// </summary>
		public string OverriteAffixid
		{
			get { return overriteAffixid; }
			set { overriteAffixid = value; }
		}

		public string proj_id
		{
			get { return _proj_id; }
			set { _proj_id = value; }
		}

		internal static bool FileQueueDisabled
		{
			// Because this returns false, BackgroundUpload and BackgroundDownload simply return
			// their stored flags.
			get { return false; }
		}

		/// <summary>
		/// 后台上传
		/// </summary>
		public bool BackgroundUpload
		{
			get
			{
				if (FileQueueDisabled)
				{
					return false;
				}
				return b_BackgroundUpload;
			}
			set { b_BackgroundUpload = value; }
		}

		/// <summary>
		/// 后台下载
		/// </summary>
		public bool BackgroundDownload
		{
			get
			{
				if (FileQueueDisabled)
				{
					return false;
				}
				return b_BackgroundDownload;
			}
			set { b_BackgroundDownload = value; }
		}

		public string QueueGroupName
		{
			get { return queueGroupName; }
			set { queueGroupName = value; }
		}

		public DateTime QueueCreateTime
		{
			get { return queueCreateTime; }
			set { queueCreateTime = value; }
		}

		public string QueueFilePath
		{
			get { return queueFilePath; }
			set { queueFilePath = value; }
		}

		/// <summary>
		/// 获取或设置上传返回进度的次数
		/// </summary>
		public int UploadStep
		{
			get
			{
				// Background uploads report -2 as the number of progress steps; foreground uploads
				// report 100.
				return BackgroundUpload ? -2 : 100;
			}
		}

		/// <summary>
		/// 获取或设置下载返回进度的次数
		/// </summary>
		public int DownloadStep
		{
			get
			{
				return BackgroundDownload ? -2 : 100;

			}
		}

		public bool IsQueueing
		{
			// True only while QueueUpload or QueueDownload runs. It silences both progress events
			// and forces CallWebClientAsync to false, so queued transfers run synchronously on the
			// calling thread.
			get { return b_QueueUpload || b_QueueDownload; }
		}

		/// <summary>
		/// 是否使用异步上传下载
		/// </summary>
		public bool CallWebClientAsync
		{
			get
			{
				if (IsQueueing)
				{
					return false;
				}
				return c_CallWebClientAsync;
			}
			set { c_CallWebClientAsync = value; }

		}

		public QueueMethod QueueMethod { get; set; }

		/// <summary>
		/// 清除缓存
		/// </summary>
		public static void ClearCache()
		{
			// Holding CacheLocker keeps the clear from interleaving with a lookup that is filling
			// either dictionary.
			lock (CacheLocker)
			{
				s_prjTableCache.Clear();
				s_url_ext_Cache.Clear();
			}
		}

		/// <summary>
		/// 获取文件服务器的URL
		/// </summary>
		internal static string FileServiceUrl
		{
			get
			{
				// The central endpoint, used whenever no project file server URL is available. It
				// is built from WebService.Url on every read, so it follows any change to that
				// URL.
				return WebService.Url + "/FileService.asmx";
			}
		}
		#region Directory unit

		#region File unit
		/// <summary>
		/// 创建目录
		/// </summary>
		public static void CreateDirectory(string strDirectory)
		{
			// An empty path or an existing directory ends the call. If the existence check itself
			// throws, the code falls through and tries to build the path piece by piece.
			try
			{
				if (string.IsNullOrEmpty(strDirectory) || Directory.Exists(strDirectory))
					return;
			}
			catch
			{
				//不处理直接进行创建目录操作
			}

			// The path is split on both separators and rebuilt one segment at a time. For
			// D:\Work\A, the first segment yields D:\, which is never created; D:\Work and then
			// D:\Work\A are each created if missing.
			string[] directorysName = strDirectory.Split('\\', '/');
			string directoryName = null;
			string dir = null;
			foreach (string directorynamepart in directorysName)
			{
				directoryName = directorynamepart.Trim();
				if (string.IsNullOrEmpty(directoryName))
				{
					continue;
				}
				if (dir == null)
				{
					// The first segment gets a trailing backslash so that a drive such as C:
					// becomes the root C:\ rather than a relative path. A leading '/' in the input
					// is kept.
					dir = (strDirectory.StartsWith("/") ? "/" : "") + directoryName + @"\";

					// In share-disk mode, the first segment is prefixed with a fixed share host
					// unless the input already contains it. Later segments are then combined onto
					// that share.
					if (BIMHelper.IsShareDiskMode2 && !strDirectory.Contains(@"\\192.168.0.10\"))
					{
						dir = @"\\192.168.0.10\" + dir.TrimStart('\\');
					}
				}
				else
				{
					// Segments that BIMConfig.IsShareDiskNetPart flags as part of the share are
					// combined into the path but not created. Creation is left to the deeper
					// segments.
					dir = Path.Combine(dir, directoryName);

					//添加共享磁盘目录权限的判断
					if (BIMConfig.IsShareDiskNetPart(dir))
					{
						continue;
					}

					if (!Directory.Exists(dir))
					{
						Directory.CreateDirectory(dir);
					}
				}
			}
		}
		#endregion

		#endregion

		#region 转移stream
		/// <summary>
		/// 读取文件到流
		/// </summary>
		/// <param name="srcFilepath"></param>
		/// <param name="destStream"></param>
		public static void ReadTo(String srcFilepath, Stream destStream)
		{
			// This File.Open overload shares nothing, so the call fails if another handle has the
			// file open. Read-write access also makes a read-only file throw. The source stream is
			// closed after copying.
			using (Stream srcStream = File.Open(srcFilepath, FileMode.Open, FileAccess.ReadWrite))
			{
				ReadTo(srcStream, destStream);
			}
		}
		/// <summary>
		/// 把流写到文件中
		/// </summary>
		/// <param name="srcStream"></param>
		/// <param name="destFilepath"></param>
		public static void ReadTo(Stream srcStream, String destFilepath)
		{
			// FileMode.Create truncates an existing destination before the copy, so a failed read
			// leaves the file partial or empty.
			using (Stream destStream = File.Open(destFilepath, FileMode.Create, FileAccess.ReadWrite))
			{
				ReadTo(srcStream, destStream);
			}
		}
		/// <summary>
		/// 转移多个文件到流中，采用分包方式
		/// </summary>
		/// <param name="srcFilepath"></param>
		/// <param name="destStream"></param>
		public static void ReadTo(Stream srcStream, Stream destStream)
		{
			int length = 0;
			// Copies in 10 KB pieces until Read returns zero. Only the bytes actually read are
			// written, so a short final read of 3,000 bytes writes exactly 3,000. Neither stream
			// is flushed, closed or rewound here.
			byte[] buffer = new byte[1024 * 10];
			do
			{
				length = srcStream.Read(buffer, 0, buffer.Length);
				if (length > 0)
				{
					destStream.Write(buffer, 0, length);
				}
			} while (length > 0);
		}
		#endregion

		/// <summary>
		/// Picks one URL from the list built by GetFileServerUrls. A null or empty list gives null.
		/// One entry, or net type 0, gives the first entry. Net type 1 with two or more entries
		/// gives index 1. Any other net type gives the first entry. A null result makes callers
		/// fall back to the central service or skip the transfer.
		/// </summary>
		static string GetFileServerUrlEncoding(List<string> url_ext)
		{
			string url = null;//列表中的第一个作为默认的列表地址
			if (url_ext == null || url_ext.Count == 0)
			{
				return null;
			}
			if (url_ext.Count == 1 || WebService.s_NetType == 0)
			{
				url = url_ext[0];
			}
			else if (url_ext.Count > 1)
			{
				if (WebService.s_NetType == 1)
				{
					url = url_ext[1];
				}
				else
				{
					url = url_ext[0];
				}
			}

			return url;
		}

		/// <summary>
		/// 下载文件
		/// </summary>
		/// <param name="affixid"></param>
		/// <param name="destFilePath"></param>
		/// <returns></returns>
		public bool Download(string affixid, string destFilePath)
		{
			// Passing null for the name, extension and server path makes the worker look all three
			// up from the affix id before downloading.
			return Download(affixid, null, null, destFilePath, null);
		}
		#region queue download
		/// <summary>
		/// 后台下载文件
		/// </summary>
		/// <param name="ps2"></param>
		/// <returns></returns>
		internal bool QueueDownload(Dictionary<string, object> ps2)
		{
			try
			{
				// Setting b_QueueDownload makes IsQueueing true, which silences progress and
				// forces a synchronous transfer. Clearing BackgroundDownload makes the calls below
				// run now instead of enqueuing the same request again. The finally block clears
				// only the queue flag, so BackgroundDownload stays false on this instance
				// afterwards.
				b_QueueDownload = true;
				BackgroundDownload = false;
				// GetInt returns -1 when the key is absent, so entries without prjfiletype take
				// the plain affix-id paths below.
				int prjfiletype = GetInt(ps2, "prjfiletype");
				if (prjfiletype > 0)
				{
					BIMDesignPanel bdp = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance;
					int versionNo = GetInt(ps2, "versionNo");
					int downloadFlag = GetInt(ps2, "downloadFlag");
					string dwgFilePath = GetString(ps2, "dwgFilePath");
					bool ok1 = DownloadCadProjectFile(prjfiletype, versionNo,
								dwgFilePath, downloadFlag, GetInt(ps2, "ignore_disabled_version") == 1);

					if (ok1 && bdp != null)
					{
						// The tree refresh is marshalled to the panel's UI thread with BeginInvoke
						// and is not awaited. Only files under the panel's project directory are
						// refreshed, and any failure is only logged.
						bdp.BeginInvoke((MethodInvoker)delegate ()
						{
							try
							{
								if (dwgFilePath.StartsWith(bdp.PrjNameDirectory, StringComparison.OrdinalIgnoreCase))
								{
									bdp.ReflashFileNode(dwgFilePath);
								}
							}
							catch (Exception ex)
							{
								Log.Write(ex);
							}
						});
					}

					return ok1;
				}
				else
				{
					// Method 1 marks an entry stored by the ext_ps Download overload. The known
					// keys are removed so that whatever remains is passed on as the extra
					// parameters.
					if (ps2.ContainsKey("Method") && ps2["Method"].ToString() == "1")
					{
						string affixid = GetString(ps2, "affixid");
						string saveFilePath = GetString(ps2, "saveFilePath");

						ps2.Remove("affixid");
						ps2.Remove("saveFilePath");
						ps2.Remove("Method");
						return Download(affixid, saveFilePath, ps2);
					}

					// Otherwise the keys read here are the ones the five-argument Download wrote
					// when it enqueued the entry.
					return Download(GetString(ps2, "affixid"), GetString(ps2, "c_norName"), GetString(ps2, "fileExt"), GetString(ps2, "saveFilePath"), GetString(ps2, "sys_filepath"));

				}

			}
			finally
			{
				b_QueueDownload = false;
			}
		}

		private bool Download(string affixid, string c_norName, string fileExt, string destFilePath, string sys_filepath)
		{

			// In background mode only the parameters are queued and true is returned at once. Here
			// true means "queued", not "downloaded".
			if (BackgroundDownload)
			{
				//后台执行
				Dictionary<string, object> ps2 = new Dictionary<string, object>();
				ps2["affixid"] = affixid;
				ps2["c_norName"] = c_norName;
				ps2["fileExt"] = fileExt;
				ps2["saveFilePath"] = destFilePath; ;
				ps2["sys_filepath"] = sys_filepath;

				string fileSavePath = string.IsNullOrEmpty(QueueFilePath) ? destFilePath : QueueFilePath;
				FrmUploadQueue.AddDownloadFile(QueueGroupName, QueueCreateTime, fileSavePath, ps2);
				return true;

			}
			else
			{
				return Download(affixid, c_norName, fileExt, destFilePath, false, sys_filepath);
			}
		}
		#endregion

		/// <summary>
		/// Fallback match used after an MD5 mismatch. With BIM file encryption on, equal server and
		/// local sizes count as a match; otherwise the result is always false. The abstract and
		/// path arguments are not consulted.
		/// </summary>
		private bool checkFileEquals(System.IO.FileInfo fi, string serverFileComputeFileAbstract, long serverFileSize, string srcFilePath)
		{
			if (BIMConfig.BIMFileEncrypted)
			{
				return serverFileSize == fi.Length;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 下载文件
		/// </summary>
		/// <param name="affixid"></param>
		/// <param name="destFilePath"></param>
		/// <param name="ignoreUrl_ext"></param>
		/// <returns></returns>
		bool Download(string affixid, string c_norName, string fileExt, string destFilePath, bool ignoreUrl_ext, string sys_filepath)
		{
			try
			{
				bool ok = true;

				Exception error = null;
				// The file server is resolved for this specific affix id, which bypasses the
				// per-project cache and asks the server each time project file servers are
				// enabled. An empty URL list means only the central service is available.
				int fileserver = GetFileServerID(affixid);
				List<string> url_ext = GetFileServerUrls(fileserver);
				CreateDirectory(Path.GetDirectoryName(destFilePath));
				// If the name, extension or server path is missing, all three are fetched again
				// through GetSysFileName, replacing the values that were passed in.
				if (string.IsNullOrEmpty(c_norName) || string.IsNullOrEmpty(fileExt) || string.IsNullOrEmpty(sys_filepath))
				{ //参数不正确的重新自动获取 
					c_norName = GetSysFileName(affixid, out fileExt, out sys_filepath);
				}
				//
				string extension = Path.GetExtension(c_norName);
				#region download

				// The server size is read before the transfer. It feeds the progress percentages
				// and, with encryption on, the size comparison in checkFileEquals.
				long fileSize = GetServerFileSize(url_ext, affixid, extension, fileExt);

				// The central route is taken when the caller forces it or when no file server URL
				// exists. It identifies the file by the bare affix id.
				if (ignoreUrl_ext || (url_ext.Count == 0))
				{
					using (EZWebClient webClient = new EZWebClient())
					{
						Dictionary<string, object> ps2 = new Dictionary<string, object>();
						ps2["affixid"] = affixid;
						WebService.SetWebClientHeader(webClient, "Download", ps2, true);

						DownloadFileEncoding(webClient, FileServiceUrl, fileSize, destFilePath);
					}
				}
				else
				{
					using (EZWebClient webClient = new EZWebClient())
					{
						Dictionary<string, object> ps2 = new Dictionary<string, object>();
						// The file-server route names the stored file as the affix id plus the
						// original extension. The server folder is sent URL-encoded through
						// URLEncodeFileName.
						ps2["IsCADFile"] = 1;
						ps2["affixid"] = affixid + extension;
						ps2["sys_filepath"] = URLEncodeFileName(fileExt);
						WebService.SetWebClientHeader(webClient, "Download2", ps2, false);
						//
						string url = GetFileServerUrlEncoding(url_ext);
						// A failure here is only logged. If the result file is then missing or
						// empty, one retry goes through the central route. That recursion cannot
						// repeat, because ignoreUrl_ext is true on the retry.
						try
						{
							if (!string.IsNullOrEmpty(url))
							{
								DownloadFileEncoding(webClient, url, fileSize, destFilePath);
							}
						}
						catch (Exception ex)
						{
							error = ex;
							Log.Write2(url);
							Log.Write(ex);
						}

						FileInfo fi = new FileInfo(destFilePath);
						if (!fi.Exists || fi.Length <= 0)
						{
							if (fi.Exists)
							{
								fi.Delete();
							}
							ok = Download(affixid, c_norName, fileExt, destFilePath, true, sys_filepath);
						}
					}
				}
				FileInfo fileInfo = new FileInfo(destFilePath);
				if (fileInfo.Exists)
				{
					// A zero-length result counts as a failed download. The file is deleted, and
					// an error is raised unless a transfer error was already captured.
					if (fileInfo.Length == 0)
					{
						ok = false;
						Log.Write2("文件大小异常");
						fileInfo.Delete();
						if (error == null)
						{
							error = new Exception("文件下载失败!");
						}
					}
					else
					{
						if (ok)
						{
							// The local Base64 MD5 must equal the server's abstract. If it does
							// not, checkFileEquals may still accept the file by size, and only an
							// accepted file discards any captured transfer error.
							string fileAbstract = ComputeFileAbstract(destFilePath);
							string serverFileComputeFileAbstract = GetFileComputeFileAbstract(url_ext, affixid, extension, fileExt);

							if (string.Equals(fileAbstract, serverFileComputeFileAbstract) || checkFileEquals(fileInfo, fileAbstract, fileSize, affixid))
							{
								ok = true;
							}
							else
							{
								error = new Exception("文件验证失败!");
								ok = false;
							}

							if (ok)
							{
								error = null;//文件验证成功，不抛出异常
							}
						}
					}
				}
				else
				{
					Log.Write2("文件大小不正确!");
				}

				// Any recorded error is thrown into the catch below, which turns it into
				// ErrorString and a false result. Callers therefore never see the exception
				// itself.
				if (error != null)
				{
					throw error;
				}

				return ok;
				#endregion
			}
			catch (Exception exc)
			{
				affixid = null;
				ErrorString = exc.Message;
				Log.Write(exc);
				return false;
			}
		}

		private void UpdateDownloadProgress(WebClient webClient, long receivedLength, long fileSize)
		{
			if (IsQueueing)
			{
				return;
			}
			// During a multi-part rebuild, the percentage follows the part index instead of bytes,
			// and both sizes are reported as -1. For example, part index 1 of 4 gives (1 + 1) / 4
			// * 100 = 50. A single file reports bytes, so 512 of 2,048 gives 25.
			int progressPercentage = 1;
			if (DirFilePartCount > 1)
			{
				//多个文件分段下载时，按当前文件的索引计算进度
				fileSize = -1;
				receivedLength = -1;
				progressPercentage = (int)((float)(DirFilePartIndex + 1) / (float)DirFilePartCount * 100f);
			}
			else
			{
				progressPercentage = (int)((float)receivedLength / (float)fileSize * 100f);
			}

			DownloadProgressEventArgs e = new DownloadProgressEventArgs(receivedLength, fileSize, progressPercentage);

			// Exceptions thrown by subscribers are logged and swallowed, so a failing progress
			// handler cannot abort the transfer.
			try
			{
				if (DownloadProgressChanged != null)
				{
					DownloadProgressChanged(webClient, e);
				}
			}
			catch (Exception exc)
			{
				Log.Write(exc);
			}


		}

		private void DownloadFileAsync(EZWebClient webClient, string url, long fileSize, string saveFilePath)
		{
			Exception error = null;

			// Runs the event-based download but blocks the caller on an AutoResetEvent until
			// DownloadFileCompleted fires, then rethrows its error on the calling thread. The
			// download is started from a pool thread. If starting throws, that thread records the
			// error and releases the wait itself; otherwise the wait would never end.
			using (AutoResetEvent autoResetEvent = new AutoResetEvent(false))
			{
				webClient.DownloadProgressChanged += delegate (object s, DownloadProgressChangedEventArgs e)
				{
					UpdateDownloadProgress(webClient, e.BytesReceived, fileSize);
				};

				webClient.DownloadFileCompleted += delegate (object s, AsyncCompletedEventArgs e)
				{
					error = e.Error;
					autoResetEvent.Set();
				};

				ThreadPool.QueueUserWorkItem(delegate (object state)
				   {
					   try
					   {
						   webClient.DownloadFileAsync(new Uri(url), saveFilePath);
					   }
					   catch (Exception ex)
					   {
						   error = ex;
						   autoResetEvent.Set();
					   }
				   });
				autoResetEvent.WaitOne();
				if (error != null)
				{
					throw error;
				}

			}
		}
		private void DownloadFileSync(EZWebClient webClient, string url, long fileSize, string saveFilePath, bool use_thread)
		{
			bool downloadComplated = false;
			try
			{
				// With use_thread, a pool thread polls the growing file's length about every 10 ms
				// to raise progress while the blocking DownloadFile runs, then sends one final
				// update. The finally block sets downloadComplated even when the download throws,
				// and that flag is what ends the poller.
				if (use_thread)
				{
					ThreadPool.QueueUserWorkItem(delegate (object state)
					{
						while (!downloadComplated)
						{
							FileInfo fi = new FileInfo(saveFilePath);
							if (fi.Exists)
							{
								UpdateDownloadProgress(webClient, fi.Length, fileSize);
								Thread.Sleep(10);
							}
						}

						FileInfo fi1 = new FileInfo(saveFilePath);
						if (fi1.Exists)
						{
							UpdateDownloadProgress(webClient, fi1.Length, fileSize);
						}

					});
				}
				webClient.DownloadFile(new Uri(url), saveFilePath);
			}
			finally
			{
				downloadComplated = true;
			}
		}
		private void DownloadFileEncoding(EZWebClient webClient, string url, long fileSize, string saveFilePath)
		{
			// call_async is true only for one fixed organization id, compared case-insensitively.
			bool call_async = string.Equals(WebService.s_Orguid, @"153cf46e-c578-4e7d-a770-4a585518c7c0", StringComparison.OrdinalIgnoreCase);
			// Without async mode, the download blocks, and for that organization a queued transfer
			// then pauses two seconds. With async mode, that organization and the Netipc
			// connection point get the blocking download plus a polling progress thread; all other
			// cases get the event-based DownloadFileAsync.
			if (!CallWebClientAsync)
			{
				DownloadFileSync(webClient, url, fileSize, saveFilePath, false);
				//队列上传的时候 不需要延迟操作，这样会导致线程阻塞
				if (call_async && IsQueueing)
				{
					Thread.Sleep(2000);
				}
			}
			else
			{
				if (call_async || EZWebClient.s_ConnecPoint == EZWebClient.ConnecPoint.Netipc)
				{
					DownloadFileSync(webClient, url, fileSize, saveFilePath, true);
				}
				else
				{
					DownloadFileAsync(webClient, url, fileSize, saveFilePath);
				}
			}
		}

		public static string CheckAndCopyTempFile(string srcFilePath, out bool is_tempFile)
		{
			is_tempFile = false;
			// Only an existing DWG or DWT file that is open in CAD is copied, overwriting any
			// same-named file in the system temp folder. The caller gets the copy's path with
			// is_tempFile set and must delete the copy itself, as UploadFile and
			// ComputeFileAbstract do. Any other path is returned unchanged.
			if (File.Exists(srcFilePath) &&
				 (DwgHelper.IsDWGFile(srcFilePath) || DwgHelper.IsDWTFile(srcFilePath)) &&
				 CadUtility.IsDocumentOpen(srcFilePath))
			{
				is_tempFile = true;
				//当前文件已经打开，则以副本文件进行上传

				string srcFilePath2 = Path.Combine(Path.GetTempPath(), Path.GetFileName(srcFilePath));
				CopyFile(srcFilePath, srcFilePath2, true);
				srcFilePath = srcFilePath2;
			}
			return srcFilePath;
		}


		private void UpdateUploadProgress(EZWebClient webClient, UploadProgressChangedEventArgs e)
		{
			//上传进度事件
			if (IsQueueing)
			{
				return;
			}
			// Percentage from the WebClient byte counts: 3 MB of 12 MB sent gives 25.
			int progressPercentage = (int)((e.BytesSent / (float)e.TotalBytesToSend) * 100);
			UploadProgressEventArgs e2 = new UploadProgressEventArgs(e.BytesSent, e.TotalBytesToSend, progressPercentage);

			try
			{
				if (UploadProgressChanged != null)
				{
					UploadProgressChanged(webClient, e2);
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}
		}

		private void UpdateUploadProgress(EZWebClient webClient, long sentLength, FileInfo fi)
		{
			if (IsQueueing)
			{
				return;
			}
			long filesize = fi.Length;
			// Percentage of the local file length. Chunked uploads call this before each chunk is
			// sent, so the first 30 MB chunk of a 70 MB file reports 42.
			int progressPercentage = (int)((sentLength / (float)filesize) * 100);
			UploadProgressEventArgs e2 = new UploadProgressEventArgs(sentLength, filesize, progressPercentage);

			try
			{
				if (UploadProgressChanged != null)
				{
					UploadProgressChanged(webClient, e2);
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}
		}
									 
		/// <summary>
		/// 上传文件
		/// </summary>
		/// <param name="url"></param>
		/// <param name="webClient"></param>
		/// <param name="srcFilePath"></param>
		/// <returns></returns>
		private Dictionary<string, object> UploadFile(string url, bool useWrite, EZWebClient webClient, string srcFilePath)
		{
			string rst = null;
			Dictionary<string, object> dic = null;
			// The open-in-CAD check may substitute a temporary copy. Every read below uses
			// srcFilePath2, and the finally block deletes that copy.
			string srcFilePath2 = CheckAndCopyTempFile(srcFilePath, out bool is_tempFile);

			try
			{
				FileInfo fi = new FileInfo(srcFilePath2);
				// Files larger than 30 MB go out in 30 MB chunks, each as its own POST on a fresh
				// client. Each carries my-filename (a new GUID plus the extension), my-file-seed
				// (the chunk index), my-file-count, and headers copied from the caller's client.
				// For a 70 MB file, 70 / 30 = 2 with 10 MB left over, so the count is 3 and the
				// last chunk is sent as a 10 MB array.
				int bufferCount = 1024 * 1024 * 30;

				if (fi.Length > bufferCount)
				{
					byte[] buffer2 = new byte[bufferCount];
					int startPos = 0;
					string filename = System.Guid.NewGuid().ToString() + Path.GetExtension(srcFilePath2);
					int fileContentCount = (((fi.Length % bufferCount) == 0 ? 0 : 1) + (int)(fi.Length / bufferCount));
					using (FileStream fs = File.Open(srcFilePath2, FileMode.Open, FileAccess.Read))
					{
						for (int i = 0; i < fileContentCount; i++)
						{
							using (EZWebClient webClient2 = new EZWebClient())
							{
								webClient2.Headers["my-filename"] = filename;
								webClient2.Headers["my-file-seed"] = i.ToString();
								webClient2.Headers["my-file-count"] = fileContentCount.ToString();

								WebService.SetWebHeaders(webClient2.Headers, webClient.Headers);
								byte[] retbyte = null;
								int readCount = fs.Read(buffer2, 0, buffer2.Length);
								startPos += readCount;
								UpdateUploadProgress(webClient, startPos, fi);
								if (readCount < buffer2.Length)
								{
									byte[] bufferP = new byte[readCount];
									for (int k = 0; k < readCount; k++)
									{
										bufferP[k] = buffer2[k];
									}
									retbyte = webClient2.UploadData(url, bufferP);
								}
								else
								{
									retbyte = webClient2.UploadData(url, buffer2);
								}
								// Only the last non-empty reply is kept, so the JSON check below
								// sees the server's answer to the final chunk.
								if (retbyte != null && retbyte.Length > 0)
								{
									rst = Encoding.UTF8.GetString(retbyte);
								}
							}
						}
					}

					//
				}
				else
				{
					byte[] retbyte = null;

					// With useWrite, the file is streamed through OpenWrite in 512 KB pieces. The
					// 30 MB bound cannot cut it short, because this branch only handles files of
					// at most 30 MB. No reply body is read in this mode, so rst stays null and the
					// method returns null.
					if (useWrite)
					{
						using (FileStream fs = File.Open(srcFilePath2, FileMode.Open, FileAccess.Read))
						{
							using (Stream rp = webClient.OpenWrite(url))
							{
								int startPos = 0;
								byte[] buffer2 = new byte[1024 * 512];
								while (startPos < bufferCount)
								{
									int readCount = fs.Read(buffer2, 0, buffer2.Length);
									if (readCount > 0)
									{
										rp.Write(buffer2, 0, readCount);
										startPos = startPos + readCount;
										UpdateUploadProgress(webClient, startPos, fi);
									}
									else
									{
										break;
									}
								}

							}
						}
					}
					else
					{
						// Without async mode, or on the Netipc connection point, UploadFile
						// blocks. Otherwise the event-based upload starts from a pool thread while
						// the caller waits on the AutoResetEvent, and the result or error comes
						// back through captured locals.
						if (!CallWebClientAsync || EZWebClient.s_ConnecPoint == EZWebClient.ConnecPoint.Netipc)
						{
							retbyte = webClient.UploadFile(new Uri(url), srcFilePath2);
						}
						else
						{
							Exception error = null;

							using (AutoResetEvent autoResetEvent = new AutoResetEvent(false))
							{
								webClient.UploadProgressChanged += delegate (object s, UploadProgressChangedEventArgs e)
								{
									UpdateUploadProgress(webClient, e);
								};

								webClient.UploadFileCompleted += delegate (object s, UploadFileCompletedEventArgs e)
								{
									error = e.Error;
									if (error == null)
									{
										retbyte = e.Result;
									}
									autoResetEvent.Set();
								};

								ThreadPool.QueueUserWorkItem(delegate (object state)
								{
									try
									{
										webClient.UploadFileAsync(new Uri(url), srcFilePath2);
									}
									catch (Exception ex)
									{
										error = ex;
										autoResetEvent.Set();
									}
								});

								autoResetEvent.WaitOne();
								if (error != null)
								{
									throw error;
								}

							}
						}
					}


					if (retbyte != null && retbyte.Length > 0)
					{
						rst = Encoding.UTF8.GetString(retbyte);
					}
				}

				//file服务返回统一格式数据
				if (!string.IsNullOrEmpty(rst) && rst.Contains("Result") && rst.Contains("IsMsg"))
				{
					// Replies containing both Result and IsMsg are parsed as the file service's
					// JSON envelope, and a false Result becomes an exception carrying Msg. Replies
					// without those words are accepted silently and leave dic null.
					dic = JsonUtil.DeserializeObject<Dictionary<string, object>>(rst);
					bool result = Convert.ToBoolean(dic["Result"]);
					if (!result)
					{
						string str = dic["Msg"] as string;
						throw new Exception(str);
					}
				}
			}
			finally
			{
				//移除临时文件
				try
				{
					// Cleanup failures are ignored so they never replace the upload's own
					// exception.
					if (is_tempFile && File.Exists(srcFilePath2))
					{
						DeleteFile(srcFilePath2);
					}
				}
				catch
				{
					//不做任何处理
				}

			}
			return dic;
		}
		/// <summary>
		/// 上传文件
		/// </summary>
		/// <param name="srcFilePath"></param>
		/// <param name="affixid"></param>
		/// <returns></returns>
		public bool Upload(string srcFilePath, ref string affixid)
		{
			// Each public Upload variant fills a different subset of the private worker's
			// arguments and leaves the rest null.
			return Upload(srcFilePath, null, null, null, null, null, null, null, ref affixid);
		}

		/// <summary>
		/// 上传文件
		/// </summary>
		/// <param name="srcFilePath"></param>
		/// <param name="basefullpath_dir"></param>
		/// <param name="affixid"></param>
		/// <returns></returns>
		public bool Upload(string srcFilePath, string basefullpath_dir, ref string affixid)
		{
			return Upload(srcFilePath, null, null, null, null, null, basefullpath_dir, null, ref affixid);
		}

		/// <summary>
		/// 上传文件
		/// </summary>
		/// <param name="srcFilePath"></param>
		/// <param name="sys_filepath"></param>
		/// <param name="affixid"></param>
		/// <returns></returns>
		public bool Upload3(string srcFilePath, string sys_filepath, ref string affixid)
		{
			return Upload(srcFilePath, null, null, null, null, null, null, sys_filepath, ref affixid);
		}

		/// <summary>
		/// 上传文件
		/// </summary>
		/// <param name="srcFilePath"></param>
		/// <param name="dataid"></param>
		/// <param name="pdataid"></param>
		/// <param name="pkeyValue"></param>
		/// <param name="affixid"></param>
		/// <returns></returns>
		public bool Upload2(string srcFilePath, string dataid, string pdataid, object pkeyValue, ref string affixid)
		{
			return Upload(srcFilePath, dataid, pdataid, pkeyValue, null, null, null, null, ref affixid);
		}

		/// <summary>
		/// 上传文件
		/// </summary>
		/// <param name="srcFilePath"></param>
		/// <param name="dataid"></param>
		/// <param name="fkField"></param>
		/// <param name="fkValue"></param>
		/// <param name="affixid"></param>
		/// <returns></returns>
		public bool Upload1(string srcFilePath, string dataid, string fkField, object fkValue, ref string affixid)
		{
			return Upload(srcFilePath, dataid, null, null, fkField, fkValue, null, null, ref affixid);
		}
		void uploadFileEncoding(List<string> url_ext, EZWebClient webClient, string srcFilePath)
		{
			// Uploads through the selected file server with useWrite, which streams the body and
			// reads no reply. An empty URL means nothing is sent and no error is raised. Failures
			// are logged with the URL and rethrown so that Upload can retry.
			string url = GetFileServerUrlEncoding(url_ext);
			try
			{
				if (!string.IsNullOrEmpty(url))
				{
					UploadFile(url, true, webClient, srcFilePath);
				}
			}
			catch (Exception ex)
			{
				Log.Write2(url);
				Log.Write(ex);
				throw ex;
			}
		}

		public static void RemoveFileListKey(Dictionary<string, object> ps)
		{
			if (ps != null && ps.ContainsKey("fileList"))
			{
				ps.Remove("fileList");
			}
		}
		internal static object GetObject(Dictionary<string, object> ps, string name)
		{
			// Keys are matched case-insensitively by scanning every key, so a stored AffixId is
			// found under affixid. If several keys differ only in case, the first one enumerated
			// wins. A missing key gives null.
			foreach (string key in ps.Keys)
			{
				if (string.Equals(key, name, StringComparison.OrdinalIgnoreCase))
				{
					return ps[key];
				}
			}
			return null;
		}
		internal static int GetInt(Dictionary<string, object> ps, string name)
		{
			object val = GetObject(ps, name);
			// A missing key gives -1. A present value goes through Convert.ToInt32, so non-numeric
			// text throws.
			return val == null ? -1 : Convert.ToInt32(val);
		}

		internal static string GetString(Dictionary<string, object> ps, string name)
		{
			object val = GetObject(ps, name);
			return val == null ? null : Convert.ToString(val);
		}
		internal bool QueueUpload(Dictionary<string, object> ps2)
		{
			try
			{
				// As in QueueDownload, the queue flag silences progress and forces a synchronous
				// transfer, and clearing BackgroundUpload makes the upload run now. prjfiletype is
				// kept in arch_id so Upload sends it as OrderID; both are reset in finally.
				b_QueueUpload = true;
				BackgroundUpload = false;
				arch_id = GetInt(ps2, "prjfiletype");
				string basefullpath_dir = GetString(ps2, "basefullpath_dir");
				string dataId = GetString(ps2, "dataId");
				string affixid = GetString(ps2, "affixid");
				string srcFilePath = GetString(ps2, "filepath");
				// Queued entries store the file path relative to FrmUploadQueue.QueueDirectory.
				srcFilePath = Path.Combine(FrmUploadQueue.QueueDirectory, srcFilePath);
				bool ok = Upload(srcFilePath, dataId, GetString(ps2, "pdataId"), GetObject(ps2, "pkeyValue"), GetString(ps2, "fkField"), GetObject(ps2, "fkValue"),
					basefullpath_dir, GetString(ps2, "sys_filepath"), ref affixid);
				return ok;
			}
			finally
			{
				arch_id = 0;
				b_QueueUpload = false;
			}
		}
		/// <summary>
		/// 保存文件
		/// </summary>
		/// <param name="srcFilePath"></param>
		/// <param name="dataId"></param>
		/// <param name="pdataId"></param>
		/// <param name="pkeyValue"></param>
		/// <param name="affixid"></param>
		/// <returns></returns>
		private bool Upload(string srcFilePath, string dataId, string pdataId, object pkeyValue, string fkField, object fkValue, string sys_ftppath, string sys_filepath, ref string affixid)
		{
			bool ok = false;
			try
			{

				string basefullpath_dir = sys_ftppath;
				FileInfo fi = new FileInfo(srcFilePath);
				// Null asks for the project's default file server, which GetFileServerID serves
				// from the per-project cache after the first lookup.
				int fileserver = GetFileServerID(null);
				List<string> url_ext = GetFileServerUrls(fileserver);
				// The MD5 is computed before anything is sent and kept in DirFileMD5 for the id
				// lookup, the FILES record and the final comparison. A missing or empty file gives
				// null.
				DirFileMD5 = ComputeFileAbstract(srcFilePath);

				//

				Dictionary<string, object> ps2 = new Dictionary<string, object>();
				if (string.IsNullOrEmpty(sys_filepath))
				{
					// Without an explicit server folder, files go under BIM\Default, or under
					// BIM\<proj_id> when proj_id is set; for example, project P100 gives BIM\P100.
					sys_filepath = string.IsNullOrEmpty(proj_id) ? "BIM\\Default" : Path.Combine("BIM", proj_id);
				}
				ps2["dataId"] = dataId;
				ps2["pdataId"] = pdataId;
				ps2["pkeyValue"] = pkeyValue;
				ps2["fkField"] = fkField;
				ps2["fkValue"] = fkValue;
				ps2["FileSize"] = fi.Length.ToString();
				ps2["SrcFileName"] = Path.GetFileName(srcFilePath);

				// arch_id is non-zero only inside QueueUpload and the public UploadCadProjectFile,
				// which both reset it in finally.
				if (arch_id > 0)
				{
					ps2["OrderID"] = arch_id;
				}
				if (!string.IsNullOrEmpty(basefullpath_dir))
				{
					ps2["basefullpath_dir"] = basefullpath_dir;
				}
				if (!string.IsNullOrEmpty(sys_filepath))
				{
					ps2["sys_filepath"] = sys_filepath;
				}


				#region upload file data
				//upload fileContent

				bool exists = false;

				// A pending OverriteAffixid wins and is consumed, so it applies to exactly one
				// upload. Otherwise the server is asked for an id already recorded for this name,
				// content hash, server and base path.
				if (!string.IsNullOrEmpty(OverriteAffixid))
				{
					affixid = OverriteAffixid;
					OverriteAffixid = null;
				}
				else
				{
					affixid = GetFileAbstractID(fi.Name, DirFileMD5, fileserver, basefullpath_dir);
				}

				// The existence probe runs only for direct uploads with a known id. Queued uploads
				// always transfer the content again.
				if (!b_QueueUpload && !string.IsNullOrEmpty(affixid))
				{
					exists = CheckFileExists(url_ext, affixid, fi.Extension, sys_filepath);
				}

				// The content is sent unless a direct upload found a known id whose file already
				// exists on the server. That case goes to the metadata-only branch at the end.
				if (!(!b_QueueUpload && !string.IsNullOrEmpty(affixid)) || !exists)
				{
					// A new GUID becomes the affix id when neither the override nor the lookup
					// produced one. It is written back through the ref parameter.
					if (string.IsNullOrEmpty(affixid))
					{
						affixid = Guid.NewGuid().ToString();
					}

					ps2["affixid"] = affixid;
					ps2["SrcFileName"] = Path.GetFileName(srcFilePath);
					RemoveFileListKey(ps2);

					// Background mode first registers the file record with post_file, then queues
					// the parameters with the source path and QueueMethod, and reports success
					// without sending any content. QueueMethod is cleared so it applies to one
					// queued upload only.
					if (this.BackgroundUpload)
					{
						ps2["FILES"] = GetFilesString(affixid, DirFileMD5, fileserver, fi, basefullpath_dir, true);
						AddPostedFileInfo(sys_filepath, ps2, out ErrorString);
						RemoveFileListKey(ps2);
						string fileSavePath = string.IsNullOrEmpty(QueueFilePath) ? srcFilePath : QueueFilePath;
						FrmUploadQueue.AddUploadFile(QueueGroupName, QueueCreateTime, fileSavePath, FrmUploadQueue.CreateFileParams(ps2, srcFilePath), QueueMethod);
						QueueMethod = null;

						ok = true;

					}
					else
					{
						if (b_QueueUpload)
						{
							ps2["b_QueueUpload"] = b_QueueUpload ? 1 : 0;
						}

						// With no file server URL, the file goes to the central service. If that
						// fails, one retry sends a copy placed in the system temp folder under the
						// same name. If the source already is that temp path, no retry is made and
						// ok stays false.
						if (url_ext.Count == 0)
						{
							string url = FileServiceUrl;
							using (EZWebClient webClient = new EZWebClient())
							{
								WebService.SetWebClientHeader(webClient, "UploadFile", ps2, true);

								try
								{
									UploadFile(url, false, webClient, srcFilePath);
									ok = true;
								}
								catch (Exception ex)
								{
									ok = false;
									Log.Write(ex);
									string srcFilePath2 = null;
									try
									{
										srcFilePath2 = Path.Combine(Path.GetTempPath(), Path.GetFileName(srcFilePath));
										if (!srcFilePath.Equals(srcFilePath2, StringComparison.OrdinalIgnoreCase))
										{
											CopyFile(srcFilePath, srcFilePath2);
											UploadFile(url, false, webClient, srcFilePath2);
											ok = true;
										}
									}
									finally
									{
										if (File.Exists(srcFilePath2))
										{
											DeleteFile(srcFilePath2);
										}
									}
								}
							}
						}
						else
						{
							// With a file server, the content goes through uploadFileEncoding,
							// with the same single retry from a temp copy; if no retry was
							// possible, the original error is thrown. The record is registered
							// with post_file only after a successful transfer, and post_file's
							// outcome becomes ok.
							string srcFilePath2 = null;
							using (EZWebClient webClient = new EZWebClient())
							{
								Exception error2 = null;

								Dictionary<string, object> ps22 = new Dictionary<string, object>();
								ps22["IsCADFile"] = 1;
								ps22["affixid"] = affixid + Path.GetExtension(srcFilePath);
								ps22["sys_filepath"] = URLEncodeFileName(sys_filepath);
								WebService.SetWebClientHeader(webClient, "Upload2", ps22, false);
								try
								{
									uploadFileEncoding(url_ext, webClient, srcFilePath);
									ok = true;
								}
								catch (Exception ex)
								{
									ok = false;
									error2 = ex;
									srcFilePath2 = Path.Combine(Path.GetTempPath(), Path.GetFileName(srcFilePath));
									if (!srcFilePath.Equals(srcFilePath2, StringComparison.OrdinalIgnoreCase))
									{
										CopyFile(srcFilePath, srcFilePath2);
										uploadFileEncoding(url_ext, webClient, srcFilePath2);
										ok = true;
									}
								}
								finally
								{
									if (File.Exists(srcFilePath2))
									{
										DeleteFile(srcFilePath2);
									}
								}

								//上传upload
								if (ok)
								{
									ps2["FILES"] = GetFilesString(affixid, DirFileMD5, fileserver, fi, basefullpath_dir, false);

									ok = AddPostedFileInfo(sys_filepath, ps2, out ErrorString);
									RemoveFileListKey(ps2);
								}
								else
								{
									throw error2;
								}
							}
						}
						#region upload over
						// The server's abstract for the stored file must match the local MD5, or
						// the sizes must match when encryption is on. Otherwise the upload throws,
						// and the catch below reports failure with an empty affix id.
						if (ok)
						{
							//上传后校验文件是否完整
							string fileAbstract = DirFileMD5;
							//判断计算到的文件摘要和服务端保存的摘要是一致的，这才置ok=true
							string serverFileComputeFileAbstract = GetFileComputeFileAbstract(url_ext, affixid, fi.Extension, sys_filepath);
							long serverFileSize = BIMConfig.BIMFileEncrypted ?
												GetServerFileSize(url_ext, affixid, fi.Extension, sys_filepath) : 0;
							if (string.Equals(serverFileComputeFileAbstract, fileAbstract) ||
								checkFileEquals(fi, fileAbstract, serverFileSize, affixid))
							{
								ok = true;
							}
							else
							{
								ok = false;
								throw new Exception("文件上传校验失败");
							}
						}
						#endregion
					}
				}
				else
				{
					//文件已经存在，直接赋值本地的fileid 避免数据服务中重新上传                   

					if (url_ext.Count == 0)
					{
						// An existing file is only registered. The central service gets the id as
						// Fileid, while the file-server route gets the same FILES record a fresh
						// upload would.
						ps2["Fileid"] = affixid;
					}
					else
					{
						ps2["FILES"] = GetFilesString(affixid, DirFileMD5, fileserver, fi, basefullpath_dir, false);
					}

					ps2["SrcFileName"] = fi.Name;
					ok = AddPostedFileInfo(sys_filepath, ps2, out ErrorString);

					RemoveFileListKey(ps2);
				}
				#endregion
			}
			catch (Exception exc)
			{
				// Any failure clears affixid to an empty string, so callers must check the return
				// value before using it.
				affixid = string.Empty;
				ErrorString = exc.Message;
				Log.Write(exc);
				ok = false;
			}
			return ok;
		}

		/// <summary>
		/// 获取文件指定版本的文件ID
		/// </summary>
		/// <param name="archinfoid"></param>
		/// <param name="versionNo"></param>
		/// <returns></returns>
		private string GetFileAffixid(int archinfoid, int versionNo)
		{
			// Resolves the affix id of one version of a project file by calling the service method
			// InvockAddPostedFileInfo, passing the version as eid. Returns null when the service
			// returns nothing. DownloadCadProjectFile uses it for PDF targets.
			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["archinfoid"] = archinfoid;
			ps2["eid"] = versionNo;
			object ret = WebService.CallObject(FileServiceUrl, "InvockAddPostedFileInfo", ps2);
			return ret == null ? null : ret.ToString();
		}

		/// <summary>
		/// 获取文件的当前版本
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="archinfoid"></param>
		/// <returns></returns>
		private int GetArchVersionAux(string fileName, int archinfoid)
		{
			// Never returns below zero: a negative version from DataUtility.GetFileVersion becomes
			// 0, so -1 gives 0 and 3 gives 3.
			int version = 0;
			int fileVersion = DataUtility.GetFileVersion(archinfoid);
			if (fileVersion > version)
			{
				version = fileVersion;
			}
			return version;
		}
		/// <summary>
		/// 判断文件是否被占用
		/// </summary>
		/// <param name="srcFilePath"></param>
		/// <returns></returns>
		internal static bool IsFileInUse(string srcFilePath)
		{
			// A missing file counts as not in use. Otherwise an exclusive open is attempted and
			// closed at once, and any failure (sharing violation, missing rights or a bad path) is
			// reported as in use.
			if (!File.Exists(srcFilePath))
			{
				return false;
			}
			bool result = true;
			FileStream tempFs = null;
			try
			{
				tempFs = new FileStream(srcFilePath, FileMode.Open, FileAccess.Read, FileShare.None);
				result = false;
			}
			catch
			{
				result = true;
			}
			finally
			{
				if (tempFs != null)
				{
					tempFs.Close();
				}
			}
			return result;
		}


		/// <summary>
		/// 计算文件摘要
		/// </summary>
		/// <param name="fileFullName"></param>
		/// <returns></returns>
		public static string ComputeFileAbstract(string fileFullName)
		{
			byte[] hashValue = null;
			bool is_tempFile = false;
			try
			{
				// An open DWG or DWT is hashed from a temp copy, which the finally block deletes.
				// Missing and zero-length files return null rather than a hash.
				fileFullName = CheckAndCopyTempFile(fileFullName, out is_tempFile);
				FileInfo fi = new FileInfo(fileFullName);
				if (!fi.Exists || fi.Length == 0)
					return null;
				// Opening with shared read-write access lets the file be hashed while another
				// process still writes it. The 16-byte MD5 becomes a 24-character Base64 string.
				using (FileStream stream = fi.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
					hashValue = md5.ComputeHash(stream);
					md5.Clear();
				}
			}
			finally
			{
				//移除临时文件
				try
				{
					if (is_tempFile && File.Exists(fileFullName))
					{
						DeleteFile(fileFullName);
					}
				}
				catch
				{
					//不做任何处理
				}

			}
			return hashValue == null ? null : Convert.ToBase64String(hashValue);
		}
				  

		#region server invock methods
		private DataSet GetFileInfos(int archinfoid, string fileabstract)
		{
			// Asks the file service for versions of archinfoid whose stored abstract equals
			// fileabstract. GetArchVersion reads only the first returned row.
			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["archinfoid"] = archinfoid;
			ps2["fileabstract"] = fileabstract;
			DataSet ds = WebService.CallDataSet(FileServiceUrl, "GetFileInfos", ps2);
			return ds;
		}
		//返回-1是没有相同的fileabstract
		private int GetArchVersion(int archinfoid, string fileabstract, ref int exArchversion, ref bool isAddPandVersion)
		{
			// The fileabstract argument is a local file path here. When that file is missing,
			// exArchversion becomes the record's current version (at least 0) and -1 is returned.
			isAddPandVersion = false;

			if (!File.Exists(fileabstract))
			{
				exArchversion = GetArchVersionAux(null, archinfoid);
				return -1;
			}
			//计算fileabstract
			int archversion = -1;
			//
			string fileAbstract = ComputeFileAbstract(fileabstract);
			//
			using (DataSet ds = GetFileInfos(archinfoid, fileAbstract))
			{
				// The first server version with the same content hash gives the result.
				// isAddPandVersion is true when that row has a c_norName, and exArchversion takes
				// the same version when AddProFileVersion is True.
				if (ds.Tables[0].Rows.Count > 0)
				{
					DataRow dr = ds.Tables[0].Rows[0];
					archversion = Convert.ToInt32(dr["archversion"]);

					isAddPandVersion = dr["c_norName"].ToString().Length > 0;

					if (dr["AddProFileVersion"].ToString() == "True")
					{
						exArchversion = archversion;
					}
				}
				else
				{
					archversion = -1;
				}
			}

			//获取exArchversion
			if (exArchversion < 0)
			{
				// If exArchversion is still unset, it falls back to the archversion of the first
				// row from DataUtility.GetFileData4, and stays unchanged when that has no rows.
				using (DataSet ds = DataUtility.GetFileData4(archinfoid))
				{
					if (ds.Tables[0].Rows.Count > 0)
					{
						DataRow dr = ds.Tables[0].Rows[0];
						exArchversion = Convert.ToInt32(dr["archversion"]);
					}
				}
			}

			return archversion;
		}

		private int Cmp(DataView dv, bool displayAfterAdd_AndVersion)
		{
			// Returns the id of the first row in the view's current order, skipping incremental
			// rows when displayAfterAdd_AndVersion is set. A view without an IsAdd column, or one
			// whose rows are all skipped, gives -1. The view is sorted by id descending only if no
			// sort was set, so GetFileInfo's versionno desc order is kept.
			if (!dv.Table.Columns.Contains("IsAdd"))
			{
				return -1;
			}

			if (string.IsNullOrEmpty(dv.Sort))
			{
				dv.Sort = "id Desc";
			}

			for (int i = 0; i < dv.Count; i++)
			{
				DataRowView row = dv[i];
				//
				if (displayAfterAdd_AndVersion && row["IsAdd"].ToString() == "True")
				{
					continue;
				}
				return Convert.ToInt32(row["id"]);
			}
			return -1;
		}

		/// <summary>
		/// 获取文件的版本信息
		/// </summary>
		/// <param name="archinfoid"></param>
		/// <param name="exArchversion"></param>
		/// <returns></returns>
		private DataSet GetFileInfo(int archinfoid, int exArchversion, int archversion)
		{
			// Sends the local base version and the wanted version to the service's GetFileInfo.
			// The returned rows are the candidates the download plan is built from.
			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["archinfoid"] = archinfoid;
			ps2["exArchversion"] = exArchversion;
			ps2["archversion"] = archversion;
			DataSet ds = WebService.CallDataSet(FileServiceUrl, "GetFileInfo", ps2);
			return ds;
		}

		/// <summary>
		/// 获取文件的ID
		/// </summary>
		/// <param name="archinfoid"></param>
		/// <returns></returns>
		private int GetFileId(int archinfoid, int archversion)
		{
			// Maps a file and version to the row id used in the download plan's id column, or -1
			// when the service returns nothing.
			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["archinfoid"] = archinfoid;
			ps2["archversion"] = archversion;

			//
			object ret = WebService.CallObject(FileServiceUrl, "GetFileId", ps2);
			return ret == null ? -1 : Convert.ToInt32(ret);
		}



		private void AppendFileInfo(string fileName, DataRow dr)
		{
			if (string.IsNullOrEmpty(fileName) || dr == null)
			{
				return;
			}

			//附加路径
			string c_norName = dr["c_norName"].ToString();
			string filepath = dr["filepath"].ToString();
			string fileExt = dr["fileExt"].ToString();
			string basefullpath = dr["basefullpath"].ToString();



			// Only rows with no basefullpath and no c_norName but a fileExt are filled in. The
			// name comes from the local file, with .xde appended when fileExt is a non-zero
			// number, and fileExt becomes the resulting extension. For a.dwg, fileExt 1 gives
			// a.dwg.xde and .xde, while 0 gives a.dwg and .dwg; non-numeric text makes
			// Convert.ToInt32 throw.
			if (string.IsNullOrEmpty(basefullpath) && string.IsNullOrEmpty(c_norName) && !string.IsNullOrEmpty(fileExt))
			{
				c_norName = Path.GetFileName(fileName);
				c_norName = Convert.ToInt32(fileExt) == 0 ? c_norName : c_norName + ZIPEXT;
				dr["c_norName"] = c_norName;
				//
				dr["fileExt"] = Path.GetExtension(c_norName);
			}
		}


		/// <summary>
		/// 获取文件需要下载的完整文件和增量文件信息
		/// </summary>
		/// <param name="archinfoid"></param>
		/// <param name="newFileVersion"></param>
		/// <param name="fileName"></param>
		/// <param name="filepath">本地的基础版本文件</param>
		/// <param name="ignore_disabled_version"></param>
		/// <param name="srcFileVersion">本地基础版本文件的版本</param>
		/// <param name="downloadFileData"></param>
		private void GetFileInfo(int archinfoid, int newFileVersion, string fileName, string filepath, bool ignore_disabled_version, ref int srcFileVersion, ref DataTable downloadFileData)
		{
			//
			if (downloadFileData == null)
			{
				// The plan table is created on the first call and passed by ref through the
				// recursive calls, so rows from source files collect in the same table.
				downloadFileData = new DataTable();
				downloadFileData.Columns.Add("id", typeof(int));
				downloadFileData.Columns.Add("versionno", typeof(int));
				downloadFileData.Columns.Add("affixid", typeof(string));
				downloadFileData.Columns.Add("IsAdd", typeof(Boolean));
				downloadFileData.Columns.Add("c_norName", typeof(string));
				downloadFileData.Columns.Add("fileExt", typeof(string));
				downloadFileData.Columns.Add("sys_filepath", typeof(string));
				downloadFileData.Columns.Add("filehashId", typeof(string));
				downloadFileData.Columns.Add("svBackFlag", typeof(string));
			}

			int exArchversion = -1;
			bool isAddPandVersion = false;

			// With a local base path, its content hash decides srcFileVersion, and a missing base
			// gives -1. A base already at the wanted version ends the call with nothing to
			// download. A base newer than the wanted version is deleted and treated as absent.
			if (!string.IsNullOrEmpty(filepath))
			{
				if (!File.Exists(filepath))
				{
					srcFileVersion = -1;
					exArchversion = newFileVersion;
				}
				else
				{
					srcFileVersion = GetArchVersion(archinfoid, filepath, ref exArchversion, ref isAddPandVersion);
				}
				//本地版本就是服务器的最新版，直接打开成功
				if (newFileVersion == srcFileVersion)
					return;

				if (srcFileVersion > newFileVersion)
				{
					srcFileVersion = -1;
					if (File.Exists(filepath))
					{
						DeleteFile(filepath);
					}
				}
			}

			using (DataSet ds = GetFileInfo(archinfoid, srcFileVersion, newFileVersion))
			{
				// Rows are walked from the newest version down. Cmp supplies a cutoff id: rows
				// with a higher id are skipped, as are rows whose FileStatus is 9.
				ds.Tables[0].DefaultView.Sort = "versionno desc";
				bool hasSysFilePath = ds.Tables[0].Columns.Contains("sys_filepath");
				bool hasBackFlag = ds.Tables[0].Columns.Contains("svBackFlag");
				DataView dv = ds.Tables[0].DefaultView;

				int archversion = Cmp(dv, ignore_disabled_version);

				for (int i = 0; i < dv.Count; i++)
				{
					DataRowView dr = dv[i];
					int id = Convert.ToInt32(dr["id"]);

					if (id > archversion)
					{
						continue;
					}
					//
					if (dv.Table.Columns.Contains("FileStatus") && dr["FileStatus"].ToString() == "9")
					{
						continue;
					}
					//增加版本和路径关联信息
					AppendFileInfo(fileName, dr.Row);
					//
					string strid = dr["id"].ToString();
					string src_archinfoid = dr["src_archinfoid"].ToString();
					string src_versionno = dr["src_versionno"].ToString();

					// A row without src_archinfoid is one of this file's own stored versions and
					// joins the plan once per id. Rows still lacking an affix id, name or
					// extension after AppendFileInfo are skipped. A row with svBackFlag 9 ends the
					// walk right after it is added.
					if (string.IsNullOrEmpty(src_archinfoid))
					{
						string affixid = dr["affixid"].ToString();
						string c_norName = dr["c_norName"].ToString();
						string fileExt = dr["fileExt"].ToString();
						if (string.IsNullOrEmpty(affixid) || string.IsNullOrEmpty(c_norName) || string.IsNullOrEmpty(fileExt))
						{
							continue;
						}

						DataRow[] rows = downloadFileData.Select(string.Format("id = {0}", strid));
						if (rows.Length == 0)
						{
							DataRow newRow = downloadFileData.NewRow();
							newRow["id"] = dr["id"];
							newRow["versionno"] = dr["versionno"];
							newRow["affixid"] = dr["affixid"];
							newRow["IsAdd"] = dr["IsAdd"];
							newRow["c_norName"] = dr["c_norName"];
							newRow["fileExt"] = dr["fileExt"];
							newRow["sys_filepath"] = hasSysFilePath ? dr["sys_filepath"] : null;
							if (dr.Row.Table.Columns.Contains("filehashId"))
							{
								newRow["filehashId"] = dr["filehashId"].ToString().TrimEnd('\n');
							}
							if (dr.Row.Table.Columns.Contains("svBackFlag"))
							{
								newRow["svBackFlag"] = dr["svBackFlag"].ToString();
							}
							downloadFileData.Rows.Add(newRow);

							if (hasBackFlag && Convert.ToInt32(dr["svBackFlag"]) == 9)
							{
								break;
							}
						}
					}
					else
					{
						//文件来源于其他文件的版本
						if (isAddPandVersion)
						{
							// A version copied from another file pulls in that file's versions
							// recursively. When the local base hash matched, the plan row for the
							// local base version is then removed so it is not downloaded again.
							// Otherwise the recursion starts with no base.
							GetFileInfo(Convert.ToInt32(src_archinfoid), Convert.ToInt32(src_versionno), fileName, null, ignore_disabled_version, ref srcFileVersion, ref downloadFileData);
							if (srcFileVersion > -1)
							{
								int fileId = GetFileId(archinfoid, srcFileVersion);
								if (fileId > -1)
								{
									DataRow[] rows = downloadFileData.Select(string.Format("id = {0}", fileId));
									foreach (DataRow row in rows)
									{
										downloadFileData.Rows.Remove(row);
									}
								}
							}
						}
						else
						{
							srcFileVersion = -1;
							GetFileInfo(Convert.ToInt32(src_archinfoid), Convert.ToInt32(src_versionno), fileName, null, ignore_disabled_version, ref srcFileVersion, ref downloadFileData);
						}
						// If the newest row came from another file, the walk stops after that
						// recursion.
						if (i == 0)
						{
							break;
						}
					}
				}

				//最新版本是完整文件时，只需要下载该文件
				if (downloadFileData.Rows.Count > 0)
				{
					// If the newest planned version is a full file, every other row is dropped;
					// for example, a plan of full 5 and incremental 4 keeps only version 5.
					downloadFileData.DefaultView.Sort = "versionno desc";
					DataRow lastRow = downloadFileData.DefaultView[0].Row;
					if (lastRow["IsAdd"].ToString() != "True")
					{
						List<DataRow> removeRows = new List<DataRow>();
						foreach (DataRow row in downloadFileData.Rows)
						{
							if (row != lastRow)
							{
								removeRows.Add(row);
							}
						}
						foreach (DataRow row in removeRows)
						{
							downloadFileData.Rows.Remove(row);
						}
					}
				}
			}
		}

		/// <summary>
		/// 获取最后一个完整文件的位置
		/// </summary>
		/// <param name="dv"></param>
		/// <returns></returns>
		private int GetFullFileIndex(DataView dv)
		{
			// Re-sorts the view ascending by version and id, then returns the index of the newest
			// full row, or 0 when every row is incremental. The sort persists on the view, so
			// DownloadCadProjectFile's later indices refer to this ascending order; for example,
			// full 3, incremental 4, incremental 5 gives index 0.
			dv.Sort = "versionno asc, id asc";
			for (int i = dv.Count - 1; i >= 0; i--)
			{
				if (dv[i]["IsAdd"].ToString() != "True")
				{
					return i;
				}
			}
			return 0;
		}

		private bool IsZipFile(DataRow dr)
		{
			// Rows without a fileExt column count as not .xde. The comparison ignores case.
			string fileExt = dr.Table.Columns.Contains("fileExt") ? dr["fileExt"].ToString() : string.Empty;
			return string.Equals(fileExt, ZIPEXT, StringComparison.OrdinalIgnoreCase);
		}

		private string GetTempFilePath(DataRow dr)
		{
			// Path.GetTempFileName creates an empty file. For .xde rows that file is deleted and a
			// path with .xde appended is returned, which does not exist yet. Other rows get the
			// created empty file.
			string tempFilePath = Path.GetTempFileName();
			if (IsZipFile(dr))
			{
				DeleteFile(tempFilePath);
				return tempFilePath + ZIPEXT;
			}
			return tempFilePath;
		}

		private bool NextIsZipFile(DataView dv, int index)
		{
			// False when index is the last row of the view.
			int nextIndex = index + 1;
			DataRow nextRow = nextIndex < dv.Count ? dv[nextIndex].Row : null;
			bool ok = nextRow != null && IsZipFile(nextRow);
			return ok;
		}

		/// <summary>
		/// 下载工程文件，完整文件加上增量文件合并得到指定版本
		/// </summary>
		/// <param name="bimfileid"></param>
		/// <param name="versionNo"></param>
		/// <param name="dwgFilePath"></param>
		/// <param name="downloadFlag">0 只更新abk，1 只更新文件，2 两者都更新</param>
		/// <param name="ignore_disabled_version"></param>
		/// <returns></returns>
		public bool DownloadCadProjectFile(int bimfileid, int versionNo, string dwgFilePath, int downloadFlag, bool ignore_disabled_version)
		{
			// DirFileID and DirFileVersion are cleared first so they never carry values from an
			// earlier call.
			DirFileID = 0;
			DirFileVersion = 0;
			// Background mode stores the arguments under the keys QueueDownload reads and returns
			// true without downloading.
			if (BackgroundDownload)
			{
				//后台执行
				Dictionary<string, object> ps2 = new Dictionary<string, object>();
				ps2["prjfiletype"] = bimfileid;
				ps2["versionNo"] = versionNo;
				ps2["dwgFilePath"] = dwgFilePath;
				ps2["downloadFlag"] = downloadFlag;
				ps2["ignore_disabled_version"] = ignore_disabled_version ? 1 : 0;
				string fileSavePath = string.IsNullOrEmpty(QueueFilePath) ? dwgFilePath : QueueFilePath;
				FrmUploadQueue.AddDownloadFile(QueueGroupName, QueueCreateTime, fileSavePath, ps2);
				return true;
			}

			bool ok = false;
			try
			{
				string extension = Path.GetExtension(dwgFilePath);
				// PDF targets skip the delta logic: the version's affix id is resolved and
				// downloaded directly.
				if (extension.Equals(DwgHelper.PDFEXT, StringComparison.OrdinalIgnoreCase))
				{
					string fileAffixid = GetFileAffixid(bimfileid, versionNo);
					ok = Download(fileAffixid, dwgFilePath);
				}
				else
				{
					int srcFileVersion = -1;
					DataTable downloadFileData = null;
					string tempFilePath = null;
					string mergeFilePath = null;
					string incFilePath = null;
					// The hidden .abk file beside the target holds the local base version that
					// incremental versions build on; for example, plan.dwg has plan.dwg.abk.
					string abkFilePath = dwgFilePath + ".abk";
					GetFileInfo(bimfileid, versionNo, dwgFilePath, abkFilePath, ignore_disabled_version, ref srcFileVersion, ref downloadFileData);

					//本地基础版本就是需要的版本
					if (srcFileVersion == versionNo && File.Exists(abkFilePath))
					{
						// A base already at the wanted version is copied over the target without
						// any transfer.
						CopyFile(abkFilePath, dwgFilePath);
						return true;
					}

					if (downloadFileData.Rows.Count == 0)
					{
						// An empty plan with a known base version restores the target from the
						// base. With no base and no earlier error, it returns true with an
						// informational ErrorString; otherwise it returns false.
						if (srcFileVersion >= 0)
						{
							CopyFile(abkFilePath, dwgFilePath);
							return true;
						}
						if (string.IsNullOrEmpty(ErrorString))
						{
							ErrorString = "没有需要下载的文件";
							return true;
						}
						return false;
					}

					bool downloaded = false;
					DataView dv = downloadFileData.DefaultView;
					// The part index and count drive the part-based progress percentages in
					// UpdateDownloadProgress while the plan is processed.
					DirFilePartIndex = 0;
					DirFilePartCount = dv.Count;
					DirFileID = bimfileid;
					DirFileVersion = versionNo;
					// The newest full version is the starting point. The scratch file's extension
					// follows the first row of the ascending view.
					int startIndex = GetFullFileIndex(dv);
					string affixid = dv[startIndex]["affixid"].ToString();
					string c_norName = dv[startIndex]["c_norName"].ToString();
					string md5 = dv[startIndex]["filehashId"].ToString().TrimEnd('\n');
					string isAdd = dv[startIndex]["IsAdd"].ToString();
					bool hasSysFilePath = dv.Table.Columns.Contains("sys_filepath");
					int fileVersionNo = Convert.ToInt32(dv[startIndex]["versionno"].ToString());
					string sys_filepath = hasSysFilePath ? dv[startIndex]["sys_filepath"].ToString() : null;
					tempFilePath = GetTempFilePath(dv[0].Row);

					// If the start row is incremental and a local base exists, the base is copied
					// as the starting content and the start row is handled in the loop. Otherwise
					// the start row is downloaded here and the loop begins after it. A failed
					// download calls UpdateFileBackOnDownloadError and returns false.
					if (isAdd.Equals("True", StringComparison.OrdinalIgnoreCase))
					{
						//增量文件以本地的基础版本为基础
						if (File.Exists(abkFilePath))
						{
							CopyFile(abkFilePath, tempFilePath);
						}
						else
						{
							downloaded = true;
							ok = Download(affixid, c_norName, sys_filepath, tempFilePath, md5);
							if (!ok)
							{
								UpdateFileBackOnDownloadError(dwgFilePath, bimfileid, dv[startIndex].Row, tempFilePath, dwgFilePath, fileVersionNo);
								Log.Write2(ErrorString + "请找设计人员重新上传！");
								return false;
							}
						}
					}
					else
					{
						downloaded = true;
						ok = Download(affixid, c_norName, sys_filepath, tempFilePath, md5);
						if (!ok)
						{
							UpdateFileBackOnDownloadError(dwgFilePath, bimfileid, dv[startIndex].Row, tempFilePath, dwgFilePath, fileVersionNo);
							Log.Write2(ErrorString + "请找设计人员重新上传！");
							return false;
						}
					}

					//下载增量文件并合并
					for (int i = downloaded ? startIndex + 1 : startIndex; i < dv.Count; i++)
					{
						DirFilePartIndex = i;
						affixid = dv[i]["affixid"].ToString();
						c_norName = dv[i]["c_norName"].ToString();
						isAdd = dv[i]["IsAdd"].ToString();
						md5 = dv[i]["filehashId"].ToString().TrimEnd('\n');
						incFilePath = GetTempFilePath(dv[i].Row);
						sys_filepath = hasSysFilePath ? dv[i]["sys_filepath"].ToString() : null;
						fileVersionNo = Convert.ToInt32(dv[i]["versionno"].ToString());

						if (isAdd.Equals("True", StringComparison.OrdinalIgnoreCase))
						{
							ok = Download(affixid, c_norName, sys_filepath, incFilePath, md5);
							if (ok)
							{
								string mergeExt = NextIsZipFile(dv, i) ? ZIPEXT : ".tmp";
								mergeFilePath = Path.Combine(Path.GetDirectoryName(tempFilePath), Guid.NewGuid().ToString() + mergeExt);
								string result = XdeltaService.CallMergeIncrementalFileService(tempFilePath, incFilePath, mergeFilePath);
								if (!string.IsNullOrEmpty(result))
								{
									ErrorString = result;
									UpdateFileBackOnDownloadError(dwgFilePath, bimfileid, dv[i].Row, tempFilePath, dwgFilePath, fileVersionNo);
									Log.Write2(ErrorString + MESSAGE_FILE_MERGE_ERROR);
									return false;
								}
							}
							else
							{
								UpdateFileBackOnDownloadError(dwgFilePath, bimfileid, dv[i].Row, tempFilePath, dwgFilePath, fileVersionNo);
								Log.Write2(ErrorString + "请找设计人员重新上传！");
								return false;
							}
						}
					}

					// The part counters are reset so later single-file downloads report byte
					// progress again.
					DirFilePartIndex = 0;
					DirFilePartCount = 0;

					if (File.Exists(tempFilePath))
					{
						string dwgDirectory = Path.GetDirectoryName(dwgFilePath);
						CreateDirectory(dwgDirectory);
						// downloadFlag 0 writes only the .abk base, 1 only the target, and 2 both.
						// Existing targets are made writable and visible first, because File.Copy
						// refuses to overwrite read-only or hidden files.
						if (downloadFlag == 1 || downloadFlag == 2)
						{
							FileInfo dwgFile = new FileInfo(dwgFilePath);
							if (dwgFile.Exists)
							{
								if (dwgFile.IsReadOnly)
								{
									dwgFile.IsReadOnly = false;
								}
								ShowFile(dwgFilePath);
							}
						}
						if (downloadFlag == 0 || downloadFlag == 2)
						{
							FileInfo abkFile = new FileInfo(abkFilePath);
							if (abkFile.Exists)
							{
								if (abkFile.IsReadOnly)
								{
									abkFile.IsReadOnly = false;
								}
								ShowFile(abkFilePath);
							}
						}
						if (downloadFlag == 0)
						{
							CopyFile(tempFilePath, abkFilePath);
						}
						if (downloadFlag == 1)
						{
							CopyFile(tempFilePath, dwgFilePath);
						}
						if (downloadFlag == 2)
						{
							CopyFile(tempFilePath, dwgFilePath);
							CopyFile(tempFilePath, abkFilePath);
						}
					}

					// Scratch files are removed, then the base is hidden and the target made
					// visible, whether or not they were rewritten.
					if (!string.IsNullOrEmpty(mergeFilePath) && File.Exists(mergeFilePath))
					{
						DeleteFile(mergeFilePath);
					}
					if (!string.IsNullOrEmpty(tempFilePath) && File.Exists(tempFilePath))
					{
						DeleteFile(tempFilePath);
					}
					HideFile(abkFilePath);
					ShowFile(dwgFilePath);
				}

				// A download log entry is queued only when ok is true. Any exception becomes
				// ErrorString and a false result.
				if (ok)
				{
					AddFileDownloadLog(bimfileid);
				}
				return ok;
			}
			catch (Exception ex)
			{
				ErrorString = ex.Message;
				Log.Write(ex);
				return false;
			}
		}

		private bool UploadProjectFile(string proj_id, string srcFilePath, ref string affixid)
		{
			// Places the file under BIM\<proj_id>. When proj_id is empty, the default folder
			// chosen by Upload is used instead.
			string sys_filepath = string.IsNullOrEmpty(proj_id) ? null : Path.Combine("BIM", proj_id);
			return Upload(srcFilePath, null, null, null, null, null, null, sys_filepath, ref affixid);
		}

		public static bool IsIncrementalUploadDwg(string fileFullName)
		{
			// Deltas are considered only for DWG files, and only when the IncrementalUploadDwg
			// setting is on.
			return BIMHelper.IsDWGFile(fileFullName) && BIMConfig.IncrementalUploadDwg;
		}

		/// <summary>
		/// 距离上次完整上传超过5天时需要完整上传
		/// </summary>
		/// <param name="fileid"></param>
		/// <returns></returns>
		private bool NeedFullUpload(int fileid)
		{
			// Ids below 1, a missing row or column, or an empty timestamp mean no forced full
			// upload. Only whole days count: 6 days ago gives 6 and forces it, while 4 days 23
			// hours gives 4 and does not.
			if (fileid < 1)
			{
				return false;
			}
			DataRow dr = DataUtility.GetFileRow(fileid);
			if (dr == null || !dr.Table.Columns.Contains("LastFullUploadTime"))
			{
				return false;
			}
			if (dr["LastFullUploadTime"].ToString().Length > 0)
			{
				return (DateTime.Now - Convert.ToDateTime(dr["LastFullUploadTime"].ToString())).Days >= 5;
			}
			return false;
		}

		/// <summary>
		/// 上传工程文件，可以上传增量文件
		/// </summary>
		private bool UploadCadProjectFile(string proj_id, string fileFullName, string ftpPath, int versionNo, ref string affixid)
		{
			bool ok = false;
			string abkFilePath = fileFullName + ".abk";
			string oldFilePath = null;
			string tempFilePath = null;
			string newAbkFilePath = null;
			this.proj_id = proj_id;
			// A full upload is the default. A delta is used only for eligible DWG files, and it is
			// switched back to full by FullUploadDwg, by version 0, or by a last full upload five
			// or more days old.
			bool fullUpload = true;
			if (IsIncrementalUploadDwg(fileFullName))
			{
				fullUpload = false;
			}
			if (FullUploadDwg || versionNo == 0 || NeedFullUpload(arch_id))
			{
				fullUpload = true;
			}
			try
			{
				string uploadFilePath = null;
				// QueueFilePath is set to the real file so a queued entry names it rather than the
				// temp copy. The temp copy taken next is what later steps read and upload.
				QueueFilePath = fileFullName;
				tempFilePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(fileFullName));
				CopyFile(fileFullName, tempFilePath);
				if (fullUpload)
				{
					uploadFilePath = tempFilePath;
					newAbkFilePath = tempFilePath;
				}
				else
				{
					// A delta needs the local .abk base. Without it, the upload fails with a
					// message instead of falling back to a full upload.
					if (!File.Exists(abkFilePath))
					{
						ErrorString = "本地基础版本文件不存在";
						return false;
					}
					oldFilePath = Path.GetTempFileName();
					CopyFile(abkFilePath, oldFilePath);
					// The delta is named after the file and version in the temp folder, so
					// plan.dwg at version 3 gives plan_3.dwg, and an old file with that name is
					// removed first. newAbkFilePath keeps a copy of the current content to become
					// the next base.
					uploadFilePath = Path.Combine(Path.GetTempPath(), string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(fileFullName), versionNo, Path.GetExtension(fileFullName)));
					if (File.Exists(uploadFilePath))
					{
						DeleteFile(uploadFilePath);
					}
					newAbkFilePath = Path.GetTempFileName();
					CopyFile(tempFilePath, newAbkFilePath);
					string result = XdeltaService.CallCreateIncrementalFileService(oldFilePath, tempFilePath, uploadFilePath);
					if (string.IsNullOrEmpty(result))
					{
						// MergeIncrementFileSuccess is called with the current file, the base copy
						// and the delta, in that order. If it fails, the user can switch to a full
						// upload or abort with the message.
						bool valid = MergeIncrementFileSuccess(fileFullName, oldFilePath, uploadFilePath);
						if (!valid)
						{
							string msg = "增量文件校验失败";
							Log.WriteSubmitLog(msg, arch_id, fileFullName, (string)null);
							DialogResult dialogResult = BIMHelper.ShowQuestion(msg + "，是否上传完整文件？", MessageBoxButtons.YesNo);
							if (dialogResult == DialogResult.Yes)
							{
								fullUpload = true;
								uploadFilePath = tempFilePath;
							}
							else
							{
								ErrorString = msg;
								return false;
							}
						}
					}
					else
					{
						ErrorString = result;
						return false;
					}
				}
				// The new content replaces the .abk base only after a successful upload, so a
				// failed upload keeps the old base for the next delta.
				ok = UploadProjectFile(proj_id, uploadFilePath, ref affixid);
				if (ok)
				{
					CopyFile(newAbkFilePath, abkFilePath);
				}
				HideFile(abkFilePath);
				ShowFile(fileFullName);
				return ok;
			}
			catch (Exception ex)
			{
				ErrorString = ex.Message;
				Log.Write(ex);
				return false;
			}
			finally
			{
				// All temp copies are deleted whether the upload succeeded, failed or returned
				// early.
				if (!string.IsNullOrEmpty(tempFilePath) && File.Exists(tempFilePath))
				{
					DeleteFile(tempFilePath);
				}
				if (!string.IsNullOrEmpty(newAbkFilePath) && File.Exists(newAbkFilePath))
				{
					DeleteFile(newAbkFilePath);
				}
				if (!string.IsNullOrEmpty(oldFilePath) && File.Exists(oldFilePath))
				{
					DeleteFile(oldFilePath);
				}
			}
		}

		/// <summary>
		/// 获取文件服务器ID
		/// </summary>
		/// <param name="affixid"></param>
		/// <returns></returns>
		public static int GetFileServerID(string affixid)
		{
			// -1 stands for the central service and is returned when project file servers are
			// disabled or no current project is set. A call with an affix id always asks the
			// server; a call without one is served from s_prjTableCache after the first lookup.
			// The remote call runs while CacheLocker is held, so concurrent lookups wait for it.
			int fileServer = -1;

			if (isAllowProjectFileServer())
			{
				string project_id = WebService.s_Proj_id;
				if (string.IsNullOrEmpty(project_id))
				{
					return -1;
				}

				lock (CacheLocker)
				{
					if (!string.IsNullOrEmpty(affixid))
					{
						fileServer = GetFileServerID(project_id, affixid);
					}
					else
					{
						if (s_prjTableCache.ContainsKey(project_id))
						{
							fileServer = s_prjTableCache[project_id];
						}
						else
						{
							fileServer = GetFileServerID(project_id, null);
							s_prjTableCache[project_id] = fileServer;
						}
					}
				}
			}
			return fileServer;
		}

		/// <summary>
		/// 获取文件服务器ID
		/// </summary>
		/// <param name="project_id"></param>
		/// <param name="affixid"></param>
		/// <returns></returns>
		private static int GetFileServerID(string project_id, string affixid)
		{
			bool ok = false;
			object ret = null;
			string errmsg = null;

			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["project_id"] = project_id;
			ps2["affixid"] = affixid;

			WebService.Call(DataService.DataServiceUrl, "GetFileServerID", ps2, null, out ok, out errmsg, out ret);
			// A null result, whatever the ok flag says, becomes -1.
			return ret == null ? -1 : Convert.ToInt32(ret.ToString());

		}

		/// <summary>
		/// 获取文件服务器的路径信息
		/// </summary>
		/// <param name="fileserver"></param>
		/// <returns></returns>
		public static string GetFileServerUrl(int fileserver, int net_type)
		{
			bool ok = false;
			object ret = null;
			string errmsg = null;

			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["net_type"] = net_type;
			ps2["fileserver"] = fileserver;

			WebService.Call(DataService.DataServiceUrl, "GetFileServerUrl", ps2, null, out ok, out errmsg, out ret);

			// Trailing slashes are trimmed from a returned base before the service page is
			// appended, so exactly one slash separates them. An empty or missing base stays empty.
			string url = ret == null ? string.Empty : ret.ToString();
			if (!string.IsNullOrEmpty(url))
			{
				url = url.TrimEnd('/') + "/FileService.asmx";
			}

			return url;
		}

		/// <summary>
		/// 获取文件服务器的路径信息
		/// </summary>
		/// <param name="fileserver"></param>
		/// <returns></returns>
		public static List<string> GetFileServerUrls(int fileserver)
		{
			// Builds and caches the server's URL list: first the URL for the current net type,
			// then the one for the other net type (0 and 1 swap, and any other type pairs with 0),
			// each added only when non-empty. With net type 0 and web transfer enabled, both
			// lookups are skipped and the list stays empty. The cached list object is returned
			// directly, so callers must not modify it.
			List<string> url_ext = new List<string>();
			lock (CacheLocker)
			{
				if (s_url_ext_Cache.ContainsKey(fileserver))
				{
					url_ext = s_url_ext_Cache[fileserver];
				}
				else
				{
					int net_type = WebService.s_NetType;
					int net_type1 = net_type == 0 ? 1 : 0;

					Log.Write2("get net_type: " + net_type);
					Log.Write2("get fileserver: " + fileserver);

					string url = null;
					string url1 = null;
					if (WebService.s_NetType == 0 && isProjectFileUseWebTransfer())
					{
						url = null;
						url1 = null;
					}
					else
					{
						url = GetFileServerUrl(fileserver, net_type);
						url1 = GetFileServerUrl(fileserver, net_type1);
					}

					if (!string.IsNullOrEmpty(url))
					{
						url_ext.Add(url);
						Log.Write2(url);
					}
					if (!string.IsNullOrEmpty(url1))
					{
						url_ext.Add(url1);
						Log.Write2(url1);
					}
					//
					s_url_ext_Cache[fileserver] = url_ext;
				}
			}
			return url_ext;
		}



		/// <summary>
		/// 获取文件摘要ID
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="fileabstract"></param>
		/// <param name="fileserver"></param>
		/// <param name="basefullpath"></param>
		/// <returns></returns>
		public static string GetFileAbstractID(string filename, string fileabstract, int fileserver, string basefullpath)
		{
			// Returns null without a remote call when the name or hash is empty, so an empty file,
			// whose hash is null, always gets a new id. A null result from data_file_id_get also
			// means no known file.
			if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(fileabstract))
			{
				return null;
			}
			bool ok = false;
			object ret = null;
			string errmsg = null;

			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["fileabstract"] = fileabstract;
			ps2["fileserver"] = fileserver;
			ps2["filename"] = filename;
			ps2["basefullpath"] = basefullpath;

			WebService.Call(DataService.UserAPIServiceUrl, "data_file_id_get", ps2, null, out ok, out errmsg, out ret);
			return ret == null ? null : ret.ToString();
		}

		public static bool AddPostedFileInfo(string sys_filepath, Dictionary<string, object> ps, out string errorMessage)
		{

			// Adds token, userid and sys_filepath entries to the caller's dictionary before
			// calling post_file, so that dictionary is changed in place. The result is the call's
			// ok flag, and the error text goes to errorMessage.
			bool ok = false;
			object ret = null;
			ps["token"] = "token";
			ps["userid"] = "10011";
			ps["sys_filepath"] = sys_filepath;

			WebService.Call(DataService.UserAPIServiceUrl, "post_file", ps, null, out ok, out errorMessage, out ret);
			return ok;
		}
		/// <summary>
		/// 验证文件
		/// </summary>
		/// <returns></returns>
		public static bool CheckFileExists(List<string> url_ext, string affixid, string fileExt, string sys_filepath)
		{
			// Only a size above zero counts as present, so a zero-byte stored file is treated as
			// missing.
			long size = GetServerFileSize(url_ext, affixid, fileExt, sys_filepath);
			return size > 0;
		}
		public static long GetServerFileSize(List<string> url_ext, string affixid, string fileExt, string sys_filepath)
		{
			Dictionary<string, object> ps2 = new Dictionary<string, object>();

			// Without a file server URL, the central FileExists call uses the bare affix id.
			// Otherwise a POST with an empty body and FileExists2 headers names the file as the
			// affix id plus extension. A reply that is not a number leaves 0, while transport
			// errors are logged and rethrown.
			string url = GetFileServerUrlEncoding(url_ext);
			if (string.IsNullOrEmpty(url))
			{
				ps2["affixid"] = affixid;
				long ret = WebService.CallLong(FileServiceUrl, "FileExists", ps2);
				return ret;
			}
			else
			{
				using (EZWebClient webClient = new EZWebClient())
				{
					long fileexists = 0;
					ps2["affixid"] = affixid + fileExt;
					ps2["sys_filepath"] = URLEncodeFileName(sys_filepath);
					WebService.SetWebClientHeader(webClient, "FileExists2", ps2, false);
					try
					{
						string retstring = webClient.UploadString(url, string.Empty);
						long.TryParse(retstring, out fileexists);
					}
					catch (Exception ex)
					{
						Log.Write2(url);
						Log.Write(ex);
						throw ex;
					}

					return fileexists;
				}
			}
		}

		static string URLEncodeFileName(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return path;
			}
			// Backslashes become the text %2f, and the result is then URL-encoded, which also
			// encodes that percent sign: BIM\P1 becomes BIM%2fP1 and then BIM%252fP1. Null and
			// empty paths are returned unchanged.
			path = path.Replace(@"\", @"%2f");
			return HttpUtility.UrlEncode(path);
		}

		private static string GetFileComputeFileAbstract(List<string> url_ext, string affixid, string fileExt, string sys_filepath)
		{
			string retstring = null;
			Dictionary<string, object> ps2 = new Dictionary<string, object>();

			// Uses the same two routes as GetServerFileSize. On the file-server route, an empty
			// reply throws file version error!, and the literal reply False becomes null, which
			// fails the comparison against a real hash.
			string url = GetFileServerUrlEncoding(url_ext);
			if (string.IsNullOrEmpty(url))
			{
				ps2["affixid"] = affixid;
				retstring = WebService.CallString(FileServiceUrl, "GetFileComputeFileAbstract", ps2);
			}
			else
			{
				using (EZWebClient webClient = new EZWebClient())
				{
					ps2["affixid"] = affixid + fileExt;
					ps2["sys_filepath"] = URLEncodeFileName(sys_filepath);
					WebService.SetWebClientHeader(webClient, "GetFileComputeFileAbstract2", ps2, false);
					try
					{
						retstring = webClient.UploadString(url, string.Empty);

						if (string.IsNullOrEmpty(retstring))
						{
							throw new Exception("file version error!");
						}

						if (string.Equals(retstring, "False"))
						{
							retstring = null;
						}
					}
					catch (Exception ex)
					{
						Log.Write2(url);
						Log.Write(ex);
						throw ex;
					}
					return retstring;
				}
			}


			return retstring;
		}

		/// <summary>
		/// 验证文件服务器版本的合法性
		/// </summary>
		/// <returns></returns>
		public static bool VerifyFileVersions(int fileID)
		{
			return true;
		}

		#endregion

		public void DownloadFiles(string saveDir, DataRow[] files)
		{
			// Downloads each row's file into saveDir under its node name, advancing the progress
			// dialog once per row. At the end it shows one message listing each failed file with
			// its error.
			bool downloadNew = false;
			string msg = null;
			using (Progress progress = new Progress(files.Length, Progress.s_FileDownloading))
			{
				foreach (DataRow dr in files)
				{
					progress.Next();
					string affixId = ArchNodeTag.GetFileID(dr);
					string fileName = ArchNodeTag.GetFileName(dr);
					string destPath = Path.Combine(saveDir, fileName);

					string err = null;
					// The null first argument selects the Progress overload, so no progress
					// handler is attached, and each call clears ErrorString first.
					downloadNew |= Download(null, affixId, destPath, ref err);
					if (!string.IsNullOrEmpty(err))
					{
						msg += "\r\n" + fileName + "：" + err;
					}
				}
			}
			BIMHelper.ShowMessage("文件下载完成" + (string.IsNullOrEmpty(msg) ? "" : "\r\n下载失败：" + msg));
		}
		#region 新增建立副本文件方法
		/// <summary>
		/// 建立副本文件
		/// </summary>
		public static string Copy2007DwgFile(string fileName)
		{
			// A missing name becomes a new GUID with .dwg, and a name without an extension gets
			// .dwg. The blank template from the design directory is copied into the temp directory
			// under that name, replacing any earlier copy, and the copy's path is returned. A
			// missing template throws.
			if (string.IsNullOrEmpty(fileName))
			{
				fileName = System.Guid.NewGuid().ToString() + ".dwg";
			}
			if (string.IsNullOrEmpty(System.IO.Path.GetExtension(fileName)))
			{
				fileName += ".dwg";
			}
			//
			string src2007DwgpPath = System.IO.Path.Combine(BIMHelper.DesignDirectory, "2007new.dwg");
			if (!File.Exists(src2007DwgpPath))
			{
				throw new Exception("主路径\\BIM\\Design下 2007new.dwg文件不存在！");
			}
			//
			string dest2007DwgPath = System.IO.Path.Combine(BIMHelper.TempDirectory, fileName);
			CopyFile(src2007DwgpPath, dest2007DwgPath);
			return dest2007DwgPath;
		}
		#endregion

		#region 获取文件占用人

		/// <summary>
		/// 获取按作业服务共享的文件路径
		/// 使用项目id和专业生成特定路径
		/// </summary>
		/// <param name="proj_id"></param>
		/// <param name="spec_name"></param>
		/// <returns></returns>
		public static string GetShareDiskPath(string proj_id, string spec_name)
		{
			// Both the project id and the speciality name are required; otherwise the result is
			// null. The service supplies the path. Creating a missing directory is attempted but
			// failures are ignored, so the returned path may not exist.
			if (string.IsNullOrEmpty(proj_id))
			{
				return null;
			}

			if (string.IsNullOrEmpty(spec_name))
			{
				return null;
			}

			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["proj_id"] = proj_id;
			ps2["spec_name"] = spec_name;
			object path = WebService.CallObject(FileServiceUrl, "GetShareDiskPath", ps2);

			string path2 = path == null ? null : path.ToString();

			if (!string.IsNullOrEmpty(path2))
			{
				try
				{
					if (!Directory.Exists(path2))
					{
						BIMHelper.CreateDirectory(path2);
					}
				}
				catch
				{
					//不做任何操作直接返回路径
				}
			}

			return path2;
		}

		/// <summary>
		/// 获取按作业服务共享的文件路径
		/// 使用项目id和专业生成特定路径
		/// </summary>
		/// <param name="proj_id"></param>
		/// <param name="spec_name"></param>
		/// <returns></returns>
		public static string GetShareDiskFilePath(string proj_id, string spec_name, string filename)
		{
			string path = GetShareDiskPath(proj_id, spec_name);

			// Null when no share path can be obtained; otherwise the file name is appended to the
			// path.
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			return Path.Combine(path, filename);
		}

		/// <summary>
		/// 获取按作业服务共享的文件路径
		/// 根据节点数据
		/// </summary>
		/// <param name="wfFileNode"></param>
		/// <returns></returns>
		public static string GetShareDiskFilePath(TreeNode wfFileNode)
		{
			string proj_id = null;
			string spec_name = null;

			// The task node's Entity_Name and prj_guid locate the project row, which is cached per
			// prj_guid under wfproj_cache_locker. A guid with no row is not cached and is queried
			// again next time. The project id comes from c_Proj_Id, and the speciality from
			// c_Major, falling back to Major when that is empty.
			TreeNode wfTaskNode = BIMHelper.GetWfTaskNode(wfFileNode);
			BIMDesignPanel.DesignNodeTag dnt = wfTaskNode.Tag as BIMDesignPanel.DesignNodeTag;
			string entity_name = dnt.WFTaskDataRow["Entity_Name"].ToString();
			string prj_guid = dnt.WFTaskDataRow["prj_guid"].ToString();

			lock (wfproj_cache_locker)
			{

				if (!wfproj_datarow_cache.ContainsKey(prj_guid))
				{
					DataSet ds = DataService.OpenDataEntity2(entity_name, prj_guid);
					if (ds.Tables[0].Rows.Count > 0)
					{
						wfproj_datarow_cache[prj_guid] = ds.Tables[0].Rows[0];
					}
				}
				//
				if (wfproj_datarow_cache.ContainsKey(prj_guid))
				{
					DataRow dr = wfproj_datarow_cache[prj_guid];

					proj_id = dr.Table.Columns.Contains("c_Proj_Id") ? dr["c_Proj_Id"].ToString() : null;
					spec_name = dr.Table.Columns.Contains("c_Major") ? dr["c_Major"].ToString() : null;

					if (string.IsNullOrEmpty(spec_name))
					{
						spec_name = dr.Table.Columns.Contains("Major") ? dr["Major"].ToString() : null;
					}
				}
			}

			return GetShareDiskFilePath(proj_id, spec_name, wfFileNode.Text);
		}

		static object wfproj_cache_locker = new object();
		static Dictionary<string, DataRow> wfproj_datarow_cache = new Dictionary<string, DataRow>();
		#endregion

		public bool DownloadCADProjectFile(Progress p, int fileID, int versionNo, string saveFileFullName, int downloadFlg, ref string errorMessage)
		{
			// This overload always ignores disabled versions.
			return DownloadCADProjectFile(p, fileID, versionNo, saveFileFullName, downloadFlg, true, ref errorMessage);
		}
		public bool DownloadCADProjectFile(Progress p, int fileID, int versionNo, string saveFileFullName, int downloadFlg, bool ignore_disabled_version, ref string errorMessage)
		{
			// Clears the previous error and hooks the optional progress object. ErrorString is
			// copied out only when the download fails with a message.
			errorMessage = null;
			FileService ftp = this;
			ftp.ErrorString = null;
			FileService.SetDownloadProgress(ftp, p);
			bool ok = ftp.DownloadCadProjectFile(fileID, versionNo, saveFileFullName, downloadFlg, ignore_disabled_version);

			if (!ok && !string.IsNullOrEmpty(ftp.ErrorString))
			{
				errorMessage = ftp.ErrorString;
				Log.Write2(saveFileFullName + "下载失败:" + errorMessage);
			}
			return ok;
		}
		public bool UploadCadProjectFile(Progress p, string proj_id, string fileFullName, string ftpPath, int versionNo, ref string affixid, ref string errorMessage)
		{
			string md5 = null;
			return UploadCadProjectFile(p, -1, proj_id, fileFullName, ftpPath, versionNo, ref affixid, ref md5, ref errorMessage);
		}
		public bool UploadCadProjectFile(Progress p, int fileid, string proj_id, string fileFullName, string ftpPath, int versionNo, ref string affixid, ref string errorMessage)
		{
			string md5 = null;
			return UploadCadProjectFile(p, fileid, proj_id, fileFullName, ftpPath, versionNo, ref affixid, ref md5, ref errorMessage);
		}
		public bool UploadCadProjectFile(Progress p, int fileid, string proj_id, string fileFullName, string ftpPath, int versionNo, ref string affixid, ref string fileabstract, ref string errorMessage)
		{
			try
			{
				errorMessage = null;
				FileService ftp = this;
				ftp.ErrorString = null;
				// arch_id is set for the duration of the upload so the private worker can send it
				// as OrderID and use it for the five-day full-upload check; finally resets it.
				// fileabstract receives the MD5 of the last file handed to Upload, which for a
				// delta upload is the delta's hash.
				ftp.arch_id = fileid;
				FileService.SetUploadProgress(ftp, p);
				bool ok = ftp.UploadCadProjectFile(proj_id, fileFullName, ftpPath, versionNo, ref affixid);
				errorMessage = ftp.ErrorString;
				fileabstract = ftp.DirFileMD5;
				return ok;
			}
			finally
			{
				arch_id = 0;
			}
		}

		#region Progress
		public static void SetUploadProgress(FileService ftp, Progress p)
		{
			// Starts the progress at 1 of 100 and maps each reported percentage straight onto it.
			// Each call adds another handler to the instance's event.
			if (p != null)
			{
				p.SetStepValue(100, 1);

				ftp.UploadProgressChanged += delegate (object s, UploadProgressEventArgs e)
				{
					p.SetStepValue(100, e.ProgressPercentage);
				};
			}
		}

		/// <summary>
		/// 设置下载进度
		/// </summary>
		/// <param name="ftp"></param>
		/// <param name="p"></param>
		public static void SetDownloadProgress(FileService ftp, Progress p)
		{
			if (p != null)
			{
				p.SetStepValue(100, 1);

				ftp.DownloadProgressChanged += delegate (object s, DownloadProgressEventArgs e)
				{
					p.SetStepValue(100, e.ProgressPercentage);
				};
			}
		}
		#endregion








		public static bool NoBackupFiles
		{
			get
			{
				return BIMConfig.GetBIMValue("NoBackupFiles") == "1";
			}
		}

		public static string BackupFile(string filepath)
		{
			if (!File.Exists(filepath))
			{
				return null;
			}

			// Missing files, PDF files and zip files are never backed up.
			string ext = Path.GetExtension(filepath);

			if (string.Equals(ext, DwgHelper.PDFEXT, StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}

			if (string.Equals(ext, ".zip", StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}

			//创建专有目录
			string PrjNameDirectory = BIMDesignPanel.Instance.LocalPrjNameDirectory;
			string backupPath = Path.Combine(PrjNameDirectory, ".Backup");

			// With backups disabled, the whole .Backup folder of the local project directory is
			// deleted recursively.
			if (NoBackupFiles)
			{
				if (Directory.Exists(backupPath))
				{
					Directory.Delete(backupPath, true);
				}
				return null;
			}

			// Only work-area files are copied into .Backup. The copy's name is the base name, the
			// current time as yyyy-MM-dd HH-mm-ss, the millisecond count appended without
			// separator or padding, and the extension.
			bool ok1 = BIMDesignPanel.Instance.IsWorkAreaFile(filepath);
			if (!ok1)
			{
				return null;
			}

			BIMHelper.CreateDirectory(backupPath);
			string filepath2 = Path.Combine(backupPath, string.Format("{0}_{1}{2}{3}",
				Path.GetFileNameWithoutExtension(filepath),
				DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss"),
				DateTime.Now.Millisecond,
				Path.GetExtension(filepath)));
			CopyFile(filepath, filepath2, true);
			return filepath2;
		}

		//验证文件是否临时文件
		public static bool IsTempPath(string path)
		{
			// Uses a plain StartsWith, which is culture-sensitive and case-sensitive, so a prefix
			// that differs only in letter case does not match.
			string tempPath = Path.GetTempPath();
			string tempPath2 = BIMHelper.TempDirectory;
			return path.StartsWith(tempPath) || path.StartsWith(tempPath2);
		}

		/// <summary>
		/// 下载文件，用于错误转存
		/// </summary>
		/// <param name="tempFileName"></param>
		/// <param name="fileSavePath"></param>
		/// <returns></returns>
		public static bool DownloadTempFile(string tempFileName, string fileSavePath)
		{
			// Returns false only for an existing zero-length result, after deleting it. A missing
			// file still returns true, and transport errors propagate to the caller.
			using (EZWebClient webClient = new EZWebClient())
			{
				Dictionary<string, object> ps2 = new Dictionary<string, object>();
				ps2["tempFileName"] = tempFileName;
				WebService.SetWebClientHeader(webClient, "DownloadTempFile", ps2, true);
				webClient.DownloadFile(FileServiceUrl, fileSavePath);
				FileInfo fi = new FileInfo(fileSavePath);
				if (fi.Exists)
				{
					if (fi.Length == 0)
					{
						fi.Delete();
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// 记录文件轨迹－每次认证成功后保存轨迹
		/// </summary>
		/// <param name="fileid"></param>
		/// <param name="versionno"></param>
		private static void SetArchHistoryState(int fileid, int versionno)
		{
			// Sends fileid and versionno to the BeginDownload service method.
			// UpdateFileBackOnDownloadError passes 1 and RollBackAndUploadFile passes 0.
			Dictionary<string, object> ps2 = new Dictionary<string, object>();

			ps2["fileid"] = fileid;
			ps2["versionno"] = versionno;

			//
			WebService.CallString(FileServiceUrl, "BeginDownload", ps2);

		}

		private void GetBackOnDownloadError(int fileid)
		{
			string dwguid = null;
			string dwgModelPath = null;

			// Builds the version-error message from the file's lock record and sends it to the
			// current user as an instant message. With no dwguid, the message carries no id. If
			// the current user is the operator, the re-upload message is used; anyone else gets
			// the message naming the bracketed dwguid. Without a lock record nothing happens.
			DataRow dr = DataUtility.GetFileLockInfo2(fileid);
			if (dr != null)
			{
				dwguid = dr["dwguid"].ToString();
				dwgModelPath = Path.Combine(dr["FilePath"].ToString(), dr["FileName"].ToString());
				if (string.IsNullOrEmpty(dwguid))
				{
					ErrorString = string.Format(c_versionError2, dwgModelPath, "");
				}
				else if (dr["OperatorUser"].ToString() == WebService.s_UserID)
				{
					ErrorString = string.Format(c_versionError3, dwgModelPath, dwguid);
				}
				else
				{
					ErrorString = string.Format(c_versionError2, dwgModelPath, " [" + dwguid + "]");
				}
				IMService.SendEZXaiMessage(WebService.s_UserID, ErrorString);
			}
		}

		/// <summary>
		/// 文件下载出现异常时的处理
		/// </summary>
		/// <param name="srcFilePath"></param>
		/// <param name="archinfoid"></param>
		private void UpdateFileBackOnDownloadError(string srcFilePath, int archinfoid, DataRow dr, string affixPath, string destPath, int versionNo)
		{
			//1. 获取版本信息
			if (RollBackVersionSuccess)
			{
				// In rollback mode, the failing row's snapshotNo is kept on the instance and the
				// server is asked to roll back; a null reply counts as 1. Any result of 0 or more
				// sets RollBackUpdateOk, copies the partly built file to the destination, and
				// replaces ErrorString with the rollback message.
				snapshotNo = Convert.ToInt32(dr["snapshotNo"]);
				Dictionary<string, object> ps2 = new Dictionary<string, object>();
				ps2["archinfoid"] = archinfoid;
				ps2["snapshotNo"] = snapshotNo;
				ps2["filepath"] = srcFilePath;
				object ret = WebService.CallObject(FileServiceUrl, "UpdateFileBackOnDownloadError", ps2);

				int ret2 = ret == null ? 1 : Convert.ToInt32(ret);
				if (ret2 > -1)
				{
					RollBackUpdateOk = true;
					CopyFile(affixPath, destPath);

					DataRow archdr = DataUtility.GetFileLockInfo2(archinfoid);

					string dwgModelPath = Path.Combine(archdr["FilePath"].ToString(), archdr["FileName"].ToString());
					this.ErrorString = string.Format("文件[{0}]服务器版本有误，已回滚版本[{1}]，快照号[{2}]", dwgModelPath, ret2, snapshotNo);
					Log.Write2(ErrorString);
				}
			}
			else if (!string.IsNullOrEmpty(ErrorString)
						&& (ErrorString.Contains(c_versionError) ||
						ErrorString.Contains(MESSAGE_ERROR_FILE) ||
						ErrorString.Contains(MESSAGE_FILE_MERGE_ERROR)))
			{
				// Outside rollback mode, only errors containing the version, bad-file or
				// merge-error texts are recorded, with history state 1 and a notification.
				SetArchHistoryState(archinfoid, 1);
				GetBackOnDownloadError(archinfoid);
			}
		}



		public static int GetRoleBackFlag(int fileid)
		{
			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["fileid"] = fileid;
			return WebService.CallInt(FileServiceUrl, "GetRoleBackFlag", ps2);
		}
		public bool RollBackAndUploadFile(Progress p, int fileID, string prjGuid, string uploadFilePath, string ftpPath, out string new_affixid, out int latestVersionNo, ref string errorMessage)
		{
			new_affixid = null;
			latestVersionNo = 0;
			FileInfo fi = new FileInfo(uploadFilePath);
			errorMessage = null;
			FileService ftpService = this;
			ftpService.ErrorString = null;
			FileService.SetDownloadProgress(ftpService, p);
			// Rollback mode makes a failed rebuild of the latest version roll the server back
			// instead of only reporting. The rebuild goes to a GUID-named temp DWG with
			// downloadFlag 1, so the upload file's own .abk base is not touched.
			ftpService.RollBackVersionSuccess = true;
			int versionNo = DataUtility.GetLatestVersionNo(fileID, false); ;
			string downTempFilePath = Path.Combine(BIMHelper.TempDirectory, string.Concat(Guid.NewGuid().ToString(), "temp.dwg"));
			Log.WriteSubmitLog("下载版本:", fileID, uploadFilePath);

			ftpService.DownloadCadProjectFile(fileID, versionNo, downTempFilePath, 1, true);

			// Re-upload happens only after a successful rollback. Otherwise history state 0 is
			// recorded and false is returned.
			if (ftpService.RollBackUpdateOk)
			{
				bool ok = false;
				string fileabstract = ComputeFileAbstract(uploadFilePath);
				Log.WriteSubmitLog("重新认档，回滚版本:", fileID, uploadFilePath);
				ftpService.RollBackVersionSuccess = false;
				ftpService.RollBackReupload = true;
				// Without a snapshot, the file is re-uploaded as version 0, which forces a full
				// upload, and the record is updated directly. With a snapshot, the rebuilt file is
				// kept beside the upload as a _tempBackUpFile.dwg copy, the version becomes the
				// latest plus one, and the version table is saved before the record is updated.
				if (ftpService.snapshotNo == 0)
				{
					//如果版本回滚时没有创建副本则重新认档时快照号从1开始
					latestVersionNo = 0;
					Log.WriteSubmitLog("文件上传开始:", fileID, uploadFilePath);
					ok = ftpService.UploadCadProjectFile(p, fileID, prjGuid, uploadFilePath, ftpPath, latestVersionNo, ref new_affixid, ref errorMessage);
					if (ok)
					{
						ftpService.RollBackReupload = false;
						ok = DataUtility.UpdateCadFileAfterSaveVersion(fileID,
							new_affixid, latestVersionNo, fileabstract,
							WebService.s_UserID, null, null, null,
							null, null, null, fi.Length, ref errorMessage);
						if (ok)
						{
							Log.WriteSubmitLog("文件上传成功:", fileID, uploadFilePath, new_affixid, latestVersionNo, fileabstract);
						}
						else
						{
							Log.WriteSubmitLog("文件版本记录失败:", fileID, errorMessage);
						}
					}
					else
					{
						Log.WriteSubmitLog("文件上传失败:", fileID, errorMessage);
					}
				}
				else
				{
					//覆盖原先版本
					CopyFile(downTempFilePath, uploadFilePath + "_tempBackUpFile.dwg");
					Log.WriteSubmitLog("文件上传开始:", fileID, uploadFilePath);
					latestVersionNo = DataUtility.GetLatestVersionNo(fileID, false) + 1;
					ok = ftpService.UploadCadProjectFile(p, fileID, prjGuid, uploadFilePath, ftpPath, latestVersionNo, ref new_affixid, ref errorMessage);
					if (ok)
					{
						ftpService.RollBackReupload = false;
						ok = DataUtility.SaveVersionFromCadFile(fileID, ref errorMessage);
						if (ok)
						{
							Log.WriteSubmitLog("文件上传成功:", fileID, uploadFilePath, new_affixid, latestVersionNo, fileabstract);
							ok = DataUtility.UpdateCadFileAfterSaveVersion(fileID,
								new_affixid, latestVersionNo, fileabstract,
								WebService.s_UserID, null, null, null,
								null, null, null, fi.Length, ref errorMessage);
							if (ok)
							{
								Log.WriteSubmitLog("文件版本记录成功:", fileID, uploadFilePath, new_affixid, latestVersionNo, fileabstract);
							}
							else
							{
								Log.WriteSubmitLog("文件版本记录失败:", fileID, errorMessage);
							}
						}
						else
						{
							Log.WriteSubmitLog("文件上传成功,版本记录表保存失败:", fileID, errorMessage);
						}
					}
					else
					{
						Log.WriteSubmitLog("文件上传失败:", fileID, errorMessage);
					}
				}
				return ok;
			}
			else
			{
				SetArchHistoryState(fileID, 0);
				return false;
			}
		}
		/// <summary>
		/// preview.pdf
		/// </summary>
		/// <param name="sys_fileid"></param>
		/// <returns></returns>
		public static string ConvertPreviewPdf(string sys_fileid)
		{
			// Asks views_preview_pdf to prepare a preview. When the reply has filepath, the PDF is
			// fetched from the runtime folder under the reply's fileExt value plus .pdf, using the
			// default headers, and saved in the temp directory; an empty download gives null.
			// Without filepath, DWG, DGN and RVG sources throw an unsupported-preview message, and
			// anything else gives null.
			bool ok = false;
			string errmsg = null;
			Object result = null;
			Dictionary<string, object> retObj = null;
			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["id"] = sys_fileid;
			ps2["init"] = 1;
			ps2["timeout"] = 0;
			WebService.Call(DataService.UserAPIServiceUrl, "views_preview_pdf", ps2, null, out ok, out errmsg, out result, out retObj);

			if (ok)
			{
				if (retObj.ContainsKey("filepath"))
				{
					string fileName = retObj["fileExt"].ToString() + ".pdf";
					string fileUrl = WebService.Url + "/runtime/" + fileName;
					string fileSavePath = Path.Combine(BIMHelper.TempDirectory, fileName);
					//
					NameValueCollection nv = new NameValueCollection();
					WebService.SetDefaultValues(nv);
					using (EZWebClient webClient1 = new EZWebClient())
					{
						foreach (string temp in nv.Keys)
						{
							webClient1.Headers[temp] = nv[temp];
						}
						webClient1.DownloadFile(fileUrl, fileSavePath);
						FileInfo fi = new FileInfo(fileSavePath);
						if (fi.Exists)
						{
							if (fi.Length == 0)
							{
								return null;
							}
						}
					}
					return fileSavePath;
				}
				else
				{
					DataRow dr = GetSysFileInfo(sys_fileid);
					if (dr == null)
					{
						return null;
					}
					string c_fileExt = dr["c_fileExt"].ToString().ToLower();
					if (string.Equals(c_fileExt, ".dwg") || string.Equals(c_fileExt, ".dgn") ||
						string.Equals(c_fileExt, ".rvg"))
					{
						throw new Exception("请快速转换低版本文件格式，目前“" + dr["c_fileExt"]?.ToString() + "”格式不支持快速预览！");
					}
					//
					return null;
				}
			}
			else
			{
				return null;
			}
		}
		#region DisplaySize
		public static string GetDisplaySize(string filepath)
		{
			FileInfo fi = new FileInfo(filepath);
			return GetDisplaySize(fi.Length);
		}
		public static string GetDisplaySize(long fileSize)
		{
			// From 104,857 bytes up, the size is shown in megabytes; from 102 bytes, in kilobytes;
			// below that, in bytes. A trailing .00 is removed: 2,097,152 gives 2M, 1,572,864 gives
			// 1.50M, 500 gives 0.49K, and 80 gives 80B.
			if (fileSize >= 104857) //100K
			{
				return (fileSize / 1048576.00).ToString("F2").Replace(".00", "") + "M";
			}
			if (fileSize >= 102) //0.1K
			{
				return (fileSize / 1024.00).ToString("F2").Replace(".00", "") + "K";
			}
			else
			{
				return fileSize.ToString() + "B";
			}
		}
		#endregion

		/// <summary>
		/// 验证增量文件合并是否成功
		/// </summary>
		/// <param name="oldPath"></param>
		/// <param name="incPath"></param>
		/// <param name="newPath"></param>
		private bool MergeIncrementFileSuccess(string oldPath, string incPath, string newPath)
		{
			// Returns false when the file at newPath or incPath is missing, or on any exception. A
			// copy of incPath is merged with newPath through XdeltaService into a temp result.
			// When the tool reports no error, the outcome is a comparison of two MD5 abstracts.
			// Both temp files are deleted in finally.
			if (!File.Exists(newPath) || !File.Exists(incPath))
			{
				return false;
			}

			string xdeltaResultPath = Path.GetTempFileName();
			string mrgPath = Path.GetTempFileName();
			try
			{

				CopyFile(incPath, mrgPath);
				string result = XdeltaService.CallMergeIncrementalFileService(mrgPath, newPath, xdeltaResultPath);

				//no error indicate success
				if (string.IsNullOrEmpty(result))
				{
					string abstract1 = ComputeFileAbstract(oldPath);
					string abstract2 = ComputeFileAbstract(mrgPath);
					return (string.Equals(abstract1, abstract2));
				}
				return false;

			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return false;
			}
			finally
			{
				if (File.Exists(xdeltaResultPath))
				{
					File.Delete(xdeltaResultPath);
				}

				if (File.Exists(mrgPath))
				{
					File.Delete(mrgPath);
				}
			}
		}

		public bool UploadCadTemplate(string fileFullName, ref string affixid)
		{
			return Upload3(fileFullName, c_Template_FilePath, ref affixid);
		}

		public bool UploadCadTemplate(Progress p, string fileFullName, ref string affixid, ref string errorMessage)
		{
			errorMessage = null;
			FileService ftp = this;
			ftp.ErrorString = null;
			FileService.SetUploadProgress(ftp, p);
			bool ok = ftp.UploadCadTemplate(fileFullName, ref affixid);
			errorMessage = ftp.ErrorString;
			return ok;
		}

		private static int GetNextFileNo(string userID)
		{
			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["userID"] = userID;
			object ret = WebService.CallObject(DataService.DataServiceUrl, "GetNextFileNo", ps2);
			// One more than the service's value, or 1 when the service returns nothing; for
			// example, 4 gives 5.
			return ret == null ? 1 : (Convert.ToInt32(ret) + 1);
		}

		private static bool UploadCadSignFile(string userID, string signFileID, int fileno, int signtype, string specname, string certfileID, string certPassword, ref string retMsg)
		{
			ParameterBuilder ps2 = new ParameterBuilder();
			ps2.AddParameter("userID", userID);
			ps2.AddParameter("signFileID", signFileID);
			ps2.AddParameter("fileno", fileno);
			ps2.AddParameter("signtype", signtype);
			ps2.AddParameter("specname", specname);
			ps2.AddParameter("certfileID", certfileID);
			ps2.AddParameter("certPassword", certPassword);
			object ret = WebService.CallObject(DataService.DataServiceUrl, "UploadCadSignFile", ps2);
			// A returned sign id is made the user's default for this sign type and speciality,
			// with any message in retMsg. Success here means only that the registration returned a
			// value.
			if (ret != null)
			{
				int signID = Convert.ToInt32(ret);

				DataUtility.SetSignFileToDefault(userID, signID, signtype.ToString(), specname, ref retMsg);

			}
			return ret != null;
		}

		public bool UploadCadSignFile(Progress p, string userID, string fileFullName, int signtype, string specname, string certFullName, string certPwd, ref string errorMessage)
		{
			string signFileID = null;
			string certFileID = null;
			errorMessage = null;
			FileService ftp = this;
			ftp.ErrorString = null;
			FileService.SetUploadProgress(ftp, p);
			// The signature file is uploaded first, and the certificate only when a path is given,
			// both under the sign folder. Registration happens only when both uploads succeeded;
			// otherwise errorMessage gets ErrorString.
			bool ok = ftp.Upload3(fileFullName, c_Sign_FilePath, ref signFileID);
			if (ok)
			{
				if (!string.IsNullOrEmpty(certFullName))
				{
					ok = ftp.Upload3(certFullName, c_Sign_FilePath, ref certFileID);
				}
			}

			if (ok)
			{
				int fileno = GetNextFileNo(userID);
				ok = UploadCadSignFile(userID, signFileID, fileno, signtype, specname, certFileID, certPwd, ref errorMessage);
			}
			else
			{
				errorMessage = ftp.ErrorString;
			}
			//
			return ok;
		}

		public bool DownloadCadTemplate(Progress p, string affixid, string localFileFullName, ref string errorMessage)
		{
			errorMessage = null;
			FileService ftp = this;
			ftp.ErrorString = null;
			FileService.SetDownloadProgress(ftp, p);
			bool ok = ftp.Download(affixid, localFileFullName);
			errorMessage = ftp.ErrorString;
			return ok;
		}

		public bool DownloadCadFile(Progress p, string affixid, string directoryPath, ref string saveFileFullName, ref string errorMessage)
		{
			string fileExt = null;
			string sys_filepath = null;
			errorMessage = null;
			FileService ftp = this;
			ftp.ErrorString = null;
			FileService.SetDownloadProgress(ftp, p);

			// The stored name from the server becomes the file name inside directoryPath, and it
			// is returned in saveFileFullName before the download starts.
			string c_norName = GetSysFileName(affixid, out fileExt, out sys_filepath);
			saveFileFullName = Path.Combine(directoryPath, c_norName);
			bool ok = ftp.Download(affixid, c_norName, fileExt, saveFileFullName, sys_filepath);
			errorMessage = ftp.ErrorString;
			return ok;
		}
		public bool DownloadCadFile(Progress p, string affixid, string saveFileFullName, ref string errorMessage)
		{
			errorMessage = null;
			FileService ftp = this;
			ftp.ErrorString = null;
			FileService.SetDownloadProgress(ftp, p);

			bool ok = ftp.Download(affixid, saveFileFullName);
			errorMessage = ftp.ErrorString;
			return ok;
		}

		public static bool DeleteCadFile(string dataSourceGuid, int fileID, ref string errorMessage)
		{
			return DataUtility.DeleteCadFile(fileID, ref errorMessage);
		}


		public bool Upload(Progress p, string fileFullName, ref string affixid, ref string errorMessage)
		{
			return Upload(p, fileFullName, null, ref affixid, ref errorMessage);
		}

		public bool Upload(Progress p, string fileFullName, string basefullpath_dir, ref string affixid, ref string errorMessage)
		{
			errorMessage = null;
			FileService ftp = this;
			ftp.ErrorString = null;
			FileService.SetUploadProgress(ftp, p);
			bool ok = ftp.Upload(fileFullName, basefullpath_dir, ref affixid);
			errorMessage = ftp.ErrorString;
			return ok;
		}

		public bool Upload2(Progress p, string fileFullName, string dataid, string pdataid, object pkeyvalue, ref string affixid, ref string errorMessage)
		{
			errorMessage = null;
			FileService ftp = this;
			ftp.ErrorString = null;
			FileService.SetUploadProgress(ftp, p);
			bool ok = ftp.Upload2(fileFullName, dataid, pdataid, pkeyvalue, ref affixid);
			errorMessage = ftp.ErrorString;
			return ok;
		}

		public bool Upload3(Progress p, string fileFullName, string sys_filepath, ref string affixid, ref string errorMessage)
		{
			errorMessage = null;
			FileService ftp = this;
			ftp.ErrorString = null;
			FileService.SetUploadProgress(ftp, p);
			bool ok = ftp.Upload3(fileFullName, sys_filepath, ref affixid);
			errorMessage = ftp.ErrorString;
			return ok;
		}

		public bool Upload1(Progress p, string fileFullName, string dataid, string fkField, object fkValue, ref string affixid, ref string errorMessage)
		{
			errorMessage = null;
			FileService ftp = this;
			ftp.ErrorString = null;
			FileService.SetUploadProgress(ftp, p);
			bool ok = ftp.Upload1(fileFullName, dataid, fkField, fkValue, ref affixid);
			errorMessage = ftp.ErrorString;
			return ok;
		}

		public bool Download(Progress p, string affixid, string saveFilePath, ref string errorMessage)
		{
			errorMessage = null;
			FileService ftp = this;
			ftp.ErrorString = null;
			FileService.SetDownloadProgress(ftp, p);
			bool ok = ftp.Download(affixid, saveFilePath);
			errorMessage = ftp.ErrorString;
			return ok;
		}

		public bool Download(Progress p, string affixid, string directoryPath, ref string fileFullName, ref string errorMessage)
		{
			bool ok = false;
			errorMessage = null;
			FileService ftp = this;
			ftp.ErrorString = null;
			FileService.SetDownloadProgress(ftp, p);
			string fileName = GetFileName(affixid);
			if (string.IsNullOrEmpty(fileName))
			{
				errorMessage = "文件信息不完整";
				return false;
			}
			fileFullName = Path.Combine(directoryPath, fileName);
			ok = ftp.Download(affixid, fileFullName);
			return ok;
		}

		public static string GetSysFilePath(string affixid)
		{
			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["affixid"] = affixid;
			object ret = WebService.CallObject(FileServiceUrl, "GetSysFilePath", ps2);
			return ret == null ? null : ret.ToString();
		}


		public static string GetFileName(string affixid)
		{
			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["affixid"] = affixid;
			object ret = WebService.CallObject(FileServiceUrl, "GetFileName", ps2);
			return ret == null ? null : ret.ToString();
		}

		public static DataRow GetSysFileInfo(string affixid)
		{
			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["affixid"] = affixid;
			DataSet ds = WebService.CallDataSet(FileServiceUrl, "GetSysFileInfo", ps2);
			return ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
		}

		public static string GetSysFileName(string affixid, out string sys_filepath, out string md5)
		{
			md5 = null;
			sys_filepath = null;

			string c_norName = null;
			// Returns the stored name, fills the second output from the filepath column and the
			// third from filehashId with trailing newlines removed. All stay null when the file is
			// unknown.
			DataRow dr = GetSysFileInfo(affixid);
			if (dr != null)
			{
				c_norName = dr["c_norName"].ToString();
				sys_filepath = dr["filepath"].ToString();
				if (dr.Table.Columns.Contains("filehashId"))
				{
					md5 = dr["filehashId"].ToString().TrimEnd('\n');
				}
			}
			return c_norName;

		}

		#region CADUtility
		public static void AddFileDownloadLog(int fileid)
		{
			AddFileDownloadUploadLog(fileid, false);
		}

		public static void AddFileUploadLog(int fileid)
		{
			AddFileDownloadUploadLog(fileid, true);
		}

		private static void AddFileDownloadUploadLog(int fileid, bool upload)
		{
			try
			{
				bool ok = false;
				object data = null;
				string strMessage = null;

				Dictionary<string, object> ps2 = new Dictionary<string, object>();
				ps2["configmajorid"] = fileid;
				ps2["operatetype"] = (upload ? "上传" : "下载");
				// The log call is queued on CadApp's work queue and not awaited. Its outcome is
				// discarded, and an exception while queueing is swallowed.
				SYNEVAN.FenraDex.CADExt.CadApp.QueueUserWorkItem(delegate (object state)
				{
					WebService.Call(DataService.DataServiceUrl, "AddFileOpreteLog", ps2, null, out ok, out strMessage, out data);
				});



			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// 设置文件属性
		/// </summary>
		/// <param name="attribute"></param>
		public static void SetFileAttribute(string filepath, FileAttributes attribute)
		{
			SetFileAttribute(new FileInfo(filepath), attribute);
		}

		/// <summary>
		/// 设置文件属性
		/// </summary>
		/// <param name="fileInfo"></param>
		/// <param name="attribute"></param>
		public static void SetFileAttribute(FileInfo fileInfo, FileAttributes attribute)
		{
			try
			{
				// Skips the write when all requested bits are already present; otherwise ORs them
				// in. Failures are only logged.
				if ((fileInfo.Attributes & attribute) == attribute)
				{
					return;
				}
				fileInfo.Attributes = fileInfo.Attributes | attribute;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}
		}

		/// <summary>
		/// 移除文件属性
		/// </summary>
		/// <param name="filepath"></param>
		/// <param name="attribute"></param>
		public static void RemoveFileAttribute(string filepath, FileAttributes attribute)
		{
			RemoveFileAttribute(new FileInfo(filepath), attribute);
		}

		/// <summary>
		/// 移除文件属性
		/// </summary>
		/// <param name="fileInfo"></param>
		/// <param name="attribute"></param>
		public static void RemoveFileAttribute(FileInfo fileInfo, FileAttributes attribute)
		{
			try
			{
				// XOR clears the bits only because they were all checked as set first; without
				// that check, a missing bit would be turned on. Failures are only logged.
				if ((fileInfo.Attributes & attribute) == attribute)
				{
					fileInfo.Attributes = fileInfo.Attributes ^ attribute;
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}
		}


		#region 文件属性处理

		public static void HideFile(string fileFullName)
		{
			// HideFile and ShowFile both clear read-only as well, so the file always ends up
			// writable.
			FileInfo fi = new FileInfo(fileFullName);
			if (fi.Exists)
			{
				if (fi.IsReadOnly)
				{
					fi.IsReadOnly = false;
				}
				SetFileAttribute(fi, FileAttributes.Hidden);
			}
		}

		public static void ShowFile(string fileFullName)
		{
			FileInfo fi = new FileInfo(fileFullName);
			if (fi.Exists)
			{
				if (fi.IsReadOnly)
				{
					fi.IsReadOnly = false;
				}
				RemoveFileAttribute(fi, FileAttributes.Hidden);
			}
		}

		public static bool IsHiddenFile(string fileFullName)
		{
			FileInfo fi = new FileInfo(fileFullName);
			return IsHiddenFile(fi);
		}

		public static bool IsHiddenFile(FileInfo fi)
		{
			return fi.Exists && (fi.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
		}

		/// <summary>
		/// 判断当前目录是否为隐藏文件夹
		/// </summary>
		/// <param name="dInfo"></param>
		/// <returns></returns>
		public static bool IsHiddenDir(DirectoryInfo dInfo)
		{
			return dInfo.Exists && (dInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;

		}

		/// <summary>
		/// 判断当前目录是否为隐藏文件夹
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static bool IsHiddenDir(string path)
		{
			DirectoryInfo dInfo = new DirectoryInfo(path);
			return IsHiddenDir(dInfo);
		}

		public static bool IsReadOnlyFile(string fileFullName)
		{
			FileInfo fi = new FileInfo(fileFullName);
			return IsReadOnlyFile(fi);
		}

		public static void SetFileReadOnly(string fileFullName, bool isReadOnly)
		{
			FileInfo fi = new FileInfo(fileFullName);
			if (fi.Exists)
			{
				fi.IsReadOnly = isReadOnly;
			}
		}

		public static void DeleteFile(string fileFullName)
		{
			// Read-only is cleared first because FileInfo.Delete refuses read-only files. Every
			// failure is swallowed, so callers cannot tell whether the file is gone.
			try
			{
				FileInfo fi = new FileInfo(fileFullName);
				if (fi.Exists)
				{
					if (fi.IsReadOnly)
					{
						fi.IsReadOnly = false;
					}
					fi.Delete();
				}
			}
			catch
			{
				//不处理，仅仅删除文件操作	
			}
		}

		public static void CopyFile(string sourceFileName, string destFileName, bool overwrite)
		{
			// Copying a file onto itself (paths compared case-insensitively) does nothing. The
			// destination is made writable and its directory created so File.Copy can replace it;
			// with overwrite false, an existing destination still makes File.Copy throw.
			if (string.Equals(sourceFileName, destFileName, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			FileInfo fi = new FileInfo(destFileName);
			if (fi.Exists)
			{
				if (fi.IsReadOnly)
				{
					fi.IsReadOnly = false;
				}
			}

			string destDirectory = Path.GetDirectoryName(destFileName);
			CreateDirectory(destDirectory);

			System.IO.File.Copy(sourceFileName, destFileName, overwrite);

		}

		public static bool IsReadOnlyFile(FileInfo fi)
		{
			return fi.Exists && fi.IsReadOnly;
		}
		#endregion



		public static void CopyToAbk(string srcFile, string abkFile)
		{
			CopyFile(srcFile, abkFile);
		}


		public static void CopyFile(string srcFile, string toFile)
		{
			//再次拷贝时就提示文件被占用，先去掉只读权限
			FileInfo fi11 = new FileInfo(toFile);
			// Always overwrites. An existing destination is unhidden first, because File.Copy
			// cannot overwrite a hidden file. Afterwards, destinations ending exactly in .abk are
			// hidden and all others shown, so plan.dwg.ABK would be shown.
			if (fi11.Exists)
			{
				if (fi11.IsReadOnly)
				{
					fi11.IsReadOnly = false;
				}
				ShowFile(toFile);
			}

			CopyFile(srcFile, toFile, true);
			bool ok = string.Equals(fi11.Extension, ".abk");
			if (ok)
			{
				HideFile(toFile);
			}
			else
			{
				ShowFile(toFile);
			}
		}

		/// <summary>
		/// 删除当前的目录文件
		/// </summary>
		/// <param name="dirPath"></param>
		public static void DeleteDirectory(string dirPath)
		{


			// The second temp directory is never deleted. The directory must exist, because
			// Directory.GetFiles is outside the try blocks. Top-level files are deleted one by one
			// to clear read-only flags, then the tree is removed recursively with errors ignored.
			if (string.Equals(dirPath, BIMHelper.TempDirectory2, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			string[] files = Directory.GetFiles(dirPath);
			foreach (string file in files)
			{
				try
				{
					DeleteFile(file);
				}
				catch
				{
					//不做任何处理
				}
			}
			//删除目录
			try
			{
				Directory.Delete(dirPath, true);
			}
			catch
			{
				//不做任何处理
			}
		}

		public static void CheckAndCreateAbk(string fileFullName)
		{
			//创建abk
			string abkFile = fileFullName + ".abk";
			// Creates the hidden base copy only when the file exists and no base exists yet. An
			// existing base is never refreshed here.
			if (File.Exists(fileFullName) && (!File.Exists(abkFile)))
			{
				CopyFile(fileFullName, abkFile);
			}
		}

		/// <summary>
		/// 获取上传信息
		/// </summary>
		private string GetFilesString(string affixid, string fileabstract, int fileserver, FileInfo fi, string extension, bool isBackground)
		{
			// Serializes a one-element JSON array describing the uploaded file. The filepath key
			// carries the file length in bytes as text, and fileExt carries whatever is passed as
			// extension, which Upload passes as the base path.
			Dictionary<string, object> ps2 = new Dictionary<string, object>();
			ps2["affixid"] = affixid;
			ps2["c_norName"] = fi.Name;
			//
			ps2["fileabstract"] = fileabstract;
			ps2["fileserver"] = fileserver;
			ps2["fileExt"] = extension;
			ps2["filepath"] = fi.Length.ToString();
			ps2["isBackground"] = (isBackground ? 1 : 0);
			//

			List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
			list.Add(ps2);
			return JsonUtil.SerializeObject(list);
		}
		#endregion

		#region FileServer
		public static bool isAllowProjectFileServer()
		{
			// Both switches are on only when the BIM setting is exactly "1".
			return BIMConfig.GetBIMValue("AllowProjectFileServer") == "1";
		}
		public static bool isProjectFileUseWebTransfer()
		{
			return BIMConfig.GetBIMValue("ProjectFileWebTransFormEncoding") == "1";
		}
		#endregion

		internal static void InitServerCertificateValidation()
		{
			try
			{
				// Tries TLS 1.0, 1.1 and 1.2 together, and falls back to TLS 1.0 alone if the
				// runtime rejects that combination. The callback then accepts a server certificate
				// only when there are no SSL policy errors.
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
			}
			catch
			{
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
			}
			ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
		}

		private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		internal void AppendExtParams(Dictionary<string, object> ps, Dictionary<string, object> ext_ps)
		{
			// Merging is skipped when either dictionary is null.
			if (ext_ps != null && ps != null)
			{
				DataUtility.AppendExtParams(ps, ext_ps);
			}
		}

		public bool Download(string affixid, string saveFilePath, Dictionary<string, object> ext_ps)
		{
			return Download((Progress)null, affixid, saveFilePath, ext_ps);
		}

		public bool Download(Progress p, string affixid, string saveFilePath, Dictionary<string, object> ext_ps)
		{
			SetDownloadProgress(this, p);
			// Background mode queues Method 1 together with the extra parameters, so QueueDownload
			// routes the entry back to this overload.
			if (BackgroundDownload)
			{
				//后台执行
				Dictionary<string, object> ps2 = new Dictionary<string, object>();
				AppendExtParams(ps2, ext_ps);
				ps2["Method"] = 1;
				ps2["affixid"] = affixid;
				ps2["saveFilePath"] = saveFilePath;
				string fileSavePath = string.IsNullOrEmpty(QueueFilePath) ? saveFilePath : QueueFilePath;
				FrmUploadQueue.AddDownloadFile(QueueGroupName, QueueCreateTime, fileSavePath, ps2);
				return true;
			}
			else
			{
				// The size for progress comes from the sys_filesize column, and the file is
				// fetched from the user API with action download and the current token. There is
				// no catch here, so an unknown id or a transfer error throws to the caller. True
				// means only that the transfer call returned.
				DataRow dr = GetSysFileInfo(affixid);
				using (EZWebClient webClient = new EZWebClient())
				{
					long fileSize = Convert.ToInt64(dr["sys_filesize"]);
					Dictionary<string, object> ps2 = new Dictionary<string, object>();
					AppendExtParams(ps2, ext_ps);
					ps2["affixid"] = affixid;
					ps2["token"] = WebService.s_Token;
					ps2["action"] = "download";
					WebService.SetWebClientHeader(webClient, "file_download", ps2, true);
					DownloadFileEncoding(webClient, DataService.UserAPIServiceUrl, fileSize, saveFilePath);
				}
				return true;
			}
		}

		public static string GetOpenUser(string filepath)
		{
			try
			{
				return "";
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return "";
			}
		}

		/// <summary>
		/// Sequential Unicode layout of the shell file-operation structure. As a class, it is
		/// passed by reference, matching the In/Out parameter of SHFileOperation. DeleteToRecycle
		/// sets only wFunc, pFrom, pTo and fFlags.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public class _SHFILEOPSTRUCT
		{
			public IntPtr hwnd;
			public uint wFunc;
			public string pFrom;
			public string pTo;
			public ushort fFlags;
			public int fAnyOperationsAborted;
			public IntPtr hNameMappings;
			public string lpszProgressTitle;
		}
		#endregion
	}
}
