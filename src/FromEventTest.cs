/*
 * Moves this object's RectTransform to (100, 100) over one second with LeanTween, and logs when
 * the tween starts and when it completes.
 */
using System;
using UniRx;
using UnityEngine;
using Codex;

public class FromEventTest : MonoBehaviour
{
    void Start()
    {
        // Casting the Vector2 to Vector3 sets z to 0.
        var tween = LeanTween.move(GetComponent<RectTransform>(), (Vector3)new Vector2(100f, 100f), 1f);

        tween.OnStartAsync().Subscribe(_ =>
        {
            Debug.Log("OnStart");
        });

        tween.OnCompleteAsync().Subscribe(_ =>
        {
            Debug.Log("Complete");
        });
    }

    void Update()
    {

    }
}
