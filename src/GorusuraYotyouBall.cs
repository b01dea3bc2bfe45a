/*
 * After a random 2.8 to 3 second delay, moves the object along a spline to a fixed point over two
 * seconds, and destroys it eight seconds after Start.
 */
using System;
using UnityEngine;
using UniRx;

public class GorusuraYotyouBall : MonoBehaviour {

    // Use this for initialization
    void Start () {
        // LeanTween splines treat the first and last points as control handles, so both endpoints
        // are duplicated.
        var cP = new Vector3[5];
        cP[0] = gameObject.transform.position;
        cP[1] = cP[0];
        cP[3] = new Vector3(25, 15, -250);
        cP[4] = cP[3];
        cP[2] = (cP[0] + cP[3]) / 2;
        // The midpoint sits at 70% of the start height, which bends the path downward when the
        // start y is positive.
        cP[2].y = cP[0].y * 0.7f;
        var delayTime = UnityEngine.Random.Range(2.8f, 3f);
        LeanTween.moveSpline(gameObject, cP, 2f).setDelay(delayTime);
        Observable.Timer(TimeSpan.FromSeconds(8)).Subscribe(_ =>
        {
            Destroy(gameObject); 
        }).AddTo(gameObject);
    }
	
	// Update is called once per frame
	void Update () {
    }
}
