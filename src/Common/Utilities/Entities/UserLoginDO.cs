namespace Common.Utilities.Entities
{
    /// <summary>
    /// An ePS user: the handler's name and the address order documents are mailed to.
    /// </summary>
    public class UserLoginDO
    {
        public string NmHandlr { get; set; }
        public string Email { get; set; }
    }
}
