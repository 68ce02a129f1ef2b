using System.Configuration;

namespace MODBUS.MicroScale.Properties
{
    /// <summary>
    /// 称量设定, read from the application's config file (userSettings/applicationSettings) with
    /// these defaults. Limits are in kg, times in seconds or stable readings.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// There is one shared instance, wrapped by Synchronized so that access from several
        /// threads is serialized.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Application-scoped settings are read-only at run time, so they can be changed only in
        /// the config file.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("-0.01")]
        public decimal ZeroLowerlimit
        {
            get { return (decimal)this["ZeroLowerlimit"]; }
        }

        /// <summary>
        /// With the defaults, the zero band runs from -0.01 to 0.01 kg, 0.02 kg wide.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("0.01")]
        public decimal ZeroUpperlimit
        {
            get { return (decimal)this["ZeroUpperlimit"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("3")]
        public int ZeroStableTimes
        {
            get { return (int)this["ZeroStableTimes"]; }
        }

        /// <summary>
        /// With the defaults, the bucket weight band runs from 0.1 to 2 kg.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("0.1")]
        public decimal BucketWgLowerLimit
        {
            get { return (decimal)this["BucketWgLowerLimit"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("2")]
        public decimal BucketWgUpperLimit
        {
            get { return (decimal)this["BucketWgUpperLimit"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("30")]
        public int BucketAutoCloseTime
        {
            get { return (int)this["BucketAutoCloseTime"]; }
        }
    }
}
