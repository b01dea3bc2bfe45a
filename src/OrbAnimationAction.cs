using UnityEngine;

public class OrbAnimationAction : MonoBehaviour
{
    /// <summary>
    /// These bounds are declared but no shown method reads them; only SizeChange changes the scale.
    /// </summary>
    Vector3 MAXSIZE = new Vector3(1.2f, 1.2f, 1.2f);// 最大サイズ
    Vector3 MINSIZE = new Vector3(0.8f, 0.8f, 0.8f);// 最小サイズ
	// Use this for initialization
	void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void SizeChange(Vector3 size)
    {
        transform.localScale = size;
    }
}
