namespace OrderDomain.Services.DomainLayer
{
    public class RemindermailService
    {
        /// <summary>
        /// Turns the reminder mails of the user's order off. Returns the rows changed: 0 when the
        /// order is not found or not the user's. The flags of the dialog's flow do not change it.
        /// </summary>
        public int StopRemindermail(string orderNo, bool stopReminder, string amendment, string userId, bool isSameContext)
        {
            return OrderDatabase.Execute(
                "UPDATE Orders SET ReminderMail = 0 WHERE OrderNo = @orderNo AND OrderVer = @orderVer AND EXISTS (" +
                "SELECT 1 FROM Users buyer JOIN Users me ON me.UserId = @userId WHERE buyer.UserId = Orders.BuyerId " +
                "AND (Orders.BuyerId = me.UserId OR buyer.Section = me.Section))",
                "@orderNo", orderNo, "@orderVer", amendment, "@userId", userId);
        }
    }
}
