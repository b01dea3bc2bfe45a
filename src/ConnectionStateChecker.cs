/*
 * Shows the device's network reachability in the Text on the same object, polling every 0.1 s. The
 * text turns red when the state changes. A connection message pushed in by other code through
 * UpdatePhotonConnectionStateString is appended after it. The last started instance is stored
 * statically so GetInstance can find it.
 */
using System;
using UniRx;
using UnityEngine;
using Random = System.Random;
using UnityEngine.UI;

public class ConnectionStateChecker : MonoBehaviour
{
    Text              text;
    NetworkReachability state;
    static GameObject instance;

    string internetReachabilityMessage = "";
    string photonConnectMessage = "";

    void Start()
    {
        state = Application.internetReachability;
        text = gameObject.GetComponent<Text>();

        UpdateInternetReachabilityMessage(state);
        // The first text omits the connection message part.
        text.text = internetReachabilityMessage;

        // The first tick fires immediately, but only a change from the stored state updates the
        // text. The starting state therefore never turns it red. The timer stops when the object
        // is destroyed.
        Observable.Timer(TimeSpan.FromSeconds(0d), TimeSpan.FromSeconds(0.1f))
            .Subscribe(_ =>
            {
                var internetReachability = Application.internetReachability;
                if (internetReachability != state)
                {
                    state = internetReachability;
                    UpdateInternetReachabilityMessage(state);
                    text.text = internetReachabilityMessage + " " + photonConnectMessage;
                    text.color = Color.red;
                }
            }).AddTo(gameObject);

        // Once this GameObject is destroyed, Unity's overloaded null check makes GetInstance
        // return null.
        instance = gameObject;
    }

    private void UpdateInternetReachabilityMessage(NetworkReachability state)
    {
        internetReachabilityMessage = state.ToString();
    }

    public static ConnectionStateChecker GetInstance()
    {
        if(instance != null)
            return instance.GetComponent<ConnectionStateChecker>();
        return null;
    }

    /// <summary>
    /// Call this only after Start has run, because that is where `text` is assigned.
    /// </summary>
    public void UpdatePhotonConnectionStateString(string msg, Color col)
    {
        photonConnectMessage = msg;
        text.text = internetReachabilityMessage + " " + photonConnectMessage;
        text.color = col;
    }

    void Update()
    {

    }
}
