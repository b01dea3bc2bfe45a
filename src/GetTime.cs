using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

public class GetTime : MonoBehaviour
{

    Text _text;
    
    private DateTime _Time;

	// Use this for initialization
	void Awake () {

        this._text = this.transform.GetComponent<Text>();

	}

    // Use this for initialization
	void Start () {

        // Fires at once and then every second; the hour is unpadded and the minutes are padded,
        // e.g. "9:05".
        Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1)).Subscribe(_ => {
			this._Time = DateTime.Now;
            this._text.text = _Time.Hour.ToString() + ":" + _Time.Minute.ToString().PadLeft(2, '0');
        }).AddTo(gameObject);

        	}

	// Update is called once per frame
	void Update () {

        
	}
}
