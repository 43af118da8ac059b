// Stand-in for NGUI's UITexture (the real NGUI is not available here): a widget showing a texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] protected Texture mTexture;

    public override Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}
