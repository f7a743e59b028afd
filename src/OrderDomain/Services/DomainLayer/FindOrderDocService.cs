/*
 * Looks up one of the user's orders and, when it is found, mails a short plain-text summary of it
 * to the user's stored address. The order list is returned whether or not a mail went out. If
 * sending fails, the exception ends the call before anything is returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using OrderDomain.Model.DomainLayer.Entities;

namespace OrderDomain.Services.DomainLayer
{
    public class FindOrderDocService
    {
        readonly FindOrderService _order = new FindOrderService();

        /// <summary>
        /// The order, if it is the user's, whose document is then mailed to the user through the
        /// SMTP server of Web.config's mailSettings.
        /// </summary>
        public IEnumerable<Main> FindOrderDoc(string orderNo, string amendment, string userId, bool isSameContext)
        {
            // ToList runs the query once, so Count and orders[0] read the same rows. isReminder is
            // passed as false, and FindOrder does not use it.
            var orders = _order.FindOrder(orderNo, amendment, userId, isSameContext, false).ToList();
            if (orders.Count > 0)
            {
                var ord = orders[0];
                using (var mail = new MailMessage())
                using (var smtp = new SmtpClient())
                {
                    // An order is found only when the Users table holds the user, since UserOrders
                    // joins on it, so FindUserInfo returns that user's own row here.
                    mail.To.Add(_order.FindUserInfo(userId).Email);
                    mail.Subject = string.Format("ePS Order document {0}/{1}", ord.OrderNo, ord.OrderVer);
                    mail.Body = string.Format("Order No.: {0}/{1}\nOrder date: {2:yyyy-MM-dd}\nSupplier status: {3}\nBuyer status: {4}\n\n" +
                        "Status codes: 1 New, 2 Read, 3 Answered, 4 Deleted", ord.OrderNo, ord.OrderVer, ord.OrderDate, ord.Status, ord.StatusBuy);
                    // Neither the message nor the client names a host or a sender, so both come
                    // from mailSettings. An SmtpException stops FindOrderDoc before it returns the
                    // orders.
                    smtp.Send(mail);
                }
            }
            return orders;
        }
    }
}
