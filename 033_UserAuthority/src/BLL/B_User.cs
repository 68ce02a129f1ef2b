namespace UserAuthority.BLL
{
    /// <summary>
    /// The login dialog holds one; it calls nothing on it.
    /// </summary>
    public class B_User
    {
    }
}
