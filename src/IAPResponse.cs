/*
 * Holds the result of a store purchase: a success flag, the product id and optional failure text,
 * stamped with local time when built. The three-argument constructor chains to the two-argument
 * one.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;


public class IAPResponse
{
    public bool response;
    public string purchaseId;
    public string error;
    public DateTime date;

    public IAPResponse(bool response, string purchaseId)
    {
        this.response = response;
        this.purchaseId = purchaseId;
        this.date = System.DateTime.Now;
    }

    public IAPResponse(bool response, string purchaseId, string error) : this(response, purchaseId)
    {
        this.error = error;
    }
}
