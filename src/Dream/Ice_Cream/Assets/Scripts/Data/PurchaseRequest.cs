/*
 * Carries one store purchase to the server as an item ID, a receipt certificate and a transaction
 * ID, and renders them as JSON through ToJason. It extends ServerRequest, and only the
 * five-argument constructor passes a request type and callback to the base class.
 */
using System;
using UnityEngine;
using Stores;
using Pathfinding.Serialization.JsonFx;

[System.Serializable]
public class PurchaseRestRequest : ServerRequest
{
    public int ItemID;
    public string Certificate;
    public string TransactionID;

    public PurchaseRestRequest()
    {
        ItemID = -1;
        Certificate = null;
        TransactionID = null;
    }

    public PurchaseRestRequest(REST.Restful.eRequestType i_type, ServerRequestCallback i_callback, int i_item, string i_cert, string i_trans)
        : base(i_type, i_callback)
    {
        ItemID = i_item;
        Certificate = i_cert;
        TransactionID = i_trans;
    }

    public PurchaseRestRequest(int i_item, string i_cert, string i_trans)
    {
        ItemID = i_item;
        Certificate = i_cert;
        TransactionID = i_trans;
    }

    public string ToJason()
    {
        string json = "{";
        json += "\"item_id\":" + ItemID;

        if (!string.IsNullOrEmpty(Certificate))
            json += ",\"certificate\":" + CertificateToJson();

        if (!string.IsNullOrEmpty(TransactionID))
            json += ",\"transaction_id\":" + "\"" + TransactionID + "\"";

        json += "}";

        Logger.Log("Json to pass -- " + json, (int)Logger.eType.Info, LogTag.Default);

        return json;
    }

    private string CertificateToJson()
    {
        string clean_cert = Certificate;
        // Removes every space, then turns a quoted "json" string into a nested object by dropping
        // its quotes, so "json":"{…}", becomes "json":{…},.
        clean_cert = clean_cert.Replace(" ", string.Empty);

        //I know this is a special use case hack
        clean_cert = clean_cert.Replace("\"json\":\"{", "\"json\":{");
        clean_cert = clean_cert.Replace("\"}\",", "\"},");

        return clean_cert;
    }
}
