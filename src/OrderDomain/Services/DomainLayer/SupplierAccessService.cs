using System.Collections.Generic;
using OrderDomain.Model.DomainLayer.Entities;

namespace OrderDomain.Services.DomainLayer
{
    public class SupplierAccessService
    {
        /// <summary>
        /// All the user's orders, newest first. The flags of the dialog's flow do not change the
        /// lookup.
        /// </summary>
        public IEnumerable<Main> SupplierAccess(string userId, bool isSameContext, bool isFindAllOrders)
        {
            return OrderDatabase.Query(OrderDatabase.UserOrders + " ORDER BY o.OrderDate DESC",
                OrderDatabase.ToOrder, "@userId", userId);
        }
    }
}
