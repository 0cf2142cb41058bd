/*
 * Repoints a drawing's external references and raster images to paths resolved against a project
 * directory, then reloads the changed xrefs. It also runs a save-as conversion: it opens the
 * drawing and sends a command, while a worker thread waits for the save dialog and fills it in. It
 * detects the host product from the registry, wraps form display, applies UCS rotations and reads
 * or writes the FRAME variable. Product detection caches its outcome in s_stateCount, s_stateText
 * and s_stateFlag, and ConvertT3Async reads s_stateFlag, so the command it sends depends on
 * whether CheckIsInTangent ran first. The form helpers raise s_stateFlag2 while each show call
 * runs, and IsModalDialogVisible reports that flag.
 */
using SYNEVAN.FenraDex.Forms;
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SYNEVAN.FenraDex.CADExt
{
	public static partial class CadUtility
	{
		/// <summary>
		/// Returns the ids of directly attached xref block records whose PathName changed, an empty
		/// collection when nothing changed, and null when the file is missing or no database was
		/// obtained. Errors are logged rather than thrown; if one occurs after the collection
		/// exists, the ids gathered so far are still returned.
		/// </summary>
		public static ObjectIdCollection UpdateXrefFullPath(string prjNameDirectory, string dwgFilePath)
		{
			bool isTempDatabase = false;
			Database dwgFileDatabase = null;
			ObjectIdCollection objectIdCollection = null;
			if (!File.Exists(dwgFilePath))
			{
				return null;
			}

			List<DataRow> list = new List<DataRow>();
			Document doc = DwgHelper.GetArxDocument(dwgFilePath);
			try
			{
				using (DwgLocker dwgLocker = new DwgLocker(dwgFilePath))
				{
					// Only a database flagged as temporary here is disposed in the finally block;
					// any other database is left open.
					dwgFileDatabase = DwgHelper.GetDatabase(dwgFilePath, out isTempDatabase, true);
					if (dwgFileDatabase == null)
					{
						return null;
					}
					using (DwgTransaction dwgTransaction = new DwgTransaction(dwgFileDatabase, dwgLocker))
					{
						try
						{
							objectIdCollection = new ObjectIdCollection();
							// The project directory passed in is replaced by the value
							// CheckPrjNameDirectory derives from the drawing path, and that value
							// drives both xref and raster path resolution below.
							prjNameDirectory = BIMHelper.CheckPrjNameDirectory(dwgFilePath, prjNameDirectory);
							// useArx is true when no open Document was found for this path, and it
							// is passed on to the graph builder.
							bool useArx = doc == null;
							XrefGraph hostGraph = DwgHelper.GetHostDwgXrefGraph(dwgFileDatabase, useArx);
							if (hostGraph != null)
							{
								// Node 0 of an XrefGraph is the host drawing itself, so the loop
								// starts at 1 and visits only referenced drawings.
								for (int i = 1; i < hostGraph.NumNodes; i++)
								{
									XrefGraphNode xrefNode = hostGraph.GetXrefNode(i);
									// Opened for write up front because PathName may be assigned
									// below; records that are not xrefs are left unchanged.
									BlockTableRecord blockTableRecord = (BlockTableRecord)dwgTransaction.GetObject(xrefNode.BlockTableRecordId, OpenMode.ForWrite);
									if (DwgHelper.IsXrefBlockTableRecord(blockTableRecord))
									{
										BlockTableRecord xref = blockTableRecord;
										string pathName = blockTableRecord.PathName;
										bool isNested = xrefNode.IsNested;
										string xrefFullPath = GetXrefFullPath(dwgFilePath, blockTableRecord.PathName, prjNameDirectory);
										BlockReference blockReference = null;
										ObjectIdCollection blockReferenceIds = blockTableRecord.GetBlockReferenceIds(true, false);
										if (blockReferenceIds.Count > 0)
										{
											blockReference = (dwgTransaction.GetObject(blockReferenceIds[0], OpenMode.ForRead) as BlockReference);
										}
										// Nested references are skipped, so only xrefs attached
										// directly to this drawing get a new PathName.
										if (!isNested)
										{
											// A change needs a resolved path that differs ignoring
											// case. For example, a resolved path that differs from
											// the stored one only in letter case leaves both the
											// record and the collection untouched, so no reload is
											// triggered for it.
											if (!string.IsNullOrEmpty(xrefFullPath) && !xrefFullPath.Equals(blockTableRecord.PathName, StringComparison.OrdinalIgnoreCase))
											{
												blockTableRecord.PathName = xrefFullPath;
												objectIdCollection.Add(blockTableRecord.Id);
											}
										}
									}
								}
							}
							// The raster pass has its own try, so a failure there is logged while
							// the xref path changes made above are still committed.
							try
							{
								DBDictionary rasterImageDefs = DwgHelper.GetRasterImageDefs(dwgFileDatabase, dwgTransaction);
								if (rasterImageDefs != null)
								{
									foreach (DBDictionaryEntry dBDictionaryEntry in rasterImageDefs)
									{
										string text = null;
										// getRasterImageDef returns the definition for this entry
										// and writes the resolved path into text; a null
										// definition or an empty path skips the entry.
										RasterImageDef rasterImageDef = DwgHelper.getRasterImageDef(dwgTransaction, dBDictionaryEntry, ref text, dwgFilePath, prjNameDirectory);
										if (!(rasterImageDef == null))
										{
											if (!string.IsNullOrEmpty(text))
											{
												if (!text.Equals(rasterImageDef.SourceFileName, StringComparison.OrdinalIgnoreCase))
												{
													rasterImageDef.SourceFileName = text;
													// The new source name is kept even when the file is
													// absent or loading fails; load errors are ignored
													// so that one image cannot end the loop.
													try
													{
														if (File.Exists(text))
														{
															rasterImageDef.Load();
														}
													}
													catch
													{
													}
												}
											}
										}
									}
								}
							}
							catch (System.Exception ex)
							{
								Log.Write(ex);
							}
						}
						finally
						{
							// Committing in finally keeps every change made before an exception
							// inside this block.
							dwgTransaction.Commit();
						}
					}
				}
			}
			catch (System.Exception ex2)
			{
				Log.Write(ex2);
			}
			finally
			{
				if (isTempDatabase && dwgFileDatabase != null)
				{
					dwgFileDatabase.Dispose();
				}
				// The reload runs after the commit and after the locker is released, and only when
				// at least one xref path changed. Its failures are swallowed, so the collection is
				// still returned.
				try
				{
					if (objectIdCollection != null && objectIdCollection.Count > 0)
					{
						CadUtility.ReloadXrefFiles(dwgFilePath, objectIdCollection);
					}
				}
				catch
				{
				}
			}
			return objectIdCollection;
		}

		/// <summary>
		/// Builds a sibling path with "_new" before the extension, e.g. "plans\img.png" gives
		/// "plans\img_new.png".
		/// </summary>
		private static string GetNewRasterImageDefFile(string imageFileName)
		{
			string extension = Path.GetExtension(imageFileName);
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(imageFileName);
			return Path.Combine(Path.GetDirectoryName(imageFileName), fileNameWithoutExtension + "_new" + extension);
		}

		/// <summary>
		/// True only when the file exists and has at least one byte; a missing or empty file gives
		/// false.
		/// </summary>
		private static bool IsLessTham100KBFile(string path)
		{
			FileInfo fileInfo = new FileInfo(path);
			return fileInfo.Exists && fileInfo.Length > 0L;
		}

		/// <summary>
		/// Builds the conversion target next to the source, e.g. "plans\a.dwg" gives
		/// "plans\a_T3.dwg".
		/// </summary>
		public static string GetT3SavePath(string dwgFilePath)
		{
			string extension = Path.GetExtension(dwgFilePath);
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(dwgFilePath);
			return Path.Combine(Path.GetDirectoryName(dwgFilePath), fileNameWithoutExtension + "_T3" + extension);
		}

		/// <summary>
		/// Passes a callback that does nothing.
		/// </summary>
		public static void ConvertT3Async(string dwgFilePath)
		{
			ConvertT3Async(dwgFilePath, delegate
			{
			});
		}

		/// <summary>
		/// The synchronous part validates the file, deletes any earlier output, opens the drawing,
		/// queues the dialog worker and sends the command, then returns; the worker finishes later
		/// on a pool thread. Exceptions in the synchronous part are logged and shown to the user.
		/// </summary>
		public static void ConvertT3Async(string dwgFilePath, System.Windows.Forms.MethodInvoker doComplated)
		{
			try
			{
				if (!DwgHelper.IsDWGFile(dwgFilePath))
				{
					return;
				}
				BIMDesignPanel bdp = BIMDesignPanel.Instance;
				// Any file at the target path is removed before the conversion, so the path typed
				// into the dialog names no existing file.
				string text = GetT3SavePath(dwgFilePath);
				if (File.Exists(text))
				{
					File.Delete(text);
				}
				string text2;
				text2 = "另存为";
				// text2 is the dialog title used by both this pre-check and the worker; if a
				// window with it is already open, a message is sent to it before the drawing is
				// opened.
				IntPtr intPtr = BIMHelper.FindWindow(null, text2);
				if (intPtr != IntPtr.Zero)
				{
					BIMHelper.SendMessage(intPtr, 16u, 0, null);
				}
				OpenDocument(dwgFilePath);
				// Timing: wait 1 s, poll up to 50 times at 100 ms intervals (about 5 s), then wait
				// another 1 s. intPtr is captured from the enclosing method, so the worker
				// overwrites it; if it is still zero after polling, the worker does nothing more.
				ThreadPool.QueueUserWorkItem(delegate(object obj)
				{
					Thread.Sleep(1000);
					int i = 0;
					while (i < 50)
					{
						intPtr = BIMHelper.FindWindow(null, text2);
						if (intPtr != IntPtr.Zero)
						{
							break;
						}
						i++;
						Thread.Sleep(100);
					}
					Thread.Sleep(1000);
					if (intPtr != IntPtr.Zero)
					{
						// Which message goes to the found window depends on the drawing's save
						// type: ModelOnly gets one message, every other type gets another.
						SaveType modelAndPaperSpaceType = BIMHelper.GetModelAndPaperSpaceType(dwgFilePath);
						if (modelAndPaperSpaceType == SaveType.ModelOnly)
						{
							BIMHelper.SendMessage(intPtr, 268u, 32, null);
						}
						else
						{
							BIMHelper.SendMessage(intPtr, 13u, 0, null);
						}
						Thread.Sleep(1000);
						// "#32770" is the standard Win32 dialog window class, so this second
						// lookup matches the dialog by class and title; for ModelSpaceAndLayouts
						// the dialog is disabled before its fields are filled.
						IntPtr hDialog = BIMHelper.FindWindow("#32770", text2);
						if (hDialog != IntPtr.Zero)
						{
							if (modelAndPaperSpaceType == SaveType.ModelSpaceAndLayouts)
							{
								BIMHelper.EnableWindow(hDialog, false);
							}
							// The target path is written into the dialog's first Edit child, and
							// the same path is recorded on the design panel when an instance
							// exists.
							IntPtr intPtr2 = BIMHelper.FindWindowEx(hDialog, IntPtr.Zero, "Edit", null);
							StringBuilder stringBuilder = new StringBuilder();
							BIMHelper.SendMessage(intPtr2, 12u, 4096, stringBuilder);
							stringBuilder.Length = 0;
							stringBuilder.Append(text);
							if (bdp != null)
							{
								bdp.SaveConvertT3Path = text;
							}
							BIMHelper.SendMessage(intPtr2, 48u, 0, null);
							BIMHelper.SendMessage(intPtr2, 12u, stringBuilder.Length, stringBuilder);
							// The button is looked up by three captions in turn, and the first
							// non-zero handle wins; if none is found, no message is sent to a
							// button.
							IntPtr intPtr3 = BIMHelper.FindWindowEx(hDialog, IntPtr.Zero, "Button", "保存(&S)");
							if (intPtr3 == IntPtr.Zero)
							{
								intPtr3 = BIMHelper.FindWindowEx(hDialog, IntPtr.Zero, "Button", "保存(S)");
							}
							if (intPtr3 == IntPtr.Zero)
							{
								intPtr3 = BIMHelper.FindWindowEx(hDialog, IntPtr.Zero, "Button", "确定");
							}
							if (intPtr3 != IntPtr.Zero)
							{
								BIMHelper.SendMessage(intPtr3, 513u, 1, null);
								BIMHelper.SendMessage(intPtr3, 514u, 1, null);
							}
						}
					}
				});
				string text3;
				if (CadUtility.s_stateFlag)
				{
					text3 = "tElevation";
				}
				else
				{
					text3 = "Elevation";
				}
				// The command is sent only after the worker is queued, so the polling is already
				// running when the save dialog opens. The command name depends on s_stateFlag, which the
				// registry checks set.
				SendCommand(text3 + "\n");
			}
			catch (System.Exception ex)
			{
				Log.Write(ex);
				BIMHelper.ShowMessage(ex.Message);
			}
		}

		private static bool CheckProfiles()
		{
			// s_stateCount is a tri-state cache: -1 means not checked yet, 0 means not found and 1 means
			// found. Once it leaves -1 the registry is not read again.
			if (CadUtility.s_stateCount < 0)
			{
				CadUtility.s_stateCount = 0;
				RegistryKey profilesRegistryKey = DwgHelper.GetProfilesRegistryKey();
				// GetValue(null) reads the key's default value, the current profile name. A name
				// starting with any of the three prefixes counts as found and is kept whole in
				// s_stateText; e.g. "xFit-2014-G2" matches the third prefix, giving count 1 and a
				// false flag.
				object value = profilesRegistryKey.GetValue(null);
				if (value != null)
				{
					string text = value.ToString();
					if (text.StartsWith("xFit-Current-G", StringComparison.OrdinalIgnoreCase) ||
						text.StartsWith("xFit-Current-P", StringComparison.OrdinalIgnoreCase) ||
						text.StartsWith("xFit-2014-G", StringComparison.OrdinalIgnoreCase))
					{
						CadUtility.s_stateCount = 1;
						CadUtility.s_stateText = text;
						// s_stateFlag is true only for the exact profile name "xFit-Current-G". It selects
						// the "tElevation" command over "Elevation".
						CadUtility.s_stateFlag = string.Equals(CadUtility.s_stateText, "xFit-Current-G", StringComparison.OrdinalIgnoreCase);
					}
				}
			}
			return CadUtility.s_stateCount == 1;
		}

		/// <summary>
		/// Returns true when either the LastProduct value or the current profile matches a known
		/// product. The answer is cached in s_stateCount, and the last registry read that matched
		/// sets s_stateText and s_stateFlag.
		/// </summary>
		public static bool CheckIsInTangent()
		{
			if (CadUtility.s_stateCount < 0)
			{
				CadUtility.s_stateCount = 0;
				RegistryKey generalSettingRegistryKey = DwgHelper.GetGeneralSettingRegistryKey();
				object value = generalSettingRegistryKey.GetValue("LastProduct");
				if (value != null)
				{
					int num = -1;
					string other = "xTangent 2017";
					string other2 = "xTangent 2017-P";
					string text = value.ToString();
					int num2 = text.IndexOf(other, StringComparison.OrdinalIgnoreCase);
					int num3 = text.IndexOf(other2, StringComparison.OrdinalIgnoreCase);
					// Only positions above 0 count, so a product name at the very start of the
					// value is treated as not found. When both names occur, the position of
					// "xTangent 2017" is used.
					if (num2 > 0)
					{
						num = num2;
					}
					else if (num3 > 0)
					{
						num = num3;
					}
					if (num > 0)
					{
						CadUtility.s_stateCount = 1;
						// The text after the product name up to the next backslash becomes s_stateText.
						// s_stateFlag is set when it equals s_LastProductFirstKey.
						string needCheckKey = text.Substring(num + other.Length);
						CadUtility.s_stateText = needCheckKey.Split(new char[]
						{
							'\\'
						})[0];
						CadUtility.s_stateFlag = string.Equals(CadUtility.s_stateText, CadUtility.s_LastProductFirstKey, StringComparison.OrdinalIgnoreCase);
					}
				}
				// With no match the cache goes back to unchecked, so the profile check below reads
				// the registry once.
				if (CadUtility.s_stateCount < 1)
				{
					CadUtility.s_stateCount = -1;
				}
			}
			// On later calls the cached 0 reaches CheckProfiles, which returns false without
			// reading the registry.
			if (CadUtility.s_stateCount < 1)
			{
				CadUtility.CheckProfiles();
			}
			return CadUtility.s_stateCount == 1;
		}

		/// <summary>
		/// Returns 1 when the variable reads as null, and 0 when reading or converting it throws.
		/// </summary>
		public static int GetImageFrame()
		{
			int result;
			try
			{
				object systemVariable = Application.GetSystemVariable("FRAME");
				if (systemVariable == null)
				{
					result = 1;
				}
				else
				{
					result = Convert.ToInt32(systemVariable);
				}
			}
			catch (System.Exception ex)
			{
				Log.Write(ex);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// MIRRTEXT is always set opposite to the frame state: 1 when FRAME becomes 0, and 0 for
		/// any other FRAME value. Failures are logged, and one may leave MIRRTEXT changed but FRAME
		/// not.
		/// </summary>
		public static void SetImageFrame(int value)
		{
			try
			{
				if (value == 0)
				{
					Application.SetSystemVariable("MIRRTEXT", 1);
					Application.SetSystemVariable("FRAME", 0);
				}
				else
				{
					Application.SetSystemVariable("MIRRTEXT", 0);
					Application.SetSystemVariable("FRAME", value);
				}
			}
			catch (System.Exception ex)
			{
				Log.Write(ex);
			}
		}

		/// <summary>
		/// True only while one of the show helpers below is running: for the whole blocking call in
		/// the modal helpers, and only during the show call in the modeless ones.
		/// </summary>
		internal static bool IsModalDialogVisible
		{
			get
			{
				return CadUtility.s_stateFlag2;
			}
		}

		public static IntPtr GetMainWindowHandle()
		{
			return Application.MainWindow.Handle;
		}

		/// <summary>
		/// A form that already has an Owner is simply made visible. An unowned form that is already
		/// visible is left as it is. Otherwise the icon is set, and the form is shown owned by the
		/// form GetVisibleForm returns; if that is null, its location is checked and the host shows
		/// it.
		/// </summary>
		public static void ShowModelessDialog(System.Windows.Forms.Form frm)
		{
			try
			{
				if (frm.Owner != null)
				{
					frm.Visible = true;
				}
				else
				{
					if (frm.Visible)
					{
						return;
					}
					// s_stateFlag2 is raised only while the call is in progress and cleared in finally, so
					// IsModalDialogVisible stays true only during the show call.
					CadUtility.s_stateFlag2 = true;
					BaseForm.CheckSetIcon(frm);
					System.Windows.Forms.Form visibleForm = BaseForm.GetVisibleForm(frm);
					if (visibleForm == null)
					{
						BaseForm.CheckLocation(frm);
						Application.ShowModelessDialog(frm);
					}
					else
					{
						frm.Show(visibleForm);
					}
				}
			}
			finally
			{
				CadUtility.s_stateFlag2 = false;
			}
		}

		/// <summary>
		/// Unlike the one-argument overload there is no Visible check, and owner is used only when
		/// the host shows the form.
		/// </summary>
		public static void ShowModelessDialog(System.Windows.Forms.IWin32Window owner, System.Windows.Forms.Form frm)
		{
			try
			{
				if (frm.Owner != null)
				{
					frm.Visible = true;
				}
				else
				{
					CadUtility.s_stateFlag2 = true;
					BaseForm.CheckSetIcon(frm);
					System.Windows.Forms.Form visibleForm = BaseForm.GetVisibleForm(frm);
					if (visibleForm == null)
					{
						BaseForm.CheckLocation(frm);
						Application.ShowModelessDialog(owner, frm);
					}
					else
					{
						frm.Show(visibleForm);
					}
				}
			}
			finally
			{
				CadUtility.s_stateFlag2 = false;
			}
		}

		/// <summary>
		/// Returns the result from the host dialog, or from ShowDialog owned by the visible form
		/// GetVisibleForm returns.
		/// </summary>
		public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form frm)
		{
			System.Windows.Forms.DialogResult result;
			try
			{
				CadUtility.s_stateFlag2 = true;
				BaseForm.CheckSetIcon(frm);
				System.Windows.Forms.Form visibleForm = BaseForm.GetVisibleForm(frm);
				if (visibleForm == null)
				{
					BaseForm.CheckLocation(frm);
					result = Application.ShowModalDialog(frm);
				}
				else
				{
					result = frm.ShowDialog(visibleForm);
				}
			}
			finally
			{
				CadUtility.s_stateFlag2 = false;
			}
			return result;
		}

		public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.IWin32Window owner, System.Windows.Forms.Form frm)
		{
			System.Windows.Forms.DialogResult result;
			try
			{
				CadUtility.s_stateFlag2 = true;
				BaseForm.CheckSetIcon(frm);
				System.Windows.Forms.Form visibleForm = BaseForm.GetVisibleForm(frm);
				if (visibleForm == null)
				{
					BaseForm.CheckLocation(frm);
					result = Application.ShowModalDialog(owner, frm);
				}
				else
				{
					result = frm.ShowDialog(visibleForm);
				}
			}
			finally
			{
				CadUtility.s_stateFlag2 = false;
			}
			return result;
		}

		/// <summary>
		/// True only in model space when CheckIsWCSDir reports that the UCS x-direction is not the
		/// world one.
		/// </summary>
		public static bool IsUseUCSMatrix(Database db)
		{
			return CurrentIsModelSpace() && !DwgHelper.CheckIsWCSDir(db.Ucsxdir, 1);
		}

		/// <summary>
		/// GetAngleTo gives an unsigned angle from 0 to π, and the sign comes from the UCS
		/// x-direction's Y. E.g. Ucsxdir (0,1,0) gives +π/2, and both corners rotate about the box
		/// centre around Z.
		/// </summary>
		public static void CheckUCSMatrix(Database db, ref Point3d minPoint, ref Point3d maxPoint)
		{
			if (CadUtility.IsUseUCSMatrix(db))
			{
				Point3d centerPoint = DwgHelper.GetCenterPoint(minPoint, maxPoint);
				double num = db.Ucsxdir.GetAngleTo(Vector3d.XAxis);
				if (db.Ucsxdir.Y > 0.0)
				{
					num *= 1.0;
				}
				else
				{
					num *= -1.0;
				}
				Matrix3d transform = Matrix3d.Rotation(num, Vector3d.ZAxis, centerPoint);
				minPoint = minPoint.TransformBy(transform);
				maxPoint = maxPoint.TransformBy(transform);
			}
		}

		/// <summary>
		/// The sign here is the reverse of the box overload and the pivot is Ucsorg. E.g. Ucsxdir
		/// (0,1,0) gives −π/2, which moves Ucsorg+(0,1,0) to Ucsorg+(1,0,0).
		/// </summary>
		public static void CheckUCSMatrix(Database db, ref Point3d point)
		{
			if (CadUtility.IsUseUCSMatrix(db))
			{
				double num = db.Ucsxdir.GetAngleTo(Vector3d.XAxis);
				if (db.Ucsxdir.Y > 0.0)
				{
					num *= -1.0;
				}
				else
				{
					num *= 1.0;
				}
				Matrix3d transform = Matrix3d.Rotation(num, Vector3d.ZAxis, db.Ucsorg);
				point = point.TransformBy(transform);
			}
		}

		/// <summary>
		/// point must hold a double[] and is replaced by a new array; the UCS comes from the open
		/// document for dwgfile.
		/// </summary>
		public static void CheckUCSMatrix(string dwgfile, ref object point)
		{
			Document arxDocument = DwgHelper.GetArxDocument(dwgfile);
			Point3d point2 = new Point3d(point as double[]);
			CadUtility.CheckUCSMatrix(arxDocument.Database, ref point2);
			point = point2.ToArray();
		}

		/// <summary>
		/// Same sign rule as the box overload but pivots on Ucsorg; the entity is changed in place,
		/// so it must be open for write.
		/// </summary>
		public static void CheckUCSMatrix(Database db, Entity entity)
		{
			if (CadUtility.IsUseUCSMatrix(db))
			{
				double num = db.Ucsxdir.GetAngleTo(Vector3d.XAxis);
				if (db.Ucsxdir.Y > 0.0)
				{
					num *= 1.0;
				}
				else
				{
					num *= -1.0;
				}
				Matrix3d transform = Matrix3d.Rotation(num, Vector3d.ZAxis, db.Ucsorg);
				entity.TransformBy(transform);
			}
		}

		/// <summary>
		/// The two lists grow together, so the same index gives a text entity and the space name it
		/// was found in.
		/// </summary>
		private sealed class jh
		{
			public List<Entity> allTextEntitys;
			public List<string> allTextSpaces;
			/// <summary>
			/// Only MText and DBText objects are collected; every other object is ignored.
			/// </summary>
			internal void CollectText(DwgTransaction t, BlockTable bt, BlockTableRecord br, DBObject dbObj, string spn, System.ComponentModel.CancelEventArgs args)
			{
				if (dbObj is MText || dbObj is DBText)
				{
					Entity item = dbObj as Entity;
					this.allTextEntitys.Add(item);
					this.allTextSpaces.Add(spn);
				}
			}
		}
		/// <summary>
		/// Holds a database so a later callback can dispose of it.
		/// </summary>
		private sealed class ji
		{
			public Database db;
			internal void hwo()
			{
				this.db.Dispose();
			}
		}
		private sealed class jj
		{
			public Database db;
			internal void hwp()
			{
				this.db.Dispose();
			}
		}
		private sealed class jk
		{
			public Database db;
			internal void hwq()
			{
				this.db.Dispose();
			}
		}
		private sealed class jl
		{
			public Database db;
			internal void hwr()
			{
				this.db.Dispose();
			}
		}
		[Serializable]
		private sealed class jg
		{
			public static readonly CadUtility.jg hwk = new CadUtility.jg();
			public static System.Windows.Forms.MethodInvoker hwl;
		}
		private sealed class jm
		{
			/// <summary>
			/// A null or empty value turns off the exact layer-name match in AddCheckTextRow.
			/// </summary>
			public string eCheckLayer;
		}
		private sealed class jn
		{
			public DataTable dtData;
			public CadUtility.jm checkLayer;
		}
		private sealed class jo
		{
			public DwgTransaction trans;
			public CadUtility.jn updateInfo;
			/// <summary>
			/// Adds at most one row per object to updateInfo.dtData; exceptions are logged here, so
			/// one bad object does not stop the caller's walk.
			/// </summary>
			internal void AddCheckTextRow(DwgTransaction t, BlockTable bt, BlockTableRecord br, DBObject dbObj, string spn, System.ComponentModel.CancelEventArgs args)
			{
				try
				{
					string text = null;
					string textString = null;
					Entity entity = dbObj as Entity;
					if (entity == null)
					{
						return;
					}
					if (CadUtility.CheckIsCurveLineEntity(entity))
					{
						return;
					}
					if (CadUtility.CheckIsEZPointBlockReference(entity))
					{
						return;
					}
					// An entity qualifies by the NF or TZ layer test, or by an exact,
					// case-insensitive match with eCheckLayer.
					if (DwgHelper.CheckIsNFLayer(entity.Layer) || DwgHelper.CheckIsTZLayer(entity.Layer) ||
						(!string.IsNullOrEmpty(this.updateInfo.checkLayer.eCheckLayer) && this.updateInfo.checkLayer.eCheckLayer.Equals(entity.Layer, StringComparison.OrdinalIgnoreCase)))
					{
						if (CadUtility.CheckIsEZPointText(entity))
						{
							return;
						}
						text = entity.Layer;
						// Text-like entities add a row only when their text is non-empty; NF-layer
						// non-text entities add a row with null text.
						if (entity is MText || entity is DBText || entity is MLeader)
						{
							textString = DwgHelper.GetTextString(entity);
							if (!string.IsNullOrEmpty(textString))
							{
								CadUtility.GetRow(this.updateInfo.dtData, textString, text, entity, true);
							}
						}
						else if (DwgHelper.CheckIsNFLayer(entity.Layer))
						{
							CadUtility.GetRow(this.updateInfo.dtData, null, text, entity, true);
						}
						else
						{
							// Other entities are exploded: list2 gets text entities and only the
							// first one's string is used, while list is stored in the row's "key"
							// column.
							List<Entity> list = new List<Entity>();
							List<Entity> list2 = new List<Entity>();
							DwgHelper.ExplodeAndGetAllTextEntity(this.trans, dbObj, list2, list, this.updateInfo.checkLayer.eCheckLayer);
							if (list2.Count > 0)
							{
								textString = DwgHelper.GetTextString(list2[0]);
								if (!string.IsNullOrEmpty(textString))
								{
									// The last GetRow argument is true only when the entity's
									// layer equals the current check layer.
									bool flag = string.Equals(entity.Layer, ECheckPoint.GetCurrentCheckLayer(), StringComparison.OrdinalIgnoreCase);
									DataRow dataRow = CadUtility.GetRow(this.updateInfo.dtData, textString, text, entity, flag);
									if (dataRow != null)
									{
										dataRow["key"] = list;
									}
								}
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					Log.Write(ex);
				}
			}
		}
		private sealed class jp
		{
			public string prjNameDir;
			public string print_title;
			public string dwgFilePath;
		}
		private sealed class jq
		{
			public System.Collections.Hashtable printParams;
			public System.Windows.Forms.TreeNode currentNode;
			public List<long> blockRefHandles;
			public System.Windows.Forms.MethodInvoker do_show_print_form_multifiles;
			public CadUtility.jp printData;
			/// <summary>
			/// With no DWG path, or a path that is not a DWG file, the form offers file selection;
			/// otherwise it is set up for that single file. It then either shows itself with the
			/// block handles or prints automatically, depending on ShowDwgPrintDialog.
			/// </summary>
			internal void ShowPrintForm()
			{
				CadUtility.jr l_65 = new CadUtility.jr();
				l_65.frmPrint = new SYNEVAN.FenraDex.CADExt.Forms.FrmPrint();
				l_65.frmPrint.PrjNameDir = this.printData.prjNameDir;
				l_65.frmPrint.PrintParams = this.printParams;
				l_65.frmPrint.CurrentNode = this.currentNode;
				l_65.frmPrint.ModuleID = ProjectMenu.CurrentNavGuid;
				l_65.frmPrint.IsTopSignatureMenu = ProjectMenu.IsTopSignatureMenu;
				l_65.frmPrint.IsDigitalPlot = BIMHelper.CheckIsDigitalPlotMenu();
				if (this.currentNode != null)
				{
					l_65.frmPrint.CatalogSpecName = BIMHelper.GetSpecName(this.currentNode);
				}
				if (!string.IsNullOrEmpty(this.printData.print_title))
				{
					l_65.frmPrint.Text = this.printData.print_title;
				}
				if (string.IsNullOrEmpty(this.printData.dwgFilePath))
				{
					l_65.frmPrint.ShowSelectFiles();
				}
				else if (!BIMHelper.IsDWGFile(this.printData.dwgFilePath))
				{
					l_65.frmPrint.ShowSelectFiles();
				}
				else
				{
					l_65.frmPrint.DwgFilePaths = new string[]
					{
						this.printData.dwgFilePath
					};
					l_65.frmPrint.ShowPrintSetting(false);
				}
				l_65.frmPrint.FormClosing += new System.Windows.Forms.FormClosingEventHandler(l_65.FrmPrint_FormClosing);
				l_65.frmPrint.AfterPrint += new System.EventHandler(l_65.FrmPrint_AfterPrint);
				if (BIMHelper.ShowDwgPrintDialog)
				{
					l_65.frmPrint.BlockRefHandles = this.blockRefHandles;
					l_65.frmPrint.Show();
				}
				else
				{
					l_65.frmPrint.AutoPrint();
				}
			}
			internal void ShowPrintFormByMsgFlag()
			{
				// Flag 1 asks for a block selection and prints only if handles come back; flag 2
				// prints with no handles; any other value does nothing. The static constructor
				// sets the flag to 1.
				if (CadUtility.s_PrintMsg_Flag == 1)
				{
					CadUtility.SelectBlockRefsContinuity(this.printData.dwgFilePath, ref this.blockRefHandles);
					if (this.blockRefHandles != null)
					{
						this.do_show_print_form_multifiles();
					}
				}
				else if (CadUtility.s_PrintMsg_Flag == 2)
				{
					this.blockRefHandles = null;
					this.do_show_print_form_multifiles();
				}
			}
		}
		private sealed partial class jr
		{
			public SYNEVAN.FenraDex.CADExt.Forms.FrmPrint frmPrint;
			/// <summary>
			/// Files are closed only when the form holds more than one drawing path; a failure is
			/// logged and does not block the close.
			/// </summary>
			internal void FrmPrint_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
			{
				try
				{
					// Extra drawings opened for a multi-drawing print are closed with the form.
					if (this.frmPrint.DwgFilePaths != null && this.frmPrint.DwgFilePaths.Length > 1)
					{
						foreach (string fn in this.frmPrint.NeedCloseFiles)
						{
							CadUtility.Close(fn);
						}
					}
				}
				catch (Exception ex)
				{
					Log.Write(ex);
				}
			}
			/// <summary>
			/// Stores the form title as the print file name before DoAfterPrint runs; errors are
			/// logged and also shown to the user.
			/// </summary>
			internal void FrmPrint_AfterPrint(object sender, EventArgs e)
			{
				try
				{
					if (this.frmPrint.PrintParams != null)
					{
						this.frmPrint.PrintParams[Model.Constants.Keys.PrintFileName] = this.frmPrint.Text;
						BIMSession.Create().DoAfterPrint(this.frmPrint.PrintParams);
					}
				}
				catch (Exception ex)
				{
					Log.Write(ex);
					BIMHelper.ShowMessage("更新打印流程失败：" + ex.Message);
				}
			}
		}
		/// <summary>
		/// Sets every static field before first use; s_PrintMsg_Flag starts at 1, so the print path
		/// asks for a block selection unless the flag is changed.
		/// </summary>
		static CadUtility()
		{
			CadUtility.s_currentThread = new Dictionary<int, IntPtr>();
			CadUtility.htv = false;
			CadUtility.htw = new object();
			CadUtility.htx = new List<string>();
			CadUtility.hty = null;
			CadUtility.huk = new object();
			CadUtility.hul = new List<string>();
			CadUtility.s_cacheSet = null;
			CadUtility.s_cacheTable1 = null;
			CadUtility.s_cacheTable2 = null;
			CadUtility.s_cacheTable3 = null;
			CadUtility.s_cacheLocker = new object();
			CadUtility.s_AllBlockList = null;
			CadUtility.s_file_refs = new Dictionary<string, DataSet>();
			CadUtility.s_NonPlottablePropertys = null;
			CadUtility.s_savedView = null;
			CadUtility.s_PrintMsg_Flag = 1;
			CadUtility.s_PrintMsg_Ignore = false;
			CadUtility.s_stateFlag = false;
			// s_stateCount starts at -1, so the first product check reads the registry.
			CadUtility.s_stateCount = -1;
			CadUtility.s_stateText = null;
			CadUtility.c_ArxDialogLock = new object();
			CadUtility.s_stateFlag2 = false;
		}
		private static bool htv;
		private static object htw;
		private static List<string> htx;
		private static object hty;
		private static object huk;
		private static List<string> hul;
	}
}
