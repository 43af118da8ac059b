// Stand-in for NGUI's UITexture (the real NGUI is not available here): a widget showing a texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}
