/*
 * Entity for a configuration row pairing a year and facility with a server and database name, plus
 * a default flag.
 */
namespace OrderShipmentNotification.App_Data
{
    using System;
    
    public class tbl_Promostandard
    {
        public int ID { get; set; }
        public Nullable<int> YEAR { get; set; }
        public string DatabaseName { get; set; }
        public string ServerName { get; set; }
        public Nullable<byte> isdefault { get; set; }
        public string facility { get; set; }
    }
}
