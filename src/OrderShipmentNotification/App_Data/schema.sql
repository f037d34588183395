-- The service's PostgreSQL database: customers, the request log, shipments and usp_OrderShipmentNotification.
-- start.sh loads it at each start; loading it again keeps the data.
CREATE TABLE IF NOT EXISTS "tbl_Customer" ("id" serial PRIMARY KEY, "Email" text, "Password" text, "CompanyName" text,
    "Phone" text, "CustomerNumber" text, "CustomerName" text, "DateCreated" timestamp NOT NULL DEFAULT now());

CREATE TABLE IF NOT EXISTS "tbl_zLogs" ("id" serial PRIMARY KEY, "Web_Service" text, "Logs" text, "Parameters" text,
    "CustomerEmail" text, "IP_Source" text, "Date_Created" timestamp NOT NULL);

-- One row a shipped package: the columns of usp_OrderShipmentNotification_Result and the customer number.
CREATE TABLE IF NOT EXISTS "tbl_Shipment" ("purchaseOrderNumber" text, "SalesOrderArray" text, "Completed" boolean,
    "shipmentDestinationType" text, "shipFromAddress1" text, "shipFromAddress2" text, "shipFromAddress3" text,
    "shipFromCity" text, "shipFromRegion" text, "shipFromPostalCode" text, "shipFromCountry" text,
    "shipToAddress1" text, "shipToAddress2" text, "shipToAddress3" text, "shipToCity" text, "shipToRegion" text,
    "shipToPostalCode" text, "shipToCountry" text, "trackNo" text, "shipDate" timestamp, "shipmethod" text,
    "custNo" text NOT NULL);

-- queryType Item1: by purchase order number, Item2: by sales order number, Item3: shipped since shipmentDateTimeStamp.
CREATE OR REPLACE FUNCTION "usp_OrderShipmentNotification"("referenceNumber" text, "shipmentDateTimeStamp" timestamp,
    "queryType" text, "custNo" text) RETURNS SETOF "tbl_Shipment" LANGUAGE sql AS $$
    SELECT * FROM "tbl_Shipment" s WHERE s."custNo" = $4 AND CASE $3
        WHEN 'Item1' THEN s."purchaseOrderNumber" = $1
        WHEN 'Item2' THEN s."SalesOrderArray" = $1
        WHEN 'Item3' THEN s."shipDate" >= $2 END
    ORDER BY s."shipDate", s."trackNo" $$;
