/*
 * Row type for a stored-procedure result, one shipment record per instance, with customer and
 * order numbers, ship-to address, package dimensions and weights, billing amounts, carrier and
 * tracking details, and email notification status.
 */
namespace OrderShipmentNotification.App_Data
{
    using System;
    
    public class f_DEVusp_OrderShipmentNotification_Result
    {
        /// <summary>
        /// lineid is the only non-nullable numeric column, so a NULL there cannot be represented by
        /// this class.
        /// </summary>
        public int lineid { get; set; }
        public string voided { get; set; }
        public string custno { get; set; }
        public string contno { get; set; }
        public string pono { get; set; }
        public string sono { get; set; }
        public string jobname { get; set; }
        public string personalization { get; set; }
        public string company { get; set; }
        public string contact { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
        public string country { get; set; }
        /// <summary>
        /// Numeric and date columns are nullable, so a NULL in the result set reaches the caller as
        /// null rather than zero or a default date; string columns likewise arrive as null.
        /// </summary>
        public Nullable<double> billableweight { get; set; }
        public Nullable<double> actualweight { get; set; }
        public Nullable<double> boxheight { get; set; }
        public Nullable<double> boxwidth { get; set; }
        public Nullable<double> boxdepth { get; set; }
        public Nullable<double> billamount { get; set; }
        public Nullable<double> actualcost { get; set; }
        public string trackno { get; set; }
        public string carrier { get; set; }
        public string shipmethod { get; set; }
        public Nullable<System.DateTime> shipdate { get; set; }
        public string emailaddress { get; set; }
        public string emailed { get; set; }
        public Nullable<System.DateTime> emaildate { get; set; }
        public string fromaccount { get; set; }
        public string thirdpartyacct { get; set; }
        public string facility { get; set; }
        public string refno { get; set; }
        public string rawrefnodata { get; set; }
        public string billdutyandtaxto { get; set; }
        public Nullable<System.DateTime> dateTracked { get; set; }
        public string billtranspoto { get; set; }
    }
}
