/*
 * Holds one user record as settable properties with no logic: a success flag, an error message,
 * identity strings and six string lists.
 */
using System.Collections.Generic;

namespace AutoScale.Model
{
    public class IcUserModel
    {
        public bool ResponseIsSuccess { get; set; }
        public string ErrMsg { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string GroupNo { get; set; }

        /// <summary>
        /// None of the lists is created here, so each stays null until a caller assigns it.
        /// </summary>
        public List<string> RoleList { get; set; }
        public List<string> WorkAreaList { get; set; }
        public List<string> PlantAreaList { get; set; }
        public List<string> FactoryList { get; set; }
        public List<string> WorkShopList { get; set; }
        public List<string> MachineList { get; set; }
    }
}
