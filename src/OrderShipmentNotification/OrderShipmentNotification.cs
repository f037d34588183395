/*
 * Serves the shipment notification operation: it authenticates the caller against customer
 * records, runs the shipment stored procedure for the resolved customer number and reference, and
 * maps each result row into the nested response arrays. Validation steps run in a fixed order, and
 * each one fills the response's errorMessage and throws, so a single catch block handles every
 * failure path. Errors that no validation step coded are reported as code 999 and emailed with the
 * request parameters. Every call, successful or not, ends by writing one log row through the
 * shared context and then disposing that context, and the response is returned rather than a
 * fault.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Mail;
using System.ServiceModel;
using System.Web.UI;
using OrderShipmentNotification.App_Data;
using PromoStandards.InventoryService.Contract.v1;

namespace OrderShipmentNotification
{

    /// <summary>
    /// PerCall gives each request a fresh instance, so the two fields below are created per call
    /// and the disposal at the end of the operation only affects that call's context.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class OrderShipmentNotif : OrderShipmentNotificationService
    {
        /// <summary>
        /// Shared by the stored procedure call and InsertLogs; it is disposed at the end of
        /// getOrderShipmentNotification, so InsertLogs must run before that.
        /// </summary>
        PromoStandardEntities db = new PromoStandardEntities();
        /// <summary>
        /// Source of the customer rows used for authentication and for choosing the customer
        /// number.
        /// </summary>
        CustomerHandler customerDb = new CustomerHandler();
        #region OrderShipmentNotification
        public getOrderShipmentNotificationResponse1 getOrderShipmentNotification(
            getOrderShipmentNotificationRequest1 request)
        {
            var responses = new GetOrderShipmentNotificationResponse();
            GetOrderShipmentNotificationResponseOrderShipmentNotification[] ord = null;
            GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrder[] sales;
            GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrderShipmentLocation[] shipmentlocation;
            GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrderShipmentLocationShipToAddress[] shipToAddr;
            GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrderShipmentLocationShipFromAddress[] shipFromAddr;
            GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrderShipmentLocationPackage[] pack;
            // A code of 0 means no validation step has failed yet; the catch block relies on that
            // to tell coded errors from unexpected ones.
            var erroMessages = new errorMessage();

            List<tbl_Customer> customers = null;
            var errorMsg = "Success";

            var queryType = request.GetOrderShipmentNotificationRequest.queryType;
            // An unset shipmentDateTimeStamp holds the DateTime default; when its printed date
            // part matches that default, the current time is sent to the procedure instead.
            var shipDate = (Convert.ToString(request.GetOrderShipmentNotificationRequest.shipmentDateTimeStamp)
                .Split(new[] {' '}).First() == "1/1/0001"
                    ? DateTime.Now
                    : request.GetOrderShipmentNotificationRequest.shipmentDateTimeStamp);
            // Built before validation so that the log row and any error email carry the request
            // values even when an early step fails; the password is not included.
            var param = String.Format("wsVersion: {0} | ID: {1} | Reference Number: {2} | Shipdate: {3} | QueryType: {4}",
                    request.GetOrderShipmentNotificationRequest.wsVersion, request.GetOrderShipmentNotificationRequest.id,
                    request.GetOrderShipmentNotificationRequest.referenceNumber, shipDate, queryType);

            try {
                // Checks run in this order: version (115), missing ID (110), unknown ID (100),
                // wrong password (105), query type (300), then no rows (301); the first failure
                // wins.
                if (request.GetOrderShipmentNotificationRequest.wsVersion != "1.0.0") {
                    erroMessages.code = 115;
                    erroMessages.description = "wsVersion not found";
                    responses.errorMessage = erroMessages;
                    throw new Exception(erroMessages.description);
                }

                if (request.GetOrderShipmentNotificationRequest.id != null) {
                    // An email can match more than one customer; only the first match's password
                    // is checked, but every match can supply the customer number below.
                    customers =
                        customerDb.tbl_Customer.Where(c => c.Email == request.GetOrderShipmentNotificationRequest.id).ToList();
                    if (customers.Count == 0) {
                        erroMessages.code = 100;
                        erroMessages.description = "ID " + request.GetOrderShipmentNotificationRequest.id + " not found.";
                        responses.errorMessage = erroMessages;
                        throw new Exception(erroMessages.description);
                    }

                    if (customers[0].Password != request.GetOrderShipmentNotificationRequest.password) {
                        erroMessages.code = 105;
                        erroMessages.description = "Authentication Credentials failed";
                        responses.errorMessage = erroMessages;
                        throw new Exception(erroMessages.description);
                    }
                }
                else {
                    erroMessages.code = 110;
                    erroMessages.description = "Authentication Credential Required";
                    responses.errorMessage = erroMessages;
                    throw new Exception(erroMessages.description);
                }

                // Item4 is the enum member serialized as "4"; it is rejected here, which leaves
                // query types 1 to 3.
                if (request.GetOrderShipmentNotificationRequest.queryType == GetOrderShipmentNotificationRequestQueryType.Item4) {
                    erroMessages.code = 300;
                    erroMessages.description = "queryType not found";
                    responses.errorMessage = erroMessages;
                    throw new Exception(erroMessages.description);
                }

                var counter = 0;
                var custNo = "";
                var refno = "";
                // A reference of the form value|customerNumber selects one of the caller's own
                // customer numbers. Example: "PO55|C2" splits to ["PO55","C2"]; if C2 belongs to a
                // matched customer, custNo is C2 and refno is PO55, and "A|B|C2" would send only
                // "A". With "PO55" alone or an unknown suffix, the first customer's number is used
                // and the whole string is sent. A null reference becomes [""], takes the else
                // branch, and passes null to the procedure.
                var refnosearch = (request.GetOrderShipmentNotificationRequest.referenceNumber ?? "").Split('|');
                if (refnosearch.Length > 1 && customers.Exists(c => c.CustomerNumber == refnosearch[refnosearch.Length - 1])) {
                    custNo = refnosearch[refnosearch.Length - 1];
                    refno = refnosearch[0];
                }
                else {
                    custNo = customers[0].CustomerNumber;
                    refno = request.GetOrderShipmentNotificationRequest.referenceNumber;
                }
                // queryType.ToString() yields the member name, such as "Item1", not the serialized
                // value "1"; the procedure receives that name.
                var shipments = db.usp_OrderShipmentNotification(
                    refno, shipDate,
                    queryType.ToString(), custNo).ToList();

                // An empty result is reported as code 301 rather than as an empty array.
                if (shipments.Count == 0) {
                    erroMessages.code = 301;
                    erroMessages.description = "reference number not found";
                    responses.errorMessage = erroMessages;
                    throw new Exception(erroMessages.description);
                }

                // Each result row becomes its own order entry with exactly one sales order,
                // location, ship-from address, ship-to address and package; rows sharing a
                // purchase order number are not merged. All six arrays share the index counter.
                ord = new GetOrderShipmentNotificationResponseOrderShipmentNotification[shipments.Count];
                sales = new GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrder[shipments.Count];
                shipmentlocation = new GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrderShipmentLocation[shipments.Count];
                shipToAddr = new GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrderShipmentLocationShipToAddress[shipments.Count];
                shipFromAddr = new GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrderShipmentLocationShipFromAddress[shipments.Count];
                pack = new GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrderShipmentLocationPackage[shipments.Count];

                foreach (var row in shipments) {

                    // A null shipDate becomes DateTime.MinValue, and the value goes through
                    // ToString and Parse with the current culture before being assigned.
                    pack[counter] =
                        new GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrderShipmentLocationPackage {
                            trackingNumber = row.trackNo,
                            shipmentMethod = row.shipmethod,
                            shipmentDate = System.DateTime.Parse(row.shipDate.GetValueOrDefault().ToString())
                        };
                    // Only an exact empty string is replaced by "N\A"; a null stays null. address4
                    // is always "N\A".
                    shipFromAddr[counter] =
                        new GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrderShipmentLocationShipFromAddress {
                            address1 = (row.shipFromAddress1 == "" ? "N\\A" : row.shipFromAddress1),
                            address2 = (row.shipFromAddress2 == "" ? "N\\A" : row.shipFromAddress2),
                            address3 = (row.shipFromAddress3 == "" ? "N\\A" : row.shipFromAddress3),
                            address4 = "N\\A",
                            city = (row.shipFromCity == "" ? "N\\A" : row.shipFromCity),
                            country = (row.shipFromCountry == "" ? "N\\A" : row.shipFromCountry),
                            postalCode = (row.shipFromPostalCode == "" ? "N\\A" : row.shipFromPostalCode),
                            region = (row.shipFromRegion == "" ? "N\\A" : row.shipFromRegion)
                        };
                    // Ship-to fields also treat a single space as empty, so " " becomes "N\A"
                    // while longer blank strings pass through unchanged.
                    shipToAddr[counter] =
                        new GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrderShipmentLocationShipToAddress {
                            address1 =
                                (row.shipToAddress1 == "" ? "N\\A" : (row.shipToAddress1 == " " ? "N\\A" : row.shipToAddress1)),
                            address2 =
                                (row.shipToAddress2 == "" ? "N\\A" : (row.shipToAddress2 == " " ? "N\\A" : row.shipToAddress2)),
                            address3 =
                                (row.shipToAddress3 == "" ? "N\\A" : (row.shipToAddress3 == " " ? "N\\A" : row.shipToAddress3)),
                            address4 = "N\\A",
                            city = (row.shipToCity == "" ? "N\\A" : (row.shipToCity == " " ? "N\\A" : row.shipToCity)),
                            country = (row.shipToCountry == "" ? "N\\A" : (row.shipToCountry == " " ? "N\\A" : row.shipToCountry)),
                            postalCode =
                                (row.shipToPostalCode == "" ? "N\\A" : (row.shipToPostalCode == " " ? "N\\A" : row.shipToPostalCode)),
                            region = (row.shipToRegion == "" ? "N\\A" : (row.shipToRegion == " " ? "N\\A" : row.shipToRegion))
                        };

                    // complete is always true and the destination type is always Commercial at
                    // this level; the row's Completed and shipmentDestinationType do not affect
                    // it.
                    shipmentlocation[counter] =
                        new GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrderShipmentLocation {
                            complete = true,
                            ShipFromAddress =
                                new[] {
                                    shipFromAddr[counter]
                                },
                            ShipToAddress =
                                new[] {
                                    shipToAddr[counter]
                                },
                            shipmentDestinationType = shipmentDestinationTypeType.Commercial,
                            PackageArray = new[] {pack[counter]}
                        };
                    // Convert.ToBoolean on a nullable bool goes through the object overload, so a
                    // null Completed becomes false.
                    sales[counter] =
                        new GetOrderShipmentNotificationResponseOrderShipmentNotificationSalesOrder {
                            salesOrderNumber = row.SalesOrderArray,
                            complete = Convert.ToBoolean(row.Completed),
                            ShipmentLocationArray = new[] {

                                shipmentlocation[counter]
                            }
                        };
                    // The order's complete flag uses the same null-to-false conversion as the
                    // sales order.
                    ord[counter] =
                        new GetOrderShipmentNotificationResponseOrderShipmentNotification {
                            SalesOrderArray = new[] {
                                sales[counter]
                            },
                            purchaseOrderNumber = row.purchaseOrderNumber,
                            complete = Convert.ToBoolean(row.Completed)
                        };

                    counter += 1;

                }
                // Set only when mapping finishes; on any failure the array stays null and only
                // errorMessage is returned.
                responses.OrderShipmentNotificationArray = ord;
            }
            catch (Exception ex) {
                // A non-zero code means a validation step already described the error, so no email
                // is sent; anything else, such as a database exception, becomes code 999 and is
                // emailed.
                if (erroMessages.code == 0) {
                    erroMessages.code = 999;
                    erroMessages.description = "General Error —— Contact the System Service Provider.";
                    responses.errorMessage = erroMessages;
                    SendErrors(ex, param);
                }

                // The exception message, not the public description, is what goes into the log
                // row.
                errorMsg = ex.Message;
            }
            // Runs after both success and failure; Logs holds "Success" or the exception message.
            InsertLogs("Shipment Notification", errorMsg, param, request.GetOrderShipmentNotificationRequest.id);
            // Must follow InsertLogs, which uses this context.
            db.Dispose();
            return new getOrderShipmentNotificationResponse1(responses);

        }

        /// <summary>
        /// Returns the first address in X-Forwarded-For when that header is present, else
        /// REMOTE_ADDR. Splitting a non-empty string always yields at least one element, so the
        /// length check always passes. Needs HttpContext.Current, which is null outside an ASP.NET
        /// request.
        /// </summary>
        protected string GetIPAddress() {
            var context = System.Web.HttpContext.Current;
            var ipAddress = context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (!string.IsNullOrEmpty(ipAddress)) {
                var addresses = ipAddress.Split(',');
                if (addresses.Length != 0) {
                    return addresses[0];
                }
            }

            return context.Request.ServerVariables["REMOTE_ADDR"];
        }

        /// <summary>
        /// Builds an HTML report with the time, request parameters, exception message, source,
        /// target site, stack trace and inner exception, then sends it synchronously. The
        /// parameterless SmtpClient takes its host and credentials from the application's mail
        /// settings in configuration.
        /// </summary>
        public void SendErrors(Exception ex, string param) {
            String messageBody = "";
            MailMessage msg = new MailMessage();
            msg.From = new MailAddress("errors@company.example", "WebApi Master");
            msg.To.Add("errors@company.example");
            msg.CC.Add("support@company.example");
            msg.Subject = "Web Api Error Report";
            msg.IsBodyHtml = true;
            messageBody += "<div style='font-size:11px'>";
            messageBody += "<div>" + "Time: " + DateTime.Now.ToString() + "</div> <br/>";
            messageBody += "<div>" + "<p>" + "API: Order Shipment Notification" + "</p>" + "</div>";
            messageBody += "<div>" + "<p>" + "Parameters: " + param + "</p>" + "</div> <br/>";
            messageBody += "<div>" + "<p>" + "Message: " + ex.Message + "</p>" + "<p>" + "Source: " + ex.Source + "</p>" +
                           "<p>" + "TargetSite: " + ex.TargetSite + "</p>" + "</div> <br/>";
            messageBody += "<div>" + "<p>" + "Stack Trace: " + ex.StackTrace + "</p>" + "</div> <br/>";
            messageBody += "<div>" + "<p>" + "Inner Exception: " + ex.InnerException + "</p>" + "</div> <br/>";
            messageBody += "</div>";

            msg.Body = messageBody;
            var smtpclient = new SmtpClient {
                DeliveryMethod = SmtpDeliveryMethod.Network
            };
            smtpclient.Send(msg);
        }
        /// <summary>
        /// Adds one log row and saves immediately, so each call commits its own row; the source IP
        /// comes from GetIPAddress and the time is local server time.
        /// </summary>
        public void InsertLogs(string webservice, string logs, string param, string email) {

            db.tbl_zLogs.Add(
                new tbl_zLogs {
                    Web_Service = webservice,
                    Logs = logs,
                    Parameters = param,
                    CustomerEmail = email,
                    IP_Source = GetIPAddress(),
                    Date_Created = DateTime.Now
                });
            db.SaveChanges();
        }

        #endregion

    }
}
