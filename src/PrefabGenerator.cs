/*
 * Spawns a set number of randomly chosen prefabs spread evenly over a time span, each placed at a
 * random offset inside a box around this object. Each spawn also gets extra random rotation, this
 * object's layer and timed destruction. EffectStart hides the templates and starts the Generate
 * coroutine, which calls GenerateCore once per interval. With allUseSameRotation set, the rotation
 * rolled for the first spawn is reused by all later ones.
 */
using System.Collections;
using UnityEngine;

public class PrefabGenerator : MonoBehaviour
{
    // エフェクトを有効にする時
    public void EffectStart()
    {
        foreach (var item in prefabs)
        {
            // Templates are deactivated, so clones come out inactive until GenerateCore activates
            // them.
            item.SetActive(false);
        }

        StartCoroutine(Generate());
    }

    void SetGameObjectLayer(GameObject go, int layer)
    {
        GameObject[] gameObjects = GetChildrens(go, true);
        foreach (GameObject g in gameObjects)
        {
            g.layer = layer;
        }
        go.layer = layer;
    }

    // 再帰的に子のゲームオブジェクトを取得する
    GameObject[] GetChildrens(GameObject go, bool includeInactive)
    {
        // The result includes go's own Transform as well as every descendant.
        Transform[] ts = go.GetComponentsInChildren<Transform>(includeInactive);
        GameObject[] gameObjects = new GameObject[ts.Length];
        for (int i = 0; i < ts.Length; i++)
        {
            gameObjects[i] = ts[i].gameObject;
        }
        return gameObjects;
    }



    // 複数存在するプレハブから確率でInstantiate
    IEnumerator Generate()
    {
        // For example, GenerateSpan 1 and GenerateNum 4 give a 0.25 s wait, and Max avoids
        // dividing by zero when GenerateNum is 0 or negative.
        generateInterval = 
            GenerateSpan / System.Math.Max (1, GenerateNum);
        generateCount = 0;
        // The post-increment runs the body exactly GenerateNum times, and the wait follows the
        // last spawn too.
        while (generateCount++ < GenerateNum) 
        {
            GenerateCore ();
            yield return new WaitForSeconds (generateInterval);
        }
    }

    [SerializeField]
    private int GenerateNum = 1;
    [SerializeField]
    private float GenerateSpan = 1f;
    [SerializeField]
    private GameObject[] prefabs;
    [SerializeField]
    private float LifeSpan = 1f;
    [SerializeField]
    private bool DetachToWorld;
    [SerializeField]
    private float xWidth;
    [SerializeField]
    private float yWidth;
    [SerializeField]
    private float zWidth;
    [SerializeField]
    private float xRotMax;
    [SerializeField]
    private float yRotMax = 180;
    [SerializeField]
    private float zRotMax;
    [SerializeField]
    private bool allUseSameRotation;
    /// <summary>
    /// Set after the first rotation roll and never reset, so later EffectStart calls also reuse
    /// that rotation when allUseSameRotation is on.
    /// </summary>
    private bool allRotationDecided = false;
    private int generateCount;
    private float generateInterval;
    private float xRotCur;
    private float yRotCur;
    private float zRotCur;
    int effectCounter;

    // 1個に付き core の内容を実行する
    void GenerateCore()
    {
        // ランダムでエフェクト決定
        var num = (int)Mathf.Floor(UnityEngine.Random.value * prefabs.Length);

        // ランダムで位置決定
        float xRandom = transform.position.x + (UnityEngine.Random.value * xWidth - xWidth * 0.5f);
        // Each axis offset is uniform across a width centered on this object, so yWidth 4 gives y
        // within ±2.
        float yRandom = transform.position.y + (UnityEngine.Random.value * yWidth - yWidth * 0.5f);
        float zRandom = transform.position.z + (UnityEngine.Random.value * zWidth - zWidth * 0.5f);
        if (!allUseSameRotation || !allRotationDecided)
        {
            // Each angle is random within ±its max in degrees, applied on top of the clone's
            // rotation by Rotate below.
            xRotCur = transform.rotation.x + UnityEngine.Random.value * xRotMax * 2 - xRotMax;
            yRotCur = transform.rotation.y + UnityEngine.Random.value * yRotMax * 2 - yRotMax;
            zRotCur = transform.rotation.z + UnityEngine.Random.value * zRotMax * 2 - zRotMax;
            allRotationDecided = true;
        }

        var obj = Instantiate(prefabs[num], new Vector3(xRandom, yRandom, zRandom), transform.rotation) as GameObject;
        // 現在のプレファブの回転に足して回す
        obj.transform.Rotate(xRotCur, yRotCur, zRotCur);

        obj.SetActive(true);

        // アニメーターの呼び起こし
        var anims = obj.GetComponentsInChildren<Animator>();
        foreach (var item in anims)
        {
            // Advancing each Animator by a tiny step applies its initial pose right after
            // activation.
            item.Update(0.01f);
        }

        // Clones and all their children take this generator's layer.
        SetGameObjectLayer(obj, gameObject.layer);

        // ワールドに切り離さない場合は自身の子にする
        if (!DetachToWorld)
        {
            // SetParent keeps the world position, so the random placement holds while the clone
            // then moves with this object.
            obj.transform.SetParent(transform);
        }

        // Each clone is destroyed LifeSpan seconds after spawning, whether or not it was parented.
        Destroy(obj, LifeSpan);
    }
}
