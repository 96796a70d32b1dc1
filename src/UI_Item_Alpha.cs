using UnityEngine;

/// <summary>
/// Fades every NGUI label, texture and sprite under this object together by rewriting each widget's
/// alpha.
/// </summary>
public class UI_Item_Alpha : MonoBehaviour
{
    UILabel[] labels;
    UITexture[] textures;
    UISprite[] sprites;

    public float alpha = 1f;

    // Use this for initialization
    void Start ()
    {
        // Children are gathered once here, so widgets added later are not faded, and SetAlpha must
        // not run before Start fills these arrays.
        labels = GetComponentsInChildren<UILabel>();
        textures = GetComponentsInChildren<UITexture>();
        sprites = GetComponentsInChildren<UISprite>();
    }

    /// <summary>
    /// 设置透明度
    /// </summary>
    public void SetAlpha(float curAlpha)
    {
        float lastAlpha = alpha;
        alpha = curAlpha;
        for (int i = 0; i < labels.Length; i++)
        {
            var thisLabel = labels[i];
            // Widgets at zero alpha are skipped so hidden pieces stay hidden, unless this method
            // faded them all to 0, so a later call brings them back.
            if (thisLabel.color.a != 0 || lastAlpha == 0)
            {
                thisLabel.color = new Color(thisLabel.color.r, thisLabel.color.g, thisLabel.color.b, alpha);
            }
        }

        for (int i = 0; i < textures.Length; i++)
        {
            var thisTexture = textures[i];
            if (thisTexture.color.a != 0 || lastAlpha == 0)
            {
                thisTexture.color = new Color(thisTexture.color.r, thisTexture.color.g, thisTexture.color.b, alpha);
            }
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            var thisSprite = sprites[i];
            if (thisSprite.color.a != 0 || lastAlpha == 0)
            {
                thisSprite.color = new Color(thisSprite.color.r, thisSprite.color.g, thisSprite.color.b, alpha);
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
	
	}
}
