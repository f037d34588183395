namespace PromoStandards.InventoryService.Contract.v1 {
    using System.Xml.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.promostandards.org/WSDL/OrderShipmentNotificationService/1.0.0/")]
    public enum GetOrderShipmentNotificationRequestQueryType {
        
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,
        
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2,
        
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Item3,
        
        [System.Xml.Serialization.XmlEnumAttribute("4")]
        Item4,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.promostandards.org/WSDL/OrderShipmentNotificationService/1.0.0/", ConfigurationName="PromoStandards.InventoryService.Contract.v1.OrderShipmentNotificationSe" +
        "rvice")]
    public interface OrderShipmentNotificationService {
        
        // CODEGEN: Generating message contract since the operation getOrderShipmentNotification is not RPC nor Document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="getOrderShipmentNotification")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Document)]
        getOrderShipmentNotificationResponse1 getOrderShipmentNotification(getOrderShipmentNotificationRequest1 request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.promostandards.org/WSDL/OrderShipmentNotificationService/1.0.0/")]
    public enum dimUOMType {
        
        Inches,
        
        Feet,
        
        mm,
        
        cm,
        
        Meters,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.promostandards.org/WSDL/OrderShipmentNotificationService/1.0.0/")]
    public enum shipmentDestinationTypeType {
        
        Commercial,
        
        Residential,
        
        None,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.promostandards.org/WSDL/OrderShipmentNotificationService/1.0.0/")]
    public enum weightUOMType {
        
        Ounces,
        
        Pounds,
        
        Grams,
        
        KG,
    }
}
