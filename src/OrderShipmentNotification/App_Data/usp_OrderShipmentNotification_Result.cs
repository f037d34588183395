/*
 * Row returned by the shipment stored procedure; the service turns each row into one order with a
 * single sales order, location and package, copying addresses, tracking number, method and date.
 */
namespace OrderShipmentNotification.App_Data
{
    using System;

    public class usp_OrderShipmentNotification_Result
    {
        public string purchaseOrderNumber { get; set; }
        public string SalesOrderArray { get; set; }
        /// <summary>
        /// Nullable; the service converts a null here to false for its complete flags.
        /// </summary>
        public Nullable<bool> Completed { get; set; }
        public string shipmentDestinationType { get; set; }
        public string shipFromAddress1 { get; set; }
        public string shipFromAddress2 { get; set; }
        public string shipFromAddress3 { get; set; }
        public string shipFromCity { get; set; }
        public string shipFromRegion { get; set; }
        public string shipFromPostalCode { get; set; }
        public string shipFromCountry { get; set; }
        public string shipToAddress1 { get; set; }
        public string shipToAddress2 { get; set; }
        public string shipToAddress3 { get; set; }
        public string shipToCity { get; set; }
        public string shipToRegion { get; set; }
        public string shipToPostalCode { get; set; }
        public string shipToCountry { get; set; }
        public string trackNo { get; set; }
        /// <summary>
        /// A null date becomes DateTime.MinValue when the service reads it with GetValueOrDefault.
        /// </summary>
        public Nullable<System.DateTime> shipDate { get; set; }
        public string shipmethod { get; set; }
    }
}
