/*
 * Database-first Entity Framework context that exposes the log and configuration tables as sets
 * and wraps the shipment stored procedure as a typed call. Its connection string and model mapping
 * come from the configuration entry named PromoStandardEntities.
 */
namespace OrderShipmentNotification.App_Data
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    
    public class PromoStandardEntities : DbContext
    {
        public PromoStandardEntities()
            : base("name=PromoStandardEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Entity Framework from building a model from these classes, so
            // the mapping must come from the model metadata named in the connection string.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<tbl_zLogs> tbl_zLogs { get; set; }
        public virtual DbSet<tbl_Promostandard> tbl_Promostandard { get; set; }
    
        public virtual ObjectResult<usp_OrderShipmentNotification_Result> usp_OrderShipmentNotification(string referenceNumber, Nullable<System.DateTime> shipmentDateTimeStamp, string queryType, string custNo)
        {
            // A null argument becomes a typed parameter with no value, which the procedure
            // receives as a database NULL; the same pattern repeats for all four parameters.
            var referenceNumberParameter = referenceNumber != null ?
                new ObjectParameter("referenceNumber", referenceNumber) :
                new ObjectParameter("referenceNumber", typeof(string));
    
            var shipmentDateTimeStampParameter = shipmentDateTimeStamp.HasValue ?
                new ObjectParameter("shipmentDateTimeStamp", shipmentDateTimeStamp) :
                new ObjectParameter("shipmentDateTimeStamp", typeof(System.DateTime));
    
            var queryTypeParameter = queryType != null ?
                new ObjectParameter("queryType", queryType) :
                new ObjectParameter("queryType", typeof(string));
    
            var custNoParameter = custNo != null ?
                new ObjectParameter("custNo", custNo) :
                new ObjectParameter("custNo", typeof(string));
    
            // Runs the function import by name and returns a result that can be enumerated only
            // once, so callers such as the service materialize it with ToList.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<usp_OrderShipmentNotification_Result>("usp_OrderShipmentNotification", referenceNumberParameter, shipmentDateTimeStampParameter, queryTypeParameter, custNoParameter);
        }
    }
}
