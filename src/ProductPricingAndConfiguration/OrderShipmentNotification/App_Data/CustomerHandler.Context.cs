/*
 * An EF6 context over the connection string named CustomerHandler, exposing tbl_Customer;
 * OnModelCreating throws, so the model cannot be built code-first.
 */
namespace OrderShipmentNotification
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public class CustomerHandler : DbContext
    {
        public CustomerHandler()
            : base("name=CustomerHandler")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<tbl_Customer> tbl_Customer { get; set; }
    }
}
