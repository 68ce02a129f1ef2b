/*
 * Lets the operator pick a bucket material and start a feed-in at that material's station. On
 * load, the combo box is filled from the bucket parts table, keyed by part number and showing the
 * part name. Each selection looks up that part's row to set the station number and tick one of the
 * two door boxes. Start raises EMStationFeedIn with the station and door 1 or 2, but only once a
 * station above zero and a door are set.
 */
using AutoScale.BLL.Forms;
using Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using AutoScale.Business.PropertyUI;

namespace AutoScale
{
    public partial class SemiScaleMStationFeedIn
    {
        B_MaterialAndBucket bMaterialAndBucket = new B_MaterialAndBucket();
        DataTable dtBucketParts = new DataTable();
        Int32 StationNo = 0;
        public delegate void MStationFeedInEventArgs(Int32 StationNo, Int32 BucketDoor);

        private MStationsNotify MStationsRealTime;
        public MStationFeedInEventArgs EMStationFeedIn;

        public SemiScaleMStationFeedIn(MStationsNotify mStationsRealTime)
        {
            InitializeComponent();
            MStationsRealTime = mStationsRealTime;
            btnStart.DataContext = MStationsRealTime;
            // Start's enabled state tracks mStationMachineNotify.NoOperation on the shared
            // notifier passed in.
            btnStart.SetBinding(UserControls.ucButton.xBtnEnabled, "mStationMachineNotify.NoOperation");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Title = string.Format((System.Windows.Application.Current.FindResource("W1087")).ToString(), Common.Mtd.MachineType);
                dtBucketParts = bMaterialAndBucket.GetBucketParts();
                if (dtBucketParts.Rows.Count > 0)
                {
                    Dictionary<string, string> sources = new Dictionary<string, string>();
                    foreach (DataRow dr in dtBucketParts.Rows)
                    {
                        // A duplicate PartNo makes Add throw; the catch logs it and the combo box
                        // stays empty.
                        sources.Add(dr["PartNo"].ToString(), dr["PartName"].ToString());
                    }
                    cmbMaterial.ItemsSource = sources;
                    cmbMaterial.DisplayMemberPath = "Value";
                    cmbMaterial.SelectedValuePath = "Key";
                    // Setting index 0 raises SelectionChanged, so the first part's station and
                    // door load without a click.
                    cmbMaterial.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Notice);
            }
        }

        private void cmbMaterial_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Reset first so a failed lookup blocks Start instead of keeping the previous
                // part's station.
                StationNo = 0;
                String partNo = cmbMaterial.SelectedValue.ToString();
                // Quotes are doubled, so part A'1 gives the filter PartNo ='A''1'; a part with no
                // match makes [0] throw.
                DataRow dr = dtBucketParts.Select(string.Format(" PartNo ='{0}'", partNo.Replace("'", "''")))[0];
                if (dr != null)
                {
                    String BucketNo = dr["BucketNo"].ToString();
                    // For example, "NO.3" becomes "3".
                    BucketNo = string.IsNullOrWhiteSpace(BucketNo) ? "" : BucketNo.Replace("NO.", "");
                    // A blank or non-numeric BucketStation throws here and StationNo stays 0.
                    StationNo = Convert.ToInt32(dr["BucketStation"].ToString());
                    String BucketDoor = dr["BucketDoor"].ToString();
                    // A door value other than "1" or "2" leaves both boxes as the previous part
                    // set them.
                    if (BucketDoor == "1")
                    {
                        ck1.IsChecked = true;
                        ck2.IsChecked = false;
                    }
                    else if (BucketDoor == "2")
                    {
                        ck1.IsChecked = false;
                        ck2.IsChecked = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Notice);
            }
        }

        private void btnStart_Click(object sender)
        {
            try
            {
                if (StationNo > 0 && (ck1.IsChecked.Value || ck2.IsChecked.Value))
                {
                    // If both boxes are checked, ck1 wins and door 1 is sent.
                    if (EMStationFeedIn != null) EMStationFeedIn(StationNo, ck1.IsChecked.Value == true ? 1 : 2);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Notice);
            }
        }
    }
}
