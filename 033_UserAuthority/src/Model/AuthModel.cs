namespace UserAuthority.Model
{
    /// <summary>One right (AuthNo) a user group holds on a menu.</summary>
    public class AuthModel
    {
        public string MenuNo { get; set; }
        public string AuthNo { get; set; }
        public string AuthType { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>One row of t_SYS_Menu.</summary>
    public class MenuModel
    {
        public string MenuNo { get; set; }
        public string MenuName { get; set; }
        public string ParentMenuNo { get; set; }
        public int SortNo { get; set; }
    }
}
