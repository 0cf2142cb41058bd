/*
 * Fills the system configuration dialog from stored settings when the form loads. The
 * configuration DataSet is fetched once, and each control's value is then looked up by a string
 * key, usually with a fallback default. Text values are copied as they are, "true"/"false" strings
 * become check states, and numeric strings become indexes, decimals or radio choices. Assignments
 * run top to bottom inside one try block, then hand the same DataSet to LoadOtherConfigs. The
 * first exception ends the loading: controls after that point keep their designer values, and the
 * error is logged and shown to the user.
 */
using System;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using SYNEVAN.FenraDex.CADExt.DatabasePart;
using SYNEVAN.FenraDex.CADExt.Model;
using SYNEVAN.FenraDex.CADExt.Properties;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    public partial class FrmSysConfig : FenraDex.Forms.BaseForm
    {
        /// <summary>
        /// Overrides the form's load step so controls are populated before the dialog is first
        /// shown; it returns nothing and reports failures itself rather than throwing to the
        /// caller.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Calling the base first raises the Load event, so any Load handlers run before the
            // stored values below are written into the controls.
            base.OnLoad(e);

            // A single try covers every assignment, so a bad stored value for one key (for example
            // a non-numeric index) skips all later keys, including LoadOtherConfigs.
            try
            {
                // Read once and reused for every lookup below, so all controls reflect the same
                // snapshot of the configuration store.
                DataSet ds = DataUtility.GetBIMConfigs();

                string sel;
                // The two unit checkboxes are driven from one key; a stored value that is neither
                // exact string (comparison is case-sensitive) leaves both unchecked.
                sel = BIMConfig.GetConfigValue(ds, "cblUnit", "MilliMeters");
                chkMMeter.Checked = (sel == "MilliMeters");
                chkMeter.Checked = (sel == "Meters");

                chkAcceptDwgFile.Checked = BIMConfig.GetConfigValue(ds, "chkAcceptDwgFile", "false") == "true";
                // With no default passed, the result depends on GetConfigValue's own fallback;
                // only the exact lowercase string "true" checks the box, so "True" or "1" reads as
                // unchecked.
                chkfElevationDimVisible.Checked = BIMConfig.GetConfigValue(ds, "chkfElevationDimVisible") == "true";
                chkfPlanCirLegendImportAsDimLeader.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanCirLegendImportAsDimLeader") == "true";
                chkfDrawMaterialLimitLine.Checked = BIMConfig.GetConfigValue(ds, "chkfDrawMaterialLimitLine") == "true";
                chkfPlanMarkeVisibilityFollowLevel.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanMarkeVisibilityFollowLevel") == "true";
                chkfPlanHideMark4NotifyLine.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanHideMark4NotifyLine") == "true";

                // Radio pair from one key: "0" selects the first, "1" the second, and any other
                // value sets both to unchecked.
                string strLabelType = BIMConfig.GetConfigValue(ds, "rbfPlanLabelType");
                rbfPlanLabelType0.Checked = strLabelType == "0";
                rbfPlanLabelType1.Checked = strLabelType == "1";
                tbfPlanLabelLayer.Text = BIMConfig.GetConfigValue(ds, "tbfPlanLabelLayer");
                tbfPlanLabelTextStyle.Text = BIMConfig.GetConfigValue(ds, "tbfPlanLabelTextStyle");
                tbfPlanLabelBlock.Text = BIMConfig.GetConfigValue(ds, "tbfPlanLabelBlock", "");
                string strLabelPosition = BIMConfig.GetConfigValue(ds, "cbofPlanLabelPosition", "0");
                // An empty value maps to -1 (no selection); a non-numeric value makes
                // Convert.ToInt32 throw, which jumps to the catch block and abandons the rest of
                // the load.
                cbofPlanLabelPosition.SelectedIndex = String.IsNullOrEmpty(strLabelPosition) ? -1 : Convert.ToInt32(strLabelPosition);
                tbfPlanLabelPrefix.Text = BIMConfig.GetConfigValue(ds, "tbfPlanLabelPrefix", "");
                tbfPlanLabelSuffix.Text = BIMConfig.GetConfigValue(ds, "tbfPlanLabelSuffix", "");

                chkfPlanAnnCheckBlk.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanAnnCheckBlk") == "true";
                chkfDwgRenameAddStructPlanName.Checked = BIMConfig.GetConfigValue(ds, "chkfDwgRenameAddStructPlanName") == "true";
                chkfDwgRenameAddCol.Checked = BIMConfig.GetConfigValue(ds, "chkfDwgRenameAddCol") == "true";
                chkfElevationRebarsUseDefinedRadius.Checked = BIMConfig.GetConfigValue(ds, "chkfElevationRebarsUseDefinedRadius") == "true";
                // The stored number is parsed with decimal.Parse under the current culture; an
                // empty value becomes 0 rather than the "5.0" default, since the default only
                // applies when the key yields nothing.
                string fnbr = BIMConfig.GetConfigValue(ds, "tbValue", "5.0");
                tbValue.Value = string.IsNullOrEmpty(fnbr) ? 0 : decimal.Parse(fnbr);

                chkfPlanShowCheckOnlyOverlappingArea.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanShowCheckOnlyOverlappingArea") == "true";
                chkfPlanShowCheckLayerState.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanShowCheckLayerState") == "true";
                chkfPlanShowProcessTextValid.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanShowProcessTextValid") == "true";
                chkfPlanShowUseGraph.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanShowUseGraph") == "true";
                tbfPlanShowRetLayer.Text = BIMConfig.GetConfigValue(ds, "tbfPlanShowRetLayer");
                // The defaults passed here are layer-name strings used only when the key has no
                // stored value; they are copied verbatim into the text boxes.
                tbfPlanShowRetLayerProcessText.Text = BIMConfig.GetConfigValue(ds, "tbfPlanShowRetLayerProcessText", "DEMOSHOW-校审用");
                tbfPlanShowRetLayerLineProcessText.Text = BIMConfig.GetConfigValue(ds, "tbfPlanShowRetLayerLineProcessText", "DEMOSHOW-校审用线和文字");
                tbfPlanShowRetProcessExplodedMTextLayerStr.Text = BIMConfig.GetConfigValue(ds, "tbfPlanShowRetProcessExplodedMTextLayerStr", "DEMOSHOW-校审用修改多段文字");
                chkfPlanAnnotationCheckIfSimilar.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanAnnotationCheckIfSimilar") == "true";
                chkfPlanShowCopyContent.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanShowCopyContent") == "true";
                chkfPlanShowTextValid.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanShowTextValid") == "true";
                chkfPlanShowPolylineValid.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanShowPolylineValid") == "true";
                chkfPlanShowLineValid.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanShowLineValid") == "true";
                chkfPlanShowArcValid.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanShowArcValid") == "true";
                chkfPlanShowCircleValid.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanShowCircleValid") == "true";
                cbfPlanShowOtherselections.Checked = BIMConfig.GetConfigValue(ds, "cbfPlanShowOtherselections") == "true";
                tbfPlanShowOtherselections.Text = BIMConfig.GetConfigValue(ds, "tbfPlanShowOtherselections");
                tbfPlanShowOtherselectionsDesc.Text = BIMConfig.GetConfigValue(ds, "tbfPlanShowOtherselectionsDesc", "其他");
                // The default is a single comma-separated keyword list held as one string; this
                // method does not split it.
                tbfPlanShowOtherselectionsKeywords.Text = BIMConfig.GetConfigValue(ds, "tbfPlanShowOtherselectionsKeywords", "部分,钢筋,标高,高程,层高,配筋,钢板,墙板,加强筋,板带,墙身钢筋,配筋率,段落");
                chkfPlanDocCheckIfSameLocationLabelLine.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanDocCheckIfSameLocationLabelLine") == "true";
                tbfPlanCheckShowLayers.Text = BIMConfig.GetConfigValue(ds, "tbfPlanCheckShowLayers", "");
                tbfPlanCheckShowExcludeLayers.Text = BIMConfig.GetConfigValue(ds, "tbfPlanCheckShowExcludeLayers", "");
                chkfPlanCheckShowSpacesXyonlyCheck.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanCheckShowSpacesXyonlyCheck", "false") == "true";
                chkfPlanCheckShowCable.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanCheckShowCable", "false") == "true";
                chkfPlanCheckShowRebar.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanCheckShowRebar", "false") == "true";
                chkfPlanCheckShowHatch.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanCheckShowHatch", "false") == "true";
                chkfPlanCheckShowImage.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanCheckShowImage", "false") == "true";
                chkfPlanCheckShowLeader.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanCheckShowLeader", "false") == "true";
                chkfPlanDocCheckStringsInOneLocationRows.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanDocCheckStringsInOneLocationRows") == "true";
                chkfPlanDocCheckMtextInOneLocation.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanDocCheckStringsInOneLocation") == "true";
                chkfPlanCircle2Frame.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanCircle2Frame") == "true";
                chkfElevationMarkVisibilityFollowLevel.Checked = BIMConfig.GetConfigValue(ds, "chkfElevationMarkVisibilityFollowLevel") == "true";
                ckbMarkOuterWallCompStair.Checked = BIMConfig.GetConfigValue(ds, "ckbMarkOuterWallCompStair") == "true";
                tbfCurveSimilarLayer.Text = BIMConfig.GetConfigValue(ds, "tbfCurveSimilarLayer");
                tbfCurveSimilarTolerance.Text = BIMConfig.GetConfigValue(ds, "tbfCurveSimilarTolerance", "");

                string strCurveSimilarMode = BIMConfig.GetConfigValue(ds, "rbfCurveSimilarMode", "0");
                rbfCurveSimilarMode0.Checked = strCurveSimilarMode == "0";
                rbfCurveSimilarMode1.Checked = strCurveSimilarMode == "1";

                chkfPlanSlabEraseDupEdges.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanSlabEraseDupEdges") == "true";
                chkfPlanDoorWindowCheckIfNearWallEdge.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanDoorWindowCheckIfNearWallEdge") == "true";
                chkfPlanReCountBeamNumBySortingLoc.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanReCountBeamNumBySortingLoc") == "true";
                chkfCurveSimiliazeCheckChildAttribDefTag.Checked = BIMConfig.GetConfigValue(ds, "chkfCurveSimiliazeCheckChildAttribDefTag") == "true";
                chkfCurveSimilarCheckNoAppName.Checked = BIMConfig.GetConfigValue(ds, "chkfCurveSimilarCheckNoAppName") == "true";
                chkfCurveSimilarCheckExactArea.Checked = BIMConfig.GetConfigValue(ds, "chkfCurveSimilarCheckExactArea") == "true";
                // Unlike most flags, this one defaults to "true", so it starts checked when no
                // value is stored.
                chkfPlanCheckOnlyByBlockDefName.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanCheckOnlyByBlockDefName", "true") == "true";
                chkfPlanExplodeBlkJythAtributesToMText.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanExplodeBlkJythAtributesToMText", "false") == "true";
                chkfPlanInsertDemolitionNumExplodBlk.Checked = BIMConfig.GetConfigValue(ds, "chkfPlanInsertDemolitionNumExplodBlk", "false") == "true";
                chkCopyOnlyAnnsLinesCirsCheckIfOverlap.Checked = BIMConfig.GetConfigValue(ds, "chkCopyOnlyAnnsLinesCirsCheckIfOverlap", "false") == "true";
                chkHideOuterPlate.Checked = BIMConfig.GetConfigValue(ds, "chkHideOuterPlate") == "true";
                chkShowPlateRebar.Checked = BIMConfig.GetConfigValue(ds, "chkShowPlateRebar") == "true";
                chkDrawDim.Checked = BIMConfig.GetConfigValue(ds, "chkDrawDim") == "true";
                tbPlateRebarLayer.Text = BIMConfig.GetConfigValue(ds, "tbPlateRebarLayer");
                chkShowSlabReinforce.Checked = BIMConfig.GetConfigValue(ds, "chkShowSlabReinforce") == "true";
                chkDrawSupportBeam.Checked = BIMConfig.GetConfigValue(ds, "chkDrawSupportBeam") == "true";
                chkShowFramworkMarker.Checked = BIMConfig.GetConfigValue(ds, "chkShowFramworkMarker") == "true";
                chkShowRibMarker.Checked = BIMConfig.GetConfigValue(ds, "chkShowRibMarker") == "true";
                chkShowRibProfile.Checked = BIMConfig.GetConfigValue(ds, "chkShowRibProfile") == "true";
                chkShowCableAtDoorCanvas.Checked = BIMConfig.GetConfigValue(ds, "chkShowCableAtDoorCanvas") == "true";
                tbFrameLayer.Text = BIMConfig.GetConfigValue(ds, "tbFrameLayer");

                chkOrthoFrame.Checked = BIMConfig.GetConfigValue(ds, "chkOrthoFrame", "false") == "true";
                chkAutoCombineLinesByByEdges.Checked = BIMConfig.GetConfigValue(ds, "chkAutoCombineLinesByByEdges", "false") == "true";
                chkReSetFrameByCouple.Checked = BIMConfig.GetConfigValue(ds, "chkReSetFrameByCouple", "false") == "true";
                chkReSetFrameByWall.Checked = BIMConfig.GetConfigValue(ds, "chkReSetFrameByWall", "false") == "true";
                chkAlignFrameByWall.Checked = BIMConfig.GetConfigValue(ds, "chkAlignFrameByWall", "false") == "true";
                chkMoveSillWithFrame.Checked = BIMConfig.GetConfigValue(ds, "chkMoveSillWithFrame", "false") == "true";
                chkAlignDoorWithWallThickCentre.Checked = BIMConfig.GetConfigValue(ds, "chkAlignDoorWithWallThickCentre", "false") == "true";
                tbFrameMarkPrefix.Text = BIMConfig.GetConfigValue(ds, "tbFrameMarkPrefix", "");
                chkAlignWindowWithWallThickCentre.Checked = BIMConfig.GetConfigValue(ds, "chkAlignWindowWithWallThickCentre", "false") == "true";
                chkMoveFrameTogether.Checked = BIMConfig.GetConfigValue(ds, "chkMoveFrameTogether", "false") == "true";
                chkMoveFrameWithDimLine.Checked = BIMConfig.GetConfigValue(ds, "chkMoveFrameWithDimLine", "false") == "true";
                chkConnectWallAsSame.Checked = BIMConfig.GetConfigValue(ds, "chkConnectWallAsSame", "false") == "true";
                chkDrawWallCutLine.Checked = BIMConfig.GetConfigValue(ds, "chkDrawWallCutLine", "false") == "true";
                chkDrawRoomAtCanvas.Checked = BIMConfig.GetConfigValue(ds, "chkDrawRoomAtCanvas", "false") == "true";
                // Inverted test: any value other than exactly "false" checks the box, so a
                // missing, empty or unexpected value leaves door drawing on.
                chkDrawDoorAtCanvas.Checked = BIMConfig.GetConfigValue(ds, "chkDrawDoorAtCanvas", "true") != "false";

                // Empty results are replaced with the default before parsing, so decimal.Parse
                // never sees an empty string here; e.g. "" becomes "30" and the control gets 30.
                string strAutoSaveLapseMinute = BIMConfig.GetConfigValue(ds, "nbrAutoSaveLapseMinute", "30");
                if (String.IsNullOrEmpty(strAutoSaveLapseMinute))
                {
                    strAutoSaveLapseMinute = "30";
                }
                nbrAutoSaveLapseMinute.Value = decimal.Parse(strAutoSaveLapseMinute);

                // Same empty-to-default guard as the interval above, so "" yields 12.
                string strAutoSaveMaxFiles = BIMConfig.GetConfigValue(ds, "nbrAutoSaveMaxFiles", "12");
                if (String.IsNullOrEmpty(strAutoSaveMaxFiles))
                {
                    strAutoSaveMaxFiles = "12";
                }
                nbrAutoSaveMaxFiles.Value = decimal.Parse(strAutoSaveMaxFiles);

                chkAutoSaveWithDWGFile.Checked = BIMConfig.GetConfigValue(ds, "chkAutoSaveWithDWGFile", "false") == "true";

                // Assigned through Text rather than SelectedIndex, so the stored string (default
                // "0") becomes the combo's displayed text.
                cboAutoSaveSituation.Text = BIMConfig.GetConfigValue(ds, "comboxAutoSaveSituation", "0");

                chkShowAutoSaveDir.Checked = BIMConfig.GetConfigValue(ds, "showAutoSaveDir", "false") == "true";

                // Directory paths are shown in labels, so this method only displays them and does
                // not check whether they exist.
                lblAttachDir.Text = BIMConfig.GetConfigValue(ds, "tbAttachDir", "");
                lblRoomDir.Text = BIMConfig.GetConfigValue(ds, "tbRoomDir", "");

                chkDrwaXLine.Checked = BIMConfig.GetConfigValue(ds, "chkDrwaXLine", "true") == "true";
                chkShowMark.Checked = BIMConfig.GetConfigValue(ds, "chkShowMark", "false") == "true";
                chkDrawDefaultNumsOnFrame.Checked = BIMConfig.GetConfigValue(ds, "chkDrawDefaultNumsOnFrame", "false") == "true";

                // Guarded like the auto-save numbers: an empty string becomes index 0 before
                // Convert.ToInt32, while a non-numeric string still throws and ends the load.
                string strCboComponentLayer = BIMConfig.GetConfigValue(ds, "cboComponentLayer", "0");
                if (String.IsNullOrEmpty(strCboComponentLayer))
                {
                    strCboComponentLayer = "0";
                }
                cboComponentLayer.SelectedIndex = Convert.ToInt32(strCboComponentLayer);

                chkCmptChkShowMark.Checked = BIMConfig.GetConfigValue(ds, "chkCmptChkShowMark", "false") == "true";
                chkComponentOutLinePolyline.Checked = BIMConfig.GetConfigValue(ds, "chkComponentOutLinePolyline", "flase") == "true";

                comboBoxMeshComponent.Text = BIMConfig.GetConfigValue(ds, "comboBoxMeshComponent", "");
                cboResolution.Text = BIMConfig.GetConfigValue(ds, "cboResolution", "400");
                cboFontSize.Text = BIMConfig.GetConfigValue(ds, "cboFontSize", "6");

                chkShowComponents.Checked = BIMConfig.GetConfigValue(ds, "chkShowComponents", "flase") == "true";

                // The default index here is 1, not 0, so with nothing stored the second floor
                // entry is selected.
                string strFloorSec = BIMConfig.GetConfigValue(ds, "cboFloor", "1");
                if (String.IsNullOrEmpty(strFloorSec))
                {
                    strFloorSec = "1";
                }
                cboFloor.SelectedIndex = Convert.ToInt32(strFloorSec);

                // Compared case-insensitively, unlike the other string checks here; "LEFT_BOTTOM"
                // still checks the first box, and an unknown value leaves both unchecked.
                string strCoordPoint = BIMConfig.GetConfigValue(ds, "cboCoordPoint", "left_bottom");
                chkPbeam_left_bottom.Checked = String.Equals(strCoordPoint, "left_bottom", StringComparison.OrdinalIgnoreCase);
                chkPbeam_right_bottom.Checked = String.Equals(strCoordPoint, "right_bottom", StringComparison.OrdinalIgnoreCase);

                // Defaults are encoded rule strings copied into the edit boxes as they are; this
                // method does not interpret them.
                editTxtEleDimCheckDistTopMat.Text = BIMConfig.GetConfigValue(ds, "editTxtEleDimCheckDistTopMat", "h_1600_3600");
                editTxtEleDimCheckDistBotMat.Text = BIMConfig.GetConfigValue(ds, "editTxtEleDimCheckDistBotMat", "h_h/_3");

                // Empty is treated the same as "0", so the first option is checked whenever
                // nothing usable is stored; only "1" selects the second.
                string strHCheckDistType = BIMConfig.GetConfigValue(ds, "rbHCheckDistType0", "0");
                rbHCheckDistType0.Checked = String.Equals(strHCheckDistType, "0") || String.IsNullOrEmpty(strHCheckDistType);
                rbHCheckDistType1.Checked = String.Equals(strHCheckDistType, "1");

                string strComboboxHVCheckDistType = BIMConfig.GetConfigValue(ds, "comboboxHCheckDistType", "0");
                // SelectedValue is given a boxed int, so it only selects an item whose value
                // compares equal to that int; an empty string maps to 0.
                comboboxHCheckDistType.SelectedValue = String.IsNullOrEmpty(strComboboxHVCheckDistType) ? 0 : Convert.ToInt32(strComboboxHVCheckDistType);

                string strDisktype = BIMConfig.GetConfigValue(ds, "comboBoxDiskType", "data");
                if (String.IsNullOrEmpty(strDisktype))
                {
                    strDisktype = "data";
                }
                // The stored name is lower-cased before the lookup, so it matches only lowercase
                // entries in s_disktypes; IndexOf's -1 for an unknown name and index 0 both select
                // the first item, e.g. "Data" becomes "data" and selects its index.
                int iDisktype = s_disktypes.IndexOf(strDisktype.ToLower());
                comboBoxDiskType.SelectedIndex = iDisktype <= 0 ? 0 : iDisktype;

                string strRbutype = BIMConfig.GetConfigValue(ds, "cboRbuType", "0");
                // Empty maps to index 0; any other value must parse as an integer or the load
                // stops here.
                cboRbuType.SelectedIndex = String.IsNullOrEmpty(strRbutype) ? 0 : Convert.ToInt32(strRbutype);

                chkMergeSameZFrame.Checked = BIMConfig.GetConfigValue(ds, "chkFrameType", "false") == "true";

                string strStdName = BIMConfig.GetConfigValue(ds, "cboFrameType", "0");
                // Same pattern as the check-distance combo: the stored number is converted to an
                // int and applied as SelectedValue, with empty treated as 0.
                cboFrameType.SelectedValue = String.IsNullOrEmpty(strStdName) ? 0 : Convert.ToInt32(strStdName);

                chkRoomWithFrame.Checked = BIMConfig.GetConfigValue(ds, "chkRoomWithFrame", "false") == "true";
                chkFrameMarkUseRoomNo.Checked = BIMConfig.GetConfigValue(ds, "chkFrameMarkUseRoomNo", "false") == "true";
                chkFrameMarkShowCable.Checked = BIMConfig.GetConfigValue(ds, "chkFrameMarkShowCable", "false") == "true";
                chkCopyRelatedWalls.Checked = BIMConfig.GetConfigValue(ds, "chkCopyRelatedWalls", "false") == "true";

                editTxtEleDimCheckLenRange.Text = BIMConfig.GetConfigValue(ds, "editTxtEleDimCheckLenRange", "5000");
                editTxtDwgsWorkDir.Text = BIMConfig.GetConfigValue(ds, "editTxtDwgsWorkDir", "...其他");

                // Default holds four separator tokens, both ASCII and full-width punctuation,
                // joined by commas in one string.
                cbErasedRoomTokens.Text = BIMConfig.GetConfigValue(ds, "cbErasedRoomTokens", ";,:,：,；");
                // Checked after assignment by reading the control back, so an empty stored value
                // is replaced by the same token list instead of leaving the field blank.
                if (cbErasedRoomTokens.Text.Length == 0)
                {
                    cbErasedRoomTokens.Text = ";,:,：,；";
                }

                // Same read-back guard: an empty stored filter falls back to the default text.
                cbRoomFilterUp.Text = BIMConfig.GetConfigValue(ds, "cbLabelFilterUp", "室");
                if (cbRoomFilterUp.Text.Length == 0)
                {
                    cbRoomFilterUp.Text = "室";
                }

                cbAreaUnit.Text = BIMConfig.GetConfigValue(ds, "cbAreaUnit", "m^2");
                tbRoomAreaFormat.Text = BIMConfig.GetConfigValue(ds, "tbRoomAreaFormat", "");

                chkRoomAreaUpdateWhenOpsEnds.Checked = BIMConfig.GetConfigValue(ds, "chkRoomAreaUpdateWhenOpsEnds", "false") == "true";
                chkXOnlyStairtoFront.Checked = BIMConfig.GetConfigValue(ds, "chkXOnlyStairtoFront", "false") == "true";
                chkYOnlyStairtoFront.Checked = BIMConfig.GetConfigValue(ds, "chkYOnlyStairtoFront", "false") == "true";
                chkIsDelZAngle.Checked = BIMConfig.GetConfigValue(ds, "chkIsDelZAngle", "false") == "true";

                // Runs only when every assignment above succeeded, and reads from the same DataSet
                // so both parts load from one snapshot.
                LoadOtherConfigs(ds);
            }
            catch (Exception ex)
            {
                // The exception is logged and shown but not rethrown, so the dialog still opens
                // with whatever was loaded before the failure.
                Log.Write(ex);
                BIMHelper.ShowMessage("FrmSysConfig_Load Get system value form failure:" + ex.Message);
            }
        }
    }
}
