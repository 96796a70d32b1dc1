using UnityEngine;

/// <summary>
/// 随机显示的图片
/// </summary>
[RequireComponent(typeof(UITexture))]
public class RandomSetUITexture : MonoBehaviour {

    //随机图片
    public Texture2D[] textures;

    //需求设置的图片
    private UITexture uiTexture;
	// Use this for initialization
	void Start () {
        uiTexture = GetComponent<UITexture>();
        // The integer Random.Range excludes its maximum, so any index is possible. textures must
        // not be empty.
        uiTexture.mainTexture = textures[Random.Range(0, textures.Length)];
	}

	// Update is called once per frame
	void Update () {

	}
}
