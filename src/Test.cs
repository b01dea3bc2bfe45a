using UnityEngine;
using UnityEngine.UI;
public class test : MonoBehaviour {

	public Image image;

	public float center;
	public float imagepars;




	// Use this for initialization
	void Start () {

		// texelSize is 1/width and 1/height, so a 256×128 texture gives 1/65536. This needs a
		// sprite.
		center =image.sprite.texture.texelSize.x*image.sprite.texture.texelSize.y/2;
		
	}
	
	// Update is called once per frame
	void Update () {

	}
}
