/*
 * Reports every transaction as valid by calling result with true immediately.
 */
using UnityEngine;
using System;
using Prime31;

public class ReceiptValidator : MonoBehaviour
{
    public void ValidateReceipt(Iap.Transaction transaction, Action<bool> result)
    {
        result(true);
    }
}
