using System;
using System.Collections.Generic;
using System.Windows;
using AutoScale.Forms;
using UserAuthority.Model;

namespace AutoScale
{
    /// <summary>
    /// 工作站窗口基类: the station windows' menu dispatch. A menu click opens its dialog; when the
    /// dialog has changed what the window shows, the window is told through OnMenuAfterMenuClick
    /// (MaterialAndBucket, BucketStock, MaterialStock, FactoryParaConf, SystemConfig,
    /// MainWindowClose); a language item goes to OnChangeLanguage.
    /// </summary>
    public class BaseWindow : Window
    {
        /// <summary>
        /// 变更语言
        /// </summary>
        protected virtual void OnChangeLanguage(string LanguageCode)
        {
        }

        /// <summary>
        /// 菜单处理后刷新
        /// </summary>
        protected virtual void OnMenuAfterMenuClick(string MenuCode)
        {
        }

        /// <summary>
        /// The menu's click, from ucMenu3.
        /// </summary>
        public void MenuClick(string pMenuNo, List<AuthModel> pListAuth)
        {
            // Forwards to the virtual OnMenuClickEvent, so a derived window can replace or extend
            // the dispatch while ucMenu3 keeps calling this one entry point.
            OnMenuClickEvent(pMenuNo, pListAuth);
        }

