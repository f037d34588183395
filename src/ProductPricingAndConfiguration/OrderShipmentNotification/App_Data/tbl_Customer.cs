/*
 * Customer account entity; the service looks callers up by Email, compares Password, and uses
 * CustomerNumber to scope the shipment query.
 */
namespace OrderShipmentNotification
{
    using System;
    
    public class tbl_Customer
    {
        public int id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string CompanyName { get; set; }
        public string Phone { get; set; }
        public string CustomerNumber { get; set; }
        public string CustomerName { get; set; }
        public System.DateTime DateCreated { get; set; }
    }
}
