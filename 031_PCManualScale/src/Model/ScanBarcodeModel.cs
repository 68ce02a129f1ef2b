/*
 * Holds one separator character and three integer positions as plain get/set properties, with no
 * range checks.
 */
namespace PCManualScale.Model
{
   public  class ScanBarcodeModel
    {
         /// <summary>
        /// 截取分隔符
        /// </summary>
        private char subsplit;

        /// <summary>
        /// 截取料号下标
        /// </summary>
        private int submaterialindex;

        /// <summary>
        /// 截取批号下标
        /// </summary>
        private int sublotindex;

        /// <summary>
        /// 截取净重下标
        /// </summary>
        private int subwgindex;

        /// <summary>
        /// Starts as the null character '\0' until assigned, because a char field defaults to zero.
        /// </summary>
        public char SubSplit { get => subsplit; set => subsplit = value; }
        /// <summary>
        /// Each index defaults to 0 and accepts any int, including negatives, unchecked.
        /// </summary>
        public int SubMaterialIndex { get => submaterialindex; set => submaterialindex = value; }
        public int SubLotIndex { get => sublotindex; set => sublotindex = value; }
        public int SubWgIndex { get => subwgindex; set => subwgindex = value; }
    }
}
