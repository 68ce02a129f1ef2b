namespace UserAuthority.dbHelper
{
    /// <summary>
    /// The name under which the user-authority layer reaches dbHelper.DB.
    /// </summary>
    public class DB : global::dbHelper.DB
    {
    }
}
