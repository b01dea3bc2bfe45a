// Stand-in for the F.O.X SDK (CyberZ ad-tracking): FoxPlugin and the FoxSDKManager component the
// game reaches through its SingletonBase. Nothing is sent; each event is printed.
using UnityEngine;

public static class FoxPlugin
{
    public static void sendStartSession() => Debug.Log("[F.O.X] start session");
}

public class FoxSDKManager : MonoBehaviour
{
    public void SendLtv(int ltvId) => Debug.Log($"[F.O.X] LTV {ltvId}");

    public void SendLtvPurchase(int ltvId, string productId, string currency, string price) =>
        Debug.Log($"[F.O.X] LTV {ltvId} purchase {productId} {price} {currency}");

    public void SendEventPurchase(string itemId, string productId, string itemName, double price, int count, string currency) =>
        Debug.Log($"[F.O.X] purchase event {itemId} {productId} '{itemName}' {price} x{count} {currency}");

    public void ReachPlayerRank(int before, int after) => Debug.Log($"[F.O.X] rank {before} -> {after}");
}
