namespace AutoScale.Model
{
    /// <summary>
    /// 渴呵겨법齡崎
    /// </summary>
    public class ScanBarcodeCheckModel
    {
        /// <summary>
        /// 痰빵콱珂雷됴隣뿟릿삿혤諒瘻혐롸
        /// </summary>
        public bool BarcodeCheck { get; set; }

        /// <summary>
        /// 痰빵법필珂폘，坐법필珂폘치10숫獨
        /// </summary>
        public bool ExpirationDate { get; set; }

        /// <summary>
        /// 角뤠睚구삿혤
        /// </summary>
        public bool Rescan { get; set; }
    }
}
