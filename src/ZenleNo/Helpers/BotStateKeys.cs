/*
 * Names of per-user state entries, kept in one place so code that writes an entry and code that
 * reads it use the same key string. Each value is spelled exactly like its field name.
 */
namespace ZenleNo.Helpers
{
    public static class BotStateKeys
    {
        public static readonly string UserName = "UserName";
        public static readonly string UserId = "UserId";
        public static readonly string UserNameRequested = "UserNameRequested";
        public static readonly string UserIdRequested = "UserIdRequested";

        public static readonly string Error = "Error";

        /// <summary>
        /// Keys from here on are named after the bot's topics: order status, reminders, order
        /// lookup, access requests and order documents.
        /// </summary>
        public static readonly string OrderStatus = "OrderStatus";
        public static readonly string Reminder = "Reminder";
        public static readonly string FindOrder = "FindOrder";
        public static readonly string BuyerAccess = "BuyerAccess";
        public static readonly string FindAllOrders = "FindAllOrders";
        public static readonly string OrderOK = "OrderOK";
        public static readonly string SupplierAccess = "SupplierAccess";
        public static readonly string OrderDocument = "OrderDocument";
    }
}
