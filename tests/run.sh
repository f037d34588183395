#!/usr/bin/env bash
# Starts the service as the README does, loads its own customers and shipments, posts SOAP requests with
# curl and checks each answer and the tbl_zLogs row the call left. Ends with 'N passed, N failed'.
cd "$(dirname "$0")/.."
url=$(bash start.sh | tee >(cat >&2) | tail -n 1) && [[ $url == http* ]] || { echo "the service did not start"; exit 1; }
db() { psql -h 127.0.0.1 -p 55432 -U postgres -d promostandards -Atq "$@"; }
db <<'SQL'
DELETE FROM "tbl_Customer" WHERE "Email" LIKE '%@test.example';
DELETE FROM "tbl_Shipment" WHERE "custNo" LIKE 'TEST%';
INSERT INTO "tbl_Customer" ("Email", "Password", "CustomerNumber") VALUES
    ('one@test.example', 'secret1', 'TEST1'), ('two@test.example', 'secret2', 'TEST2'), ('two@test.example', 'secret2', 'TEST3');
INSERT INTO "tbl_Shipment" ("custNo", "purchaseOrderNumber", "SalesOrderArray", "Completed", "trackNo", "shipDate", "shipmethod",
    "shipFromAddress1", "shipFromAddress2", "shipFromAddress3", "shipFromCity", "shipFromRegion", "shipFromPostalCode", "shipFromCountry",
    "shipToAddress1", "shipToAddress2", "shipToAddress3", "shipToCity", "shipToRegion", "shipToPostalCode", "shipToCountry") VALUES
    ('TEST1', 'PO-1', 'SO-1', true, 'TRK-A', '2026-02-01 09:00', 'UPS Ground', '1 Main St', '', '', 'Dallas', 'TX', '75001', 'US', '2 Oak Ave', ' ', '', 'Austin', 'TX', '73301', 'US'),
    ('TEST1', 'PO-1', 'SO-1', true, 'TRK-B', '2026-02-02 09:00', 'UPS Ground', '1 Main St', '', '', 'Dallas', 'TX', '75001', 'US', '2 Oak Ave', ' ', '', 'Austin', 'TX', '73301', 'US'),
    ('TEST1', 'PO-1', 'SO-1', true, 'TRK-D', NULL, 'UPS Ground', '1 Main St', '', '', 'Dallas', 'TX', '75001', 'US', '2 Oak Ave', ' ', '', 'Austin', 'TX', '73301', 'US'),
    ('TEST1', 'PO-2', 'SO-2', false, 'TRK-C', '2026-03-05 09:00', 'FedEx', '1 Main St', 'Dock 4', '', 'Dallas', 'TX', '75001', 'US', '9 Elm Rd', '', '', '', 'OK', '73001', 'US'),
    ('TEST3', 'PO-9', 'SO-9', true, 'TRK-Z', '2026-03-10 09:00', 'USPS', '5 Bay St', '', '', 'Tampa', 'FL', '33601', 'US', '7 Pine Ct', '', '', 'Miami', 'FL', '33101', 'US');
SQL
pass=0 fail=0
mail=/tmp/order-shipment-notification/smtp.log
call() { # $1: the request's elements; the rest goes to curl. Sets $r to the answer, the newest tbl_zLogs row and the mail sent.
    r=$(curl -s -H 'Content-Type: text/xml; charset=utf-8' -H 'SOAPAction: "getOrderShipmentNotification"' "${@:2}" --data \
        "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><GetOrderShipmentNotificationRequest xmlns=\"http://www.promostandards.org/WSDL/OrderShipmentNotificationService/1.0.0/\">$1</GetOrderShipmentNotificationRequest></s:Body></s:Envelope>" "$url")
    r+=" LOG:$(db -c 'SELECT "Logs", "Parameters", "CustomerEmail", "IP_Source" FROM "tbl_zLogs" ORDER BY id DESC LIMIT 1') MAILS:$(grep -c 'MESSAGE FOLLOWS' $mail) $(cat $mail)"
}
q() { echo "<wsVersion>1.0.0</wsVersion><id>${4-one@test.example}</id><password>${5-secret1}</password><queryType>$1</queryType><referenceNumber>$2</referenceNumber>$3"; }
check() { # a name, then what $r must hold; '!' before a text: what it must not
    local name=$1 s; shift
    for s; do
        if [[ $s == !* ]]; then grep -qF -- "${s:1}" <<<"$r"; else ! grep -qF -- "$s" <<<"$r"; fi &&
            { fail=$((fail + 1)); echo "FAIL $name: '$s' in: $r"; return; }
    done
    pass=$((pass + 1)); echo "ok $name"
}
from='<ShipFromAddress><address1>1 Main St</address1><address2>N\A</address2><address3>N\A</address3><address4>N\A</address4><city>Dallas</city><region>TX</region><postalCode>75001</postalCode><country>US</country></ShipFromAddress>'
to='<ShipToAddress><address1>2 Oak Ave</address1><address2>N\A</address2><address3>N\A</address3><address4>N\A</address4><city>Austin</city>'

