using System;

namespace OrderDomain.Model.DomainLayer.Entities
{
    /// <summary>
    /// An order. Status (supplier) and StatusBuy (buyer) are 1 New, 2 Read, 3 Answered, 4 Deleted.
    /// </summary>
    public class Main
    {
        public string OrderNo { get; set; }
        public string OrderVer { get; set; }
        public DateTime OrderDate { get; set; }
        public int Status { get; set; }
        public int StatusBuy { get; set; }
    }
}
