/*
 * Connects a purchasing service to the scene: the component registers itself with DalmevanSauce
 * when it wakes and unregisters when destroyed, so callbacks only reach it while it exists. A
 * completed purchase's product id is passed on to whatever onPurchaseComplete holds.
 * Initialization and purchase failures are only logged, and initialization success does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

internal class DalmevanPurchaseDelegate : MonoBehaviour, IPurchaseDelegate {
    // ===============================================================
    // CONST VARIABLE
    // ===============================================================
    public static readonly string PRODUCT_ID_OF_NO_ADS = "removeadsandinfiniteballs";

    // ===============================================================
    // GET/SET
    // ===============================================================
    public Action<string> onPurchaseComplete { get; set; }

    // ===============================================================
    // FUNC
    // ===============================================================
    void Awake()
    {
	DalmevanSauce.RegisterPurchaseDelegate(this);
    }

    void OnDestroy()
    {
	DalmevanSauce.UnregisterPurchaseDelegate(this);
    }

    public void OnInitializeSuccess() {
    }

    public void OnInitializeFailure(InitializationFailureReason reason) {
	Debug.Log("OnInitializeFailure" + reason);
    }

    public void OnPurchaseComplete(string productId) {
	// The delegate is invoked without a check, so onPurchaseComplete must be assigned before any
	// purchase completes.
	onPurchaseComplete(productId);
    }

    public void OnPurchaseFailure(string productId, PurchaseFailureReason reason) {
	Debug.Log("OnPurchaseFailure" + reason);
    }
}