call "$(q 1 PO-1)"
check "queryType 1: the purchase order's shipments, N\\A for empty addresses, 0001-01-01 for no ship date" "$from" "$to" '<purchaseOrderNumber>PO-1</purchaseOrderNumber><complete>true</complete>' \
    '<salesOrderNumber>SO-1</salesOrderNumber>' '<trackingNumber>TRK-A</trackingNumber><shipmentDate>2026-02-01T09:00:00</shipmentDate><shipmentMethod>UPS Ground</shipmentMethod>' \
    '<trackingNumber>TRK-B</trackingNumber>' '<trackingNumber>TRK-D</trackingNumber><shipmentDate>0001-01-01T00:00:00</shipmentDate>' '!TRK-C' '!<errorMessage>' 'LOG:Success|wsVersion: 1.0.0 | ID: one@test.example | Reference Number: PO-1 | Shipdate: ' '| QueryType: Item1|one@test.example|127.0.0.1'
call "$(q 2 SO-1)"
check "queryType 2: the sales order's shipments" '<salesOrderNumber>SO-1</salesOrderNumber>' '<trackingNumber>TRK-A</trackingNumber>' '<trackingNumber>TRK-B</trackingNumber>' \
    '!TRK-C' 'QueryType: Item2'
call "$(q 3 x '<shipmentDateTimeStamp>2026-02-02T00:00:00</shipmentDateTimeStamp>')"
check "queryType 3: shipments since shipmentDateTimeStamp" '<trackingNumber>TRK-B</trackingNumber>' '<trackingNumber>TRK-C</trackingNumber>' '!TRK-A' '!TRK-Z' \
    '<address2>Dock 4</address2>' '<city>N\A</city><region>OK</region>' '</ShipmentLocationArray><complete>false</complete>' 'Shipdate: 2/2/2026 12:00:00 AM | QueryType: Item3'
call "$(q 1 'PO-9|TEST3' '' two@test.example secret2)" -H 'X-Forwarded-For: 203.0.113.7, 198.51.100.1'
check "REF|CUSTNO searches another of the caller's customer numbers; the log takes X-Forwarded-For's first address" '<trackingNumber>TRK-Z</trackingNumber>' 'Reference Number: PO-9|TEST3' '|203.0.113.7'
call "$(q 1 PO-9)"
check "301: REF alone searches the caller's own shipments only" '<code>301</code>' 'LOG:reference number not found|'
call "$(q 1 'PO-9|TEST3')"
check "301: REF|CUSTNO with another customer's number" '<code>301</code>' '!TRK-Z'
call "$(q 1 PO-1 | sed 's/1.0.0/2.0.0/')"
check "115: wsVersion" '<code>115</code>' '!<OrderShipmentNotificationArray>' 'LOG:wsVersion not found|wsVersion: 2.0.0'
call "$(q 1 PO-1 | sed 's|<id>.*</id>||')"
check "110: no id" '<code>110</code>' 'LOG:Authentication Credential Required|'
call "$(q 1 PO-1 '' nobody@test.example)"
check "100: unknown id" '<code>100</code><description>ID nobody@test.example not found.</description>' '|nobody@test.example|'
call "$(q 1 PO-1 '' two@test.example secret1)"
check "105: another customer's password; no error report mailed for it or any call before" '<code>105</code>' '!TRK-' 'LOG:Authentication Credentials failed|' 'MAILS:0'
call "$(q 4 PO-1)"
check "300: queryType 4" '<code>300</code>' 'LOG:queryType not found|'
call "$(q 3 x '<shipmentDateTimeStamp>2026-03-01T00:00:00</shipmentDateTimeStamp>' | sed 's|<referenceNumber>.*</referenceNumber>||')"
check "queryType 3 without referenceNumber" '<trackingNumber>TRK-C</trackingNumber>' '!TRK-B' '!<errorMessage>' 'Reference Number:  |' 'MAILS:0'
db -c 'ALTER FUNCTION "usp_OrderShipmentNotification" RENAME TO "usp_gone"'
call "$(q 1 PO-1)"
db -c 'ALTER FUNCTION "usp_gone" RENAME TO "usp_OrderShipmentNotification"'
check "999: the database fails; its error report is mailed" '<code>999</code><description>General Error' 'MAILS:1' \
    "Subject: Web Api Error Report" '<p>Parameters: wsVersion: 1.0.0 | ID: one@test.example | Reference Number: PO-1 | Shipdate: '
echo "$pass passed, $fail failed"
[ $fail = 0 ]
