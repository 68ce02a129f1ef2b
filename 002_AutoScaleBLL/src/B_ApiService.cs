/*
 * Builds JSON upload payloads for two equipment kinds from a five-table DataSet returned by the
 * data layer. It also loads the shared multilingual word table that turns alarm codes into text.
 * Each builder reads header fields from the first row of table 0, recipe lines from table 1, and
 * weighing rows from table 2 with their lot rows from table 3. Alarms come from table 4. Alarm
 * text is filled in only when IniWordBank has loaded the word table first. An empty header table
 * gives an empty string instead of JSON.
 */
using AutoScale.DAL;
using AutoScale.Model.WebAPI;
using Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
namespace AutoScale.BLL
{
    public class B_ApiService
    {
        D_ApiService da = new D_ApiService();
        /// <summary>
        /// Loads the word bank only while the static table is still null, so later calls keep the
        /// first table even when they pass a different xmlPath.
        /// </summary>
        public void IniWordBank(string xmlPath)
        {
            if (Mtd.dtMultiLanguageWordBank == null)
            {
                Mtd.ReadXmlToDtMultiWordBank(xmlPath, ref Mtd.dtMultiLanguageWordBank);
            }
        }

        public int GetBatchId(int beginId)
        {
            try
            {
                return da.GetBatchId(beginId);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the serialized BELLATIA payload for the id, or an empty string when table 0 has
        /// no rows. Tables 1 to 4 are indexed without checks whenever a header row exists. A null
        /// numeric cell turns into an empty string, so int.Parse or decimal.Parse throws
        /// FormatException, and that exception is rethrown.
        /// </summary>
        public string GetData_BELLATIA(int id)
        {
            try
            {
                UploadDataModel_BELLATIA result = new UploadDataModel_BELLATIA();
                DataSet ds = da.GetUploadData_BELLATIA(id);
                // Only the first header row is read; any further rows in table 0 are ignored.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    result.Plant = ds.Tables[0].Rows[0]["Plant"].ToString();
                    result.MachineID = int.Parse(ds.Tables[0].Rows[0]["MachineID"].ToString());
                    result.ShiftName = ds.Tables[0].Rows[0]["ShiftName"].ToString();
                    result.WorkOrderNo = ds.Tables[0].Rows[0]["WorkOrderNo"].ToString();
                    result.OrderDate = ds.Tables[0].Rows[0]["OrderDate"].ToString();
                    result.FormulaCode = ds.Tables[0].Rows[0]["FormulaCode"].ToString();
                    result.FormulaName = ds.Tables[0].Rows[0]["FormulaName"].ToString();
                    // Cells are turned to text and parsed back, both with the current culture, so
                    // a decimal value survives the round trip unchanged.
                    result.FormulaWeight = decimal.Parse(ds.Tables[0].Rows[0]["FormulaWeight"].ToString());
                    result.OrderState = int.Parse(ds.Tables[0].Rows[0]["OrderState"].ToString());
                    result.OrderBatch = int.Parse(ds.Tables[0].Rows[0]["OrderBatch"].ToString());
                    result.Batch = int.Parse(ds.Tables[0].Rows[0]["Batch"].ToString());
                    result.BatchWeight = decimal.Parse(ds.Tables[0].Rows[0]["BatchWeight"].ToString());
                    result.Barcode = ds.Tables[0].Rows[0]["Barcode"].ToString();
                    result.MfgTime = ds.Tables[0].Rows[0]["MfgTime"].ToString();
                    result.WorkOrderFormula = new List<Formula>();
                    Formula formulaModel;
                    foreach (DataRow dr in ds.Tables[1].Rows)
                    {
                        formulaModel = new Formula();
                        formulaModel.MaterialNo = dr["MaterialNo"].ToString();
                        formulaModel.MaterialName = dr["MaterialName"].ToString();
                        formulaModel.MaterialWeight = decimal.Parse(dr["MaterialWeight"].ToString());
                        result.WorkOrderFormula.Add(formulaModel);
                    }

                    result.WeighingRecordList = new List<WeighingRecord>();
                    WeighingRecord weighRcdModel;
                    // Holds the current weighing row's channel, which is the key used to find its
                    // lot rows.
                    string StrChannelNo = string.Empty;
                    foreach (DataRow dr in ds.Tables[2].Rows)
                    {
                        weighRcdModel = new WeighingRecord();
                        weighRcdModel.MaterialNo = dr["MaterialNo"].ToString();
                        weighRcdModel.MaterialName = dr["MaterialName"].ToString();
                        weighRcdModel.WeighingValue = decimal.Parse(dr["WeighingValue"].ToString());
                        StrChannelNo = dr["ChannelNo"].ToString();
                        weighRcdModel.MaterialTracedData = new List<MaterialTraced>();
                        // Picks the lot rows whose ChannelNo equals this weighing row's channel;
                        // for example, channel 3 builds the filter ChannelNo='3'. When nothing
                        // matches, MaterialTracedData stays an empty list rather than null.
                        DataRow[] drMMs = ds.Tables[3].Select("ChannelNo='" + StrChannelNo + "'");
                        if (drMMs.Length > 0)
                        {
                            MaterialTraced mmModel;
                            foreach (var item in drMMs)
                            {
                                mmModel = new MaterialTraced();
                                mmModel.MaterialBarcode = item["MaterialBarcode"].ToString();
                                mmModel.Weight = decimal.Parse(item["Weight"].ToString());
                                mmModel.LotNo = item["LotNo"].ToString();
                                weighRcdModel.MaterialTracedData.Add(mmModel);
                            }
                        }
                        result.WeighingRecordList.Add(weighRcdModel);
                    }

                    result.AlarmList=new List<Alarm>();
                    Alarm alarmModel;
                    foreach (DataRow dr in ds.Tables[4].Rows)
                    {
                        alarmModel = new Alarm();
                        alarmModel.AlarmCode = dr["AlarmCode"].ToString();
                        alarmModel.AlarmTime = dr["AlarmTime"].ToString();
                        // The word table is static and shared; until IniWordBank has run it is
                        // null, and alarms are sent without AlarmMsg.
                        if (Common.Mtd.dtMultiLanguageWordBank != null)
                        {
                            // Looks up the alarm code in the current language. If several rows
                            // match, the first one is used; if none match, AlarmMsg stays unset.
                            DataRow drMsg = Common.Mtd.dtMultiLanguageWordBank.Select("WordCode='" + alarmModel.AlarmCode + "' and LanguageCode='" + Common.Mtd.Language + "'").FirstOrDefault();
                            if (drMsg != null)
                            {
                                alarmModel.AlarmMsg = drMsg["LanguageText"].ToString();
                            }
                        }
                        result.AlarmList.Add(alarmModel);
                    }

                    return JsonConvert.SerializeObject(result);
                }
                else
                {
                    // No header row means there is nothing to upload, and callers get an empty
                    // string, not null.
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Same table layout as GetData_BELLATIA, but recipe and weighing rows carry StepNo and lots are
        /// matched by material and step.
        /// </summary>
        public string GetData_MWS(int id)
        {
            try
            {
                UploadDataModel_MWS result = new UploadDataModel_MWS();
                // Uses the same five-table order as the BELLATIA builder; table 0 adds LineNo and
                // has no Barcode column read here.
                DataSet ds = da.GetUploadData_MWS(id);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    result.Plant = ds.Tables[0].Rows[0]["Plant"].ToString();
                    result.MachineID = int.Parse(ds.Tables[0].Rows[0]["MachineID"].ToString());
                    result.ShiftName = ds.Tables[0].Rows[0]["ShiftName"].ToString();
                    result.WorkOrderNo = ds.Tables[0].Rows[0]["WorkOrderNo"].ToString();
                    result.OrderDate = ds.Tables[0].Rows[0]["OrderDate"].ToString();
                    result.LineNo = ds.Tables[0].Rows[0]["LineNo"].ToString();
                    result.FormulaCode = ds.Tables[0].Rows[0]["FormulaCode"].ToString();
                    result.FormulaName = ds.Tables[0].Rows[0]["FormulaName"].ToString();
                    result.FormulaWeight = decimal.Parse(ds.Tables[0].Rows[0]["FormulaWeight"].ToString());
                    result.OrderState = int.Parse(ds.Tables[0].Rows[0]["OrderState"].ToString());
                    result.OrderBatch = int.Parse(ds.Tables[0].Rows[0]["OrderBatch"].ToString());
                    result.Batch = int.Parse(ds.Tables[0].Rows[0]["Batch"].ToString());
                    // This header value is overwritten after the weighing loop by the sum of the
                    // weighing values.
                    result.BatchWeight = decimal.Parse(ds.Tables[0].Rows[0]["BatchWeight"].ToString());
                    result.MfgTime = ds.Tables[0].Rows[0]["MfgTime"].ToString();

                    result.WorkOrderRecipe = new List<Recipe>();
                    Recipe formulaModel;
                    foreach (DataRow dr in ds.Tables[1].Rows)
                    {
                        formulaModel = new Recipe();
                        formulaModel.MaterialNo = dr["MaterialNo"].ToString();
                        formulaModel.MaterialName = dr["MaterialName"].ToString();
                        formulaModel.MaterialWeight = decimal.Parse(dr["MaterialWeight"].ToString());
                        formulaModel.StepNo = int.Parse(dr["StepNo"].ToString());
                        result.WorkOrderRecipe.Add(formulaModel);
                    }

                    result.WeighingRecordList = new List<WeighingRecordMWS>();
                    WeighingRecordMWS weighRcdModel;
                    // Running total of every weighing value in table 2; for example, rows of 10.5
                    // and 4.5 make BatchWeight 15.0. With no weighing rows it stays 0.
                    decimal TotalValue = 0;
                    foreach (DataRow dr in ds.Tables[2].Rows)
                    {
                        weighRcdModel = new WeighingRecordMWS();
                        weighRcdModel.MaterialNo = dr["MaterialNo"].ToString();
                        weighRcdModel.MaterialName = dr["MaterialName"].ToString();
                        weighRcdModel.WeighingValue = decimal.Parse(dr["WeighingValue"].ToString());
                        TotalValue += weighRcdModel.WeighingValue;
                        weighRcdModel.StepNo = int.Parse(dr["StepNo"].ToString());
                        weighRcdModel.WeighingTime = dr["WeighingTime"].ToString();

                        weighRcdModel.MaterialBarcodeList = new List<MaterialTracedMWS>();
                        MaterialTracedMWS mmModel;
                        // Lots are matched by both material and step; for example, material M01 at
                        // step 2 gives the filter MaterialNo='M01' and StepNo=2. StepNo is left
                        // unquoted because the comparison is numeric.
                        DataRow[] drMMs = ds.Tables[3].Select("MaterialNo='" + weighRcdModel.MaterialNo + "' and StepNo=" + weighRcdModel.StepNo);
                        if (drMMs.Length > 0)
                        {
                            foreach (var item in drMMs)
                            {
                                mmModel = new MaterialTracedMWS();
                                mmModel.MaterialBarcode = item["MaterialBarcode"].ToString();
                                mmModel.Weight = decimal.Parse(item["Weight"].ToString());
                                weighRcdModel.MaterialBarcodeList.Add(mmModel);
                            }
                        }
                        result.WeighingRecordList.Add(weighRcdModel);
                    }
                    // The payload reports the summed weighed amount, not the BatchWeight stored in
                    // the header row.
                    result.BatchWeight = TotalValue;

                    result.AlarmList = new List<Alarm>();
                    Alarm alarmModel;
                    foreach (DataRow dr in ds.Tables[4].Rows)
                    {
                        alarmModel = new Alarm();
                        alarmModel.AlarmCode = dr["AlarmCode"].ToString();
                        alarmModel.AlarmTime = dr["AlarmTime"].ToString();
                        // Alarm text is resolved in the same way as for BELLATIA and stays unset
                        // when the word table was never loaded.
                        if (Common.Mtd.dtMultiLanguageWordBank != null)
                        {
                            DataRow drMsg = Common.Mtd.dtMultiLanguageWordBank.Select("WordCode='" + alarmModel.AlarmCode + "' and LanguageCode='" + Common.Mtd.Language + "'").FirstOrDefault();
                            if (drMsg != null)
                            {
                                alarmModel.AlarmMsg = drMsg["LanguageText"].ToString();
                            }
                        }
                        result.AlarmList.Add(alarmModel);
                    }

                    return JsonConvert.SerializeObject(result);
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
