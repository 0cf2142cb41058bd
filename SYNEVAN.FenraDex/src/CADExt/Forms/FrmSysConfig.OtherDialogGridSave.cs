/*
 * Saves the settings shown on the system-configuration form whenever the grid-line checkbox is
 * toggled. After a guard check, the handler loads the BIM configuration DataSet and reads many
 * checkboxes, radio buttons, combo boxes, numeric spinners and text boxes. It writes each one into
 * that same DataSet through DataUtility.SaveBIMConfigValue. Only after every write succeeds does
 * it hand the DataSet to SaveConfigs, rebuild the BIMConfig cache and show a confirmation. Any
 * exception is logged and reported to the user instead.
 */
using System.Drawing.Imaging;
using Autodesk.AutoCAD.Geometry;
using SysCAD.Log;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Interop;
using System.Data;
using System.Windows.Forms;
using System;
using DevExpress.XtraEditors;
namespace SYNEVAN.FenraDex.CADExt.Forms {
    public partial class FrmSysConfig : SYNEVAN.FenraDex.Forms.BaseForm {
        /// <summary>
        /// Although it is wired to one checkbox, the handler saves the state of every control
        /// listed below, not only cbEnableGridLine. Toggling the grid-line option therefore also
        /// saves any other edits pending on the form.
        /// </summary>
        void cbEnableGridLine_CheckedChanged(object sender, EventArgs e) {
            // When DwgUtils.EnableCompareDwg returns false for X80211760, the handler leaves
            // before loading anything, so no setting is written or saved.
            if(!DwgUtils.EnableCompareDwg(X80211760)) {
                return;
            }
            // Everything from loading to the confirmation sits in one try block. If any step
            // throws, execution jumps to the catch before SaveConfigs is reached, so the values
            // already written into ds are not passed on.
            try {
                // A fresh DataSet is fetched on each call, and every write below goes into this
                // one object until SaveConfigs receives it.
                DataSet ds = DataUtility.GetBIMConfigs();
                DataUtility.SaveBIMConfigValue(ds,X80121302,X80121312,cbEnableGridLine.Checked ? X80121350 : X80121344);
                // The nested conditional tests the radio buttons in order, and the first checked
                // one wins. With rbtnlineareAverage checked, X80121422 is saved. Otherwise
                // rbtnlineare gives X80121416, and if neither is checked, X80121410 is saved.
                DataUtility.SaveBIMConfigValue(ds,X80121356,X80121366,rbtnlineareAverage.Checked ? X80121422 : rbtnlineare
                    .Checked ? X80121416 : X80121410);
                // This is the single-leading-argument form; most checkbox entries below map
                // Checked to one of two fixed values in the same way.
                DataUtility.SaveBIMConfigValue(ds,X80121428,cbKeepByArea.Checked ? X80121508 : X80121502);
                DataUtility.SaveBIMConfigValue(ds,X80121514,cbDrawParamCol.Checked ? X80121616 : X80121610);
                DataUtility.SaveBIMConfigValue(ds,X80121622,cbDrawNumBearing.Checked ? X80121712 : X80121706);
                DataUtility.SaveBIMConfigValue(ds,X80121718,cbShowCoord.Checked ? X80121814 : X80121808);
                DataUtility.SaveBIMConfigValue(ds,X80121820,cbTableText.Checked ? X80121896 : X80121890);
                DataUtility.SaveBIMConfigValue(ds,X80121902,rbtnInsertModiGrid.Checked ? X80121986 : rbtnInsertEditGrid
                    .Checked ? X80121980 : X80121974);
                // Text box contents are trimmed before saving. A box holding only spaces is
                // therefore saved as an empty string, not as null.
                DataUtility.SaveBIMConfigValue(ds,X80121992,tbxTitleOf1To30.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80122042,tbxTitleOf31To45.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80122104,X80122114,tbxTitleOf31To50.Text.Trim());

                // The selected position is saved as text, so choosing the third item stores "2".
                // With nothing selected (SelectedIndex is -1), null is passed instead.
                DataUtility.SaveBIMConfigValue(ds,X80122168,X80122178,cmbTitleHeightRatioToLongtitude.SelectedIndex
                                                                >-1 ? cmbTitleHeightRatioToLongtitude.SelectedIndex.ToString() : null);

                DataUtility.SaveBIMConfigValue(ds,X80122224,X80122234,tbxNumOfColumn.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80122286,X80122296,tbxMaxNumOfReinfLine.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80122348,X80122358,chbUsePolylinePattern.Checked ? X80122394 : X80122388);
                DataUtility.SaveBIMConfigValue(ds,X80122400,X80122410,cbDimArc.Checked ? X80122456 : X80122450);
                // NumericUpDown.Value is a decimal, and its ToString follows the current culture.
                // A value of 2.5 can therefore be written as "2,5" on systems that use a comma
                // separator.
                DataUtility.SaveBIMConfigValue(ds,X80122462,X80122472,numericUpDown1.Value.ToString());
                DataUtility.SaveBIMConfigValue(ds,X80122506,X80122516,cbDrawLegendWhole.Checked ? X80122588 : X80122582);
                DataUtility.SaveBIMConfigValue(ds,X80122594,X80122604,cbLeftAndRight.Checked ? X80122646 : X80122640);
                DataUtility.SaveBIMConfigValue(ds,X80122652,cbUpAndDown.Checked ? X80122760 : X80122754);
                DataUtility.SaveBIMConfigValue(ds,X80122766,cbIntegrate.Checked ? X80122862 : X80122856);
                DataUtility.SaveBIMConfigValue(ds,X80122868,cbAxisStart.Checked ? X80122954 : X80122948);
                DataUtility.SaveBIMConfigValue(ds,X80122960,cbAxisEnd.Checked ? X80123042 : X80123036);

                DataUtility.SaveBIMConfigValue(ds,X80123048,tbxIntervalRowsHatchW.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80123116,X80123126,tbxIntervalColsHatchW.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80123200,X80123210,tbxMaxDistanceOfIntegratingReinfLine.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80123272,X80123282,tbxFactor.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80123344,X80123354,cbFormValue.Checked ? X80123410 : X80123404);
                DataUtility.SaveBIMConfigValue(ds,X80123416,cbLegend.Checked ? X80123528 : X80123522);
                DataUtility.SaveBIMConfigValue(ds,X80123534,cbEnableNextKey.Checked ? X80123632 : X80123626);
                DataUtility.SaveBIMConfigValue(ds,X80123638,gb_region_analysis.Checked ? X80123738 : X80123732);
                DataUtility.SaveBIMConfigValue(ds,X80123744,ck_revisionCloud.Checked ? X80123842 : X80123836);
                DataUtility.SaveBIMConfigValue(ds,X80123848,cbRendered.Checked ? X80123938 : X80123932);
                DataUtility.SaveBIMConfigValue(ds,X80123944,cbSnap.Checked ? X80124032 : X80124026);
                DataUtility.SaveBIMConfigValue(ds,X80124038,cbSearchWay.Checked ? X80124124 : X80124118);
                DataUtility.SaveBIMConfigValue(ds,X80124130,tbxCloudcos83.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80124202,X80124212,rbAxisform.Checked ? X80124262 : rbInsert.Checked ? X80124256 : X80124250);

                DataUtility.SaveBIMConfigValue(ds,X80124268,X80124278,tbxRestPath.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80124324,X80124334,tbxPipeAdjust.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80124374,X80124384,tbxReserveLength.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80124438,X80124448,tbxCloudExtent.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80124502,X80124512,cbNumberUniqueness.Checked ? X80124564 : X80124558);
                // Unlike the entries around it, this choice writes to a different key pair
                // depending on which option is selected: rbCircleLine, then rbtnBroken, otherwise
                // the third pair. Only one of the three pairs is written on a given call, and the
                // other two keep whatever ds already held.
                if(rbCircleLine.Checked) {
                    DataUtility.SaveBIMConfigValue(ds,X80124570,X80124580,X80124622);
                }
                else if(rbtnBroken.Checked) {
                    DataUtility.SaveBIMConfigValue(ds,X80124628,X80124638,X80124680);
                }
                else {
                    DataUtility.SaveBIMConfigValue(ds,X80124686,X80124696,X80124738);
                }

                // A checkbox is tested before a radio button here. With cbExtractLineInHand
                // checked, X80124826 is saved whatever rbInsert shows.
                DataUtility.SaveBIMConfigValue(ds,X80124744,X80124754,cbExtractLineInHand.Checked ? X80124826 : rbInsert.Checked ? X80124820 : X80124814);
                DataUtility.SaveBIMConfigValue(ds,X80124832,X80124842,rbCircle.Checked ? X80124898 : rbInsert.Checked ? X80124892 : X80124886);
                DataUtility.SaveBIMConfigValue(ds,X80124904,X80124914,cbBeamTag.Checked ? X80124960 : X80124954);
                DataUtility.SaveBIMConfigValue(ds,X80124966,X80124976,cbSlabCalcLevel.Checked ? X80125024 : X80125018);
                DataUtility.SaveBIMConfigValue(ds,X80125030,inner_rotate_cb.Checked ? X80125130 : X80125124);
                DataUtility.SaveBIMConfigValue(ds,X80125136,out_rotate_cb.Checked ? X80125224 : X80125218);
                DataUtility.SaveBIMConfigValue(ds,X80125230,chbDrawElevation.Checked ? X80125308 : X80125302);
                DataUtility.SaveBIMConfigValue(ds,X80125314,cbMarkLevel.Checked ? X80125388 : X80125382);
                DataUtility.SaveBIMConfigValue(ds,X80125394,tbxBeamLongiAdjust.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80125454,X80125464,tbxLevelInterval.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80125514,X80125524,ckDoubleRow.Checked ? X80125586 : X80125580);
                DataUtility.SaveBIMConfigValue(ds,X80125592,X80125602,ckOpErrorTolerance.Checked ? X80125632 : X80125622);
                DataUtility.SaveBIMConfigValue(ds,X80125642,X80125652,cbDrawLevel.SelectedValue == null ? X80125678 : cbDrawLevel.SelectedValue.ToString());
                DataUtility.SaveBIMConfigValue(ds,X80125684,X80125694,ckPointFilter.Checked ? X80125748 : X80125742);
                DataUtility.SaveBIMConfigValue(ds,X80125754,X80125764,ckBeamNumFilter.Checked ? X80125810 : X80125804);
                DataUtility.SaveBIMConfigValue(ds,X80125816,X80125826,ckBeamDisFilter.Checked ? X80125866 : X80125860);
                DataUtility.SaveBIMConfigValue(ds,X80125872,X80125882,ckBarCodeFilter.Checked ? X80125932 : X80125926);
                DataUtility.SaveBIMConfigValue(ds,X80125938,X80125948,ckCloudLengthFilter.Checked ? X80126000 : X80125994);
                DataUtility.SaveBIMConfigValue(ds,X80126006,X80126016,ckCloudLengthFilter_WallCol.Checked ? X80126068 : X80126062);
                DataUtility.SaveBIMConfigValue(ds,X80126074,X80126084,cb_connLinePolyline.Checked ? X80126144 : X80126138);
                DataUtility.SaveBIMConfigValue(ds,X80126150,X80126160,ckPicLiner.Checked ? X80126212 : X80126206);
                DataUtility.SaveBIMConfigValue(ds,X80126218,X80126228,ck_consciousnessExtract.Checked ? X80126278 : X80126272);
                DataUtility.SaveBIMConfigValue(ds,X80126284,X80126294,cb_beamTopOrDown.Checked ? X80126356 : X80126350);
                DataUtility.SaveBIMConfigValue(ds,X80126362,cb_copyOutReinf.Checked ? X80126458 : X80126452);
                DataUtility.SaveBIMConfigValue(ds,X80126464,cb_copyNumAndDimen.Checked ? X80126548 : X80126542);
                DataUtility.SaveBIMConfigValue(ds,X80126554,cb_stirrupCloud.Checked ? X80126628 : X80126622);
                DataUtility.SaveBIMConfigValue(ds,X80126634,tbx_beamTopOrDown.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80126690,cb_onlyCloud.Checked ? X80126802 : X80126796);
                DataUtility.SaveBIMConfigValue(ds,X80126808,cb_topReinf.Checked ? X80126908 : X80126902);
                DataUtility.SaveBIMConfigValue(ds,X80126914,cb_midReinf.Checked ? X80127004 : X80126998);
                DataUtility.SaveBIMConfigValue(ds,X80127010,cb_botReinf.Checked ? X80127106 : X80127100);
                DataUtility.SaveBIMConfigValue(ds,X80127112,cb_stirrupReinf.Checked ? X80127208 : X80127202);
                DataUtility.SaveBIMConfigValue(ds,X80127214,cb_sideReinf.Checked ? X80127318 : X80127312);
                DataUtility.SaveBIMConfigValue(ds,X80127324,tbxOneReinMax.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80127396,X80127406,cb_formReinf.Checked ? X80127464 : X80127458);
                DataUtility.SaveBIMConfigValue(ds,X80127470,X80127480,cb_mainTabReinf.Checked ? X80127520 : X80127514);
                DataUtility.SaveBIMConfigValue(ds,X80127526,X80127536,cb_TopAndBot.Checked ? X80127604 : X80127598);
                DataUtility.SaveBIMConfigValue(ds,X80127610,X80127620,cb_BotStir.Checked ? X80127664 : X80127658);

                // The control's Text property is saved, so whatever is typed or selected in it is
                // trimmed and stored as text.
                DataUtility.SaveBIMConfigValue(ds,X80127670,X80127680,cb_colWallDisAdjust.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80127728,X80127738,cb_wallDisAdjust.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80127782,X80127792,cb_CirCloud.Checked ? X80127836 : X80127830);
                DataUtility.SaveBIMConfigValue(ds,X80127842,X80127852,comboBox1.SelectedIndex.ToString());
                DataUtility.SaveBIMConfigValue(ds,X80127896,X80127906,cb_ExtractProtect.Checked ? X80127954 : X80127948);
                DataUtility.SaveBIMConfigValue(ds,X80127960,X80127970,modifyStirrup.Checked ? X80128032 : X80128026);

                DataUtility.SaveBIMConfigValue(ds,X80128038,X80128048,tbxBetweenBeamLabel.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80128084,X80128094,modifyCircum.Checked ? X80128130 : X80128124);
                DataUtility.SaveBIMConfigValue(ds,X80128136,X80128146,cbEnableCloudOut.Checked ? X80128200 : X80128194);
                DataUtility.SaveBIMConfigValue(ds,X80128206,X80128216,cbMultiSpan.Checked ? X80128268 : X80128262);
                DataUtility.SaveBIMConfigValue(ds,X80128274,X80128284,cbLabelAlign.Checked ? X80128344 : X80128338);
                DataUtility.SaveBIMConfigValue(ds,X80128350,X80128360,cbDrawReinAnalysis.Checked ? X80128386 : X80128380);
                DataUtility.SaveBIMConfigValue(ds,X80128392,X80128402,cb_BeamLabelLevelBreak.Checked ? X80128448 : X80128442);
                DataUtility.SaveBIMConfigValue(ds,X80128454,X80128464,cbLocalFilter.Checked ? X80128526 : X80128520);
                DataUtility.SaveBIMConfigValue(ds,X80128532,X80128542,numericUpDown3.Value.ToString());
                DataUtility.SaveBIMConfigValue(ds,X80128586,X80128596,numericUpDown4.Value.ToString());
                DataUtility.SaveBIMConfigValue(ds,X80128638,X80128648,cbAutoCopyTag.Checked ? X80128716 : X80128710);

                DataUtility.SaveBIMConfigValue(ds,X80128722,X80128732,tbxEndBarHeight.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80128766,X80128776,cbAutoCopySurface.Checked ? X80128824 : X80128818);
                DataUtility.SaveBIMConfigValue(ds,X80128830,X80128840,tbxEndBarWidth.Text.Trim());

                DataUtility.SaveBIMConfigValue(ds,X80128890,X80128900,tbxMainReinLabelBetweenlength.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80128938,X80128948,barWidthDot.Checked ? X80128996 : X80128990);
                DataUtility.SaveBIMConfigValue(ds,X80129002,X80129012,comboBox2.SelectedIndex.ToString());
                DataUtility.SaveBIMConfigValue(ds,X80129054,X80129064,cbManyRebarStartFirst.Checked ? X80129106 : X80129100);
                DataUtility.SaveBIMConfigValue(ds,X80129112,X80129122,cbLableSetIntegrate.Checked ? X80129162 : X80129156);
                DataUtility.SaveBIMConfigValue(ds,X80129168,X80129178,radioButton7.Checked ? X80129216 : X80129210);
                DataUtility.SaveBIMConfigValue(ds,X80129222,X80129232,tbxMainReinLabelWidth.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80129274,X80129284,tbxTextExtraLength.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80129320,X80129330,cb_beamLabelLevelNum.SelectedValue == null ? null : cb_beamLabelLevelNum.SelectedValue.ToString());
                DataUtility.SaveBIMConfigValue(ds,X80129368,X80129378,tbx_beamReadHor.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80129416,X80129426,cb_ObjectCopy.Checked ? X80129480 : X80129474);
                DataUtility.SaveBIMConfigValue(ds,X80129486,X80129496,cb_colWallAdjust.Checked ? X80129546 : X80129540);
                // The position selected in functionDisk is used directly as a position in
                // s_disktypes. The order of the combo's items must therefore line up with that
                // array's order.
                int diskIndex = functionDisk.SelectedIndex;
                // SelectedIndex is -1 when nothing is chosen, which would be out of range for the
                // array. That case is mapped to 0, so the first entry of s_disktypes is saved.
                if(diskIndex < 0) {
                    diskIndex = 0;
                }
                DataUtility.SaveBIMConfigValue(ds,X80129552,X80129562,s_disktypes[diskIndex]);
                // The same clamping applies to the backup choice, but here the number itself is
                // saved. No selection stores "0", and the second item stores "1".
                int backupIndex = cb_backup.SelectedIndex;
                if(backupIndex < 0) {
                    backupIndex = 0;
                }
                DataUtility.SaveBIMConfigValue(ds,X80129592,X80129602,backupIndex.ToString());
                // textOption stays null unless one of the two radio buttons is checked.
                // radioButton2 is tested first, and if neither is checked, null is written for
                // this key.
                string textOption = null;
                if(radioButton2.Checked) {
                    textOption = X80129632;
                }
                else if(radioButton3.Checked) {
                    textOption = X80129648;
                }
                DataUtility.SaveBIMConfigValue(ds,X80129662,X80129672,textOption);
                DataUtility.SaveBIMConfigValue(ds,X80129716,X80129726,cb_AxisOrganize.Checked ? X80129772 : X80129766);
                DataUtility.SaveBIMConfigValue(ds,X80129778,X80129788,cb_markVerify.Checked ? X80129876 : X80129870);
                DataUtility.SaveBIMConfigValue(ds,X80129882,X80129892,cb_autoMarkBeam.Checked ? X80130002 : X80129996);
                DataUtility.SaveBIMConfigValue(ds,X80130008,X80130018,cb_showConformSlider.Checked ? X80130116 : X80130110);
                DataUtility.SaveBIMConfigValue(ds,X80130122,X80130132,cb_curlFilter.Checked ? X80130216 : X80130210);
                DataUtility.SaveBIMConfigValue(ds,X80130222,X80130232,tbx_angle.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80130302,X80130312,tbxHeightDis.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80130388,X80130398,tbxSlabToleranceValue.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80130464,X80130474,tbxNotConnWallDimen.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80130540,X80130550,tbxUppderFloor.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80130612,X80130622,tbxSurfaceAccurate.Text.Trim());
                DataUtility.SaveBIMConfigValue(ds,X80130690,X80130700,cb_lineGirderFilter.Checked ? X80130802 : X80130796);
                DataUtility.SaveBIMConfigValue(ds,X80130808,X80130818,cb_narrowBeamFilter.Checked ? X80130908 : X80130902);
                DataUtility.SaveBIMConfigValue(ds,X80130914,X80130924,cb_autoNminus.Checked ? X80131004 : X80130998);
                // This is the last write into ds. Any new setting must be added above this point
                // so that SaveConfigs includes it.
                DataUtility.SaveBIMConfigValue(ds,X80131010,X80131020,cb_table124.Checked ? X80131096 : X80131090);
                // SaveConfigs receives the fully populated DataSet. BIMConfig.InitConfigCache runs
                // only after it, so the cache is rebuilt once the new values have been handed
                // over.
                SaveConfigs(ds);
                BIMConfig.InitConfigCache();
                // The confirmation appears only when every write, the save and the cache rebuild
                // have all finished without throwing.
                BIMHelper.ShowMessage(X80131102);
            }
            catch(Exception ex) {
                // The exception is written to the log first. The user then sees X80131114 followed
                // by the exception's own message.
                Log.Write(ex);
                BIMHelper.ShowMessage(X80131114+ex.Message);
            }
        }
    }
}
