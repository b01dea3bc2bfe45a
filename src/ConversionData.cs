/*
 * Serializable holder for one URL, set by constructor or property.
 */
using UnityEngine;

[System.Serializable]
public class ConversionData {

	[SerializeField]
	private string url;

	public ConversionData(string url){
		this.url = url;
	}

	public string Url{
		set{ url = value; }
		get{ return url; }
	}
}
