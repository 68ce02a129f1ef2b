/*
 * Chooses, on each call, between an XML word bank and the database for UI words, multi-language
 * form words, alarm logs, configuration items and process configuration. For the first three, XML
 * is used only when the appSettings key MultiLanguageUseXml equals "Y" after trimming and the
 * needed files exist; otherwise the database classes answer. The configuration and process lookups
 * leave that choice to D_WordBank_XML.IfUseXmlWordBank. Word-code details, groups and the
 * code/text lookups always go to D_WordBank_XML, with no database alternative.
 */
using System;
using System.Collections.Generic;
using System.Data;
//
using AutoScale.DAL;
using System.Configuration;
using AutoScale.Model.XML;

namespace AutoScale.BLL
{
    public class B_WordBank
    {
        public DataTable GetWords(string WordClassCode, int TypeCode, string str = null)
        {
            try
            {
                // The comparison is case-sensitive and ignores surrounding spaces. For example, "
                // Y " selects XML, but "y" or a missing key falls through to the database.
                if (ConfigurationManager.AppSettings["MultiLanguageUseXml"] != null && ConfigurationManager.AppSettings["MultiLanguageUseXml"].ToString().Trim() == "Y")
                {
                    // If the file at Common.Mtd.filePathWordBank is missing, the XML setting is
                    // ignored and D_WordBank answers instead of an error being raised.
                    if (System.IO.File.Exists(Common.Mtd.filePathWordBank))
                    { 
                        //选中xml词库文件
                        return new D_WordBank_XML().GetWordsXml(WordClassCode, TypeCode, str);
                                                
                    }
                }
                // str reaches only the XML lookup. This database call takes just WordClassCode and
                // TypeCode, so a value passed in str has no effect here.
                return new D_WordBank().GetWords(WordClassCode, TypeCode);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetMultiLanguageWords(string FormName)
        {
            try
            {
                if (ConfigurationManager.AppSettings["MultiLanguageUseXml"]!=null&& ConfigurationManager.AppSettings["MultiLanguageUseXml"].ToString().Trim()=="Y")
                {
                    // Both the mapping file and the word bank file must exist, unlike GetWords and
                    // GetAlarmLog, which check only the word bank file.
                    if (System.IO.File.Exists(Common.Mtd.filePathMapping) && System.IO.File.Exists(Common.Mtd.filePathWordBank))
                    {
                        return new D_WordBank_XML().GetMultiLanguageWords(FormName);
                    }
                }
                return new D_WordBank().GetMultiLanguageWords(FormName);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetAlarmLog(DateTime DateFrom, DateTime DateTo, string AlarmGroup)
        {
            try
            {
                if (ConfigurationManager.AppSettings["MultiLanguageUseXml"] != null && ConfigurationManager.AppSettings["MultiLanguageUseXml"].ToString().Trim() == "Y")
                {
                    if (System.IO.File.Exists(Common.Mtd.filePathWordBank))
                    {
                        return new D_WordBank_XML().GetAlarmLog(DateFrom, DateTo, AlarmGroup);
                    }
                }
                // The database fallback for alarm logs is D_Reports in the BELLATIA data layer,
                // not D_WordBank.
                return new DAL.BELLATIA.D_Reports().GetAlarmLog(DateFrom, DateTo, AlarmGroup);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetConfigItems(string IOGroup)
        {
            try
            {
                // Here the XML-or-database decision is made by IfUseXmlWordBank, not by the
                // appSettings and file checks used in the methods above.
                if (new D_WordBank_XML().IfUseXmlWordBank())
                {
                    return new D_WordBank_XML().GetConfigItems(IOGroup);                    
                }
                // Database fallback is the BELLATIA D_Config.
                return new DAL.BELLATIA.D_Config().GetConfigItems(IOGroup);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetProcessConfig()
        {
            try
            {
                if (new D_WordBank_XML().IfUseXmlWordBank())
                {
                    return new D_WordBank_XML().GetProcessConfig();
                }
                // Database fallback is the BELLATIA D_Formula.
                return new DAL.BELLATIA.D_Formula().GetProcessConfig();
            }
            catch
            {
                throw;
            }
        }
        public List<WordCodeModel> GetWordCodeDetail()
        {
            try
            {
                // Always read through D_WordBank_XML, whatever MultiLanguageUseXml says.
                return new D_WordBank_XML().GetWordCodeDetail();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public List<WordCodeGroupModel> GetWordCodeGroupDetail()
        {
            try
            {
                return new D_WordBank_XML().GetWordCodeGroupDetail();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 依wordcode 取得目前語言中的對應字詞
        /// </summary>
        /// <param name="pWordCode"></param>
        /// <returns></returns>
        public string GetLanguageTextByWordCode(string pWordCode)
        {
            try
            {
                // Always served by D_WordBank_XML with no database fallback.
                // GetWordCodeByLanguageText below performs the reverse lookup.
                return new D_WordBank_XML().GetLanguageTextByWordCode(pWordCode);
            }
            catch
            {
                throw;
            }
        }
        public void test()
        {
        }
        /// <summary>
        /// 目前語言中的字詞取得wordcode
        /// </summary>
        /// <param name="LanguageText"></param>
        /// <returns></returns>
        public string GetWordCodeByLanguageText(string LanguageText)
        {
            try
            {
                return new D_WordBank_XML().GetWordCodeByLanguageText(LanguageText);
            }
            catch
            {
                throw;
            }
        }

    }
}
