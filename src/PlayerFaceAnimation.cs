/*
 * Swaps the eye and mouth textures on a character's face. SetSuit finds the eye and mouth
 * materials on the suit's SkinnedMeshRenderer and records the suit object's name. Each character_
 * method builds a texture name from that name plus a suffix, loads the texture through AssetMgr,
 * and assigns it to the matching material in the callback. SetSuit must run first, because every
 * loader depends on the stored name and material.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 播放角色表情动画
/// </summary>
public class PlayerFaceAnimation : MonoBehaviour
{
    /// <summary>
    /// 眼睛动画材质
    /// </summary>
    Material eye_mat_;

    /// <summary>
    /// 嘴巴动画材质
    /// </summary>
    Material mouth_mat_;

    /// <summary>
    /// Prefix for every texture name: a suit object named hero loads textures such as
    /// hero_eye_close and hero_mouth_a.
    /// </summary>
    string player_name_;

    /// <summary>
    /// 设置角色服饰
    /// </summary>
    public void SetSuit(GameObject suitGo)
    {
        // With no SkinnedMeshRenderer on the suit, renderer is null and the loop throws. These are
        // shared material assets, so changing their mainTexture affects every renderer that uses
        // the same material.
        Renderer renderer = suitGo.GetComponent<SkinnedMeshRenderer>();
        for (int i = 0; i < renderer.sharedMaterials.Length; i++)
        {
            var mat = renderer.sharedMaterials[i];
            // Names are matched by substring, with eye checked first: a material whose name
            // contains both words becomes the eye material, and when several match, the last one
            // in the array wins.
            if (mat.name.Contains("eye"))
            {
                eye_mat_ = mat;
            }
            else if (mat.name.Contains("mouth"))
            {
                mouth_mat_ = mat;
            }
        }
        // A missing material is only logged. The fields are not reset on entry, so a later call
        // keeps a material found on an earlier suit.
        if (eye_mat_ == null || mouth_mat_ == null)
        {
            Logger.Error("表情动画材质初始化失败！");
        }

        player_name_ = suitGo.name;
    }

    /// <summary>
    /// Before SetSuit, player_name_ is null, so the name becomes just _eye and the callback throws
    /// on the null eye material.
    /// </summary>
    void character_eye()
    {
        string tex_asset_name = player_name_ + "_eye";
        Singleton<AssetMgr>.Instance.LoadTexture(tex_asset_name, delegate (Texture t)
        {
            if (t == null)
            {
                // A failed load is logged, yet the null texture is still assigned, which clears
                // the material's texture.
                Logger.Error("Load Texture {0} failed...", tex_asset_name);
            }
            eye_mat_.mainTexture = t;
        }, true);
    }

    /// <summary>
    /// Same load-and-assign pattern with the _eye_close suffix; the eye variants through
    /// character_eye_down differ only in suffix, and all of them write eye_mat_.
    /// </summary>
    void character_eye_close()
    {
        string tex_asset_name = player_name_ + "_eye_close";
        Singleton<AssetMgr>.Instance.LoadTexture(tex_asset_name, delegate (Texture t)
        {
            if (t == null)
            {
                Logger.Error("Load Texture {0} failed...", tex_asset_name);
            }
            eye_mat_.mainTexture = t;
        }, true);
    }

    void character_eye_gaoguai()
    {
        string tex_asset_name = player_name_ + "_eye_gaoguai";
        Singleton<AssetMgr>.Instance.LoadTexture(tex_asset_name, delegate (Texture t)
        {
            if (t == null)
            {
                Logger.Error("Load Texture {0} failed...", tex_asset_name);
            }
            eye_mat_.mainTexture = t;
        }, true);
    }

    void character_eye_left()
    {
        string tex_asset_name = player_name_ + "_eye_left";
        Singleton<AssetMgr>.Instance.LoadTexture(tex_asset_name, delegate (Texture t)
        {
            if (t == null)
            {
                Logger.Error("Load Texture {0} failed...", tex_asset_name);
            }
            eye_mat_.mainTexture = t;
        }, true);
    }

    void character_eye_right()
    {
        string tex_asset_name = player_name_ + "_eye_right";
        Singleton<AssetMgr>.Instance.LoadTexture(tex_asset_name, delegate (Texture t)
        {
            if (t == null)
            {
                Logger.Error("Load Texture {0} failed...", tex_asset_name);
            }
            eye_mat_.mainTexture = t;
        }, true);
    }

    void character_eye_up()
    {
        string tex_asset_name = player_name_ + "_eye_up";
        Singleton<AssetMgr>.Instance.LoadTexture(tex_asset_name, delegate (Texture t)
        {
            if (t == null)
            {
                Logger.Error("Load Texture {0} failed...", tex_asset_name);
            }
            eye_mat_.mainTexture =t;
        }, true);
    }

    void character_eye_down()
    {
        string tex_asset_name = player_name_ + "_eye_down";
        Singleton<AssetMgr>.Instance.LoadTexture(tex_asset_name, delegate (Texture t)
        {
            if (t == null)
            {
                Logger.Error("Load Texture {0} failed...", tex_asset_name);
            }
            eye_mat_.mainTexture = t;
        }, true);
    }

    /// <summary>
    /// The mouth variants follow the same pattern but write mouth_mat_, so on a suit without a
    /// mouth material their callbacks throw.
    /// </summary>
    void character_mouth()
    {
        string tex_asset_name = player_name_ + "_mouth";
        Singleton<AssetMgr>.Instance.LoadTexture(tex_asset_name, delegate (Texture t)
        {
            if (t == null)
            {
                Logger.Error("Load Texture {0} failed...", tex_asset_name);
            }
            mouth_mat_.mainTexture = t;
        }, true);
    }

    void character_mouth_a()
    {
        string tex_asset_name = player_name_ + "_mouth_a";
        Singleton<AssetMgr>.Instance.LoadTexture(tex_asset_name, delegate (Texture t)
        {
            if (t == null)
            {
                Logger.Error("Load Texture {0} failed...", tex_asset_name);
            }
            mouth_mat_.mainTexture = t;
        }, true);
    }

    void character_mouth_e()
    {
        string tex_asset_name = player_name_ + "_mouth_e";
        Singleton<AssetMgr>.Instance.LoadTexture(tex_asset_name, delegate (Texture t)
        {
            if (t == null)
            {
                Logger.Error("Load Texture {0} failed...", tex_asset_name);
            }
            mouth_mat_.mainTexture = t;
        }, true);
    }

    void character_mouth_o()
    {
        string tex_asset_name = player_name_ + "_mouth_o";
        Singleton<AssetMgr>.Instance.LoadTexture(tex_asset_name, delegate (Texture t)
        {
            if (t == null)
            {
                Logger.Error("Load Texture {0} failed...", tex_asset_name);
            }
            mouth_mat_.mainTexture = t;
        }, true);
    }

    /// <summary>
    /// Loads player_name_ plus _mouth_smile; a missing texture clears the mouth material as in the
    /// other loaders.
    /// </summary>
    void character_mouth_smile()
    {
        string tex_asset_name = player_name_ + "_mouth_smile";
        Singleton<AssetMgr>.Instance.LoadTexture(tex_asset_name, delegate (Texture t)
        {
            if (t == null)
            {
                Logger.Error("Load Texture {0} failed...", tex_asset_name);
            }
            mouth_mat_.mainTexture = t;
        }, true);
    }
}
