using System.Collections.Generic;
using System.Linq;
using Common.Utilities.Entities;
using OrderDomain.Model.DomainLayer.Entities;

namespace OrderDomain.Services.DomainLayer
{
    public class FindOrderService
    {
        /// <summary>
        /// An unknown user gets an empty record.
        /// </summary>
        public UserLoginDO FindUserInfo(string userId)
        {
            return OrderDatabase.Query("SELECT NmHandlr, Email FROM Users WHERE UserId = @userId",
                record => new UserLoginDO { NmHandlr = (string)record["NmHandlr"], Email = (string)record["Email"] },
                "@userId", userId).FirstOrDefault() ?? new UserLoginDO();
        }

        /// <summary>
        /// The order, if it is the user's. The flags of the dialog's flow do not change the lookup.
        /// </summary>
        public IEnumerable<Main> FindOrder(string orderNo, string amendment, string userId, bool isSameContext, bool isReminder)
        {
            return OrderDatabase.Query(OrderDatabase.UserOrders + " AND o.OrderNo = @orderNo AND o.OrderVer = @orderVer",
                OrderDatabase.ToOrder, "@userId", userId, "@orderNo", orderNo, "@orderVer", amendment);
        }
    }
}