        /// <summary>
        /// 菜单点击
        /// </summary>
        protected virtual void OnMenuClickEvent(string pMenuNo, List<AuthModel> pListAuth)
        {
            // Any exception from a dialog or a handler is logged and shown here, so a failing menu
            // item never propagates to the menu control or closes the window.
            try
            {
                // Created on every click; only SignOut and login use it.
                UserAuthority.BLL.B_Api bllUserApi = new UserAuthority.BLL.B_Api();
                // A menu code with no case falls through and does nothing.
                switch (pMenuNo)
                {
                    case "methods.RawMaterial":
                        frm_MaterialAndBucket farm = new frm_MaterialAndBucket();
                        farm.listAuthModel = pListAuth;
                        // Attached before ShowDialog because ShowDialog blocks until the dialog
                        // closes; a handler added afterwards would miss every call made while it
                        // was open. The handler ignores its argument and only asks the window to
                        // refresh.
                        farm.doDelegCommon += new frm_MaterialAndBucket.DelegCommon((strs) => OnMenuAfterMenuClick("MaterialAndBucket"));
                        farm.ShowDialog();
                        break;
                    case "methods.Barcode":
                        new frm_MaterialBarcode().ShowDialog();
                        break;
                    case "methods.Tuning":
                        frm_BucketStockAdjust frmAdjust = new frm_BucketStockAdjust();
                        frmAdjust.doDelegCommon += new global::AutoScale.Forms.frmTemplates.FrmTemp.DelegCommon((strs) => OnMenuAfterMenuClick("BucketStock"));
                        frmAdjust.ShowDialog();
                        break;
                    case "methods.TankStrageRight":
                        frm_TankStorageAdd frmTank = new frm_TankStorageAdd();
                        frmTank.doDelegCommon += new global::AutoScale.Forms.frmTemplates.FrmTemp.DelegCommon((strs) => OnMenuAfterMenuClick("MaterialStock"));
                        frmTank.ShowDialog();
                        break;
                    case "methods.WOMaintenance":
                        new frm_WorkOrder().ShowDialog();
                        break;
                    case "methods.CompletionandWrite":
                        new frm_FinishWorkOrder().ShowDialog();
                        break;
                    case "methods.WeighingReport":
                        new frm_Rpt_WeighingRecord().ShowDialog();
                        break;
                    case "methods.WeighingBarcodeReport":
                        new frm_WeighingBarcode().ShowDialog();
                        break;
                    case "methods.MonitoringScreenInquiry":
                        new frm_Rpt_ErrorLog().ShowDialog();
                        break;
                    case "methods.BucketAdjustmentReport":
                        new frm_Rpt_BucketStockAdjust().ShowDialog();
                        break;
                    case "methods.ProductionCost":
                        new frm_Rpt_WorkOrderCostAnalysis().ShowDialog();
                        break;
                    case "methods.RawMaterialInventoryReport":
                        new frm_Rpt_BucketStockInRecord().ShowDialog();
                        break;
                    case "methods.ManualScale":
                        new frm_Rpt_ManualWeighingInquiry().ShowDialog();
                        break;
                    case "methods.BatchInformation":
                        new frm_Rpt_BatchReport().ShowDialog();
                        break;
                    // Each language item hands its code to OnChangeLanguage. The base
                    // implementation is empty, so a window that does not override it ignores these
                    // items.
                    case "methods.language.eng":
                        OnChangeLanguage("VIE");
                        break;
                    case "methods.language.chn_t":
                        OnChangeLanguage("CHT");
                        break;
                    case "methods.language.chn":
                        OnChangeLanguage("CHS");
                        break;
                    case "methods.language.tha":
                        OnChangeLanguage("TIE");
                        break;
                    case "methods.SysPara":
                        // The dialog opens only when the comm type is COM口, but the SystemConfig
                        // refresh is sent either way, even when no dialog was shown.
                        if (Common.Mtd.CommType == (int)CommTypeName.COM口)
                            new frm_SystemConfig().ShowDialog();
                        OnMenuAfterMenuClick("SystemConfig");
                        break;
                    case "methods.FacParameter":
                        // With COM口, the refresh comes only when the dialog raises
                        // ModifyFactoryConfig. With any other comm type it is sent at once,
                        // without a dialog.
                        if (Common.Mtd.CommType == (int)CommTypeName.COM口)
                        {
                            frm_FactoryConfig frmParameter = new frm_FactoryConfig();
                            frmParameter.ModifyFactoryConfig += new frm_FactoryConfig.ParamEventArgs(() => OnMenuAfterMenuClick("FactoryParaConf"));
                            frmParameter.ShowDialog();
                        }
                        else
                            OnMenuAfterMenuClick("FactoryParaConf");
                        break;
                    case "methods.SignOut":
                        bllUserApi.Logout();
                        break;
                    case "methods.login":
                        bllUserApi.Login();
                        break;
                    case "IFS.MFG.InterfaceLog":
                        new frm_MFG_InterfaceLog().ShowDialog();
                        break;
                    case "IFS.Submenu.ShuntDown":
                        // This item closes nothing itself. It relies on the derived window to
                        // handle "MainWindowClose", and the base window does nothing with it.
                        OnMenuAfterMenuClick("MainWindowClose");
                        break;
                    case "methods.formulation":
                        new frm_Formula().ShowDialog();
                        break;
                    case "FormulaGroup.Maint":
                        new frm_FormulaGroup().ShowDialog();
                        break;
                    case "IFS.Submenu.DataBackupRestore":
                        // The backup dialog takes the current Common.Mtd.Language when it is
                        // created.
                        new DataBackupRestore.PCDataBackRestore(Common.Mtd.Language).ShowDialog();
                        break;
                    case "IFS.Submenu.Initialize":
                        new UserAuthority.FormsStyle2.frm_Init().ShowDialog();
                        break;
                    case "methods.modifypassword":
                        new UserAuthority.FormsStyle2.frm_UserChangePassword().ShowDialog();
                        break;
                    case "methods.UserRights":
                        new UserAuthority.FormsStyle2.frm_UserGroup().ShowDialog();
                        break;
                    case "methods.UserGroupAssignment":
                        new UserAuthority.FormsStyle2.frm_GroupAuthUserWinform().ShowDialog();
                        break;
                    case "methods.UserInformation":
                        new UserAuthority.FormsStyle2.frm_User().ShowDialog();
                        break;
                    case "methods.UserGroupMaintenance":
                        new UserAuthority.FormsStyle2.frm_UserGroupMapping().ShowDialog();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logged first, so the error is recorded even if the message box fails.
                Common.Log.GetIns().WriteErrorLog(ex);
                MessageBox.Show(ex.Message);
            }
        }
    }
}
