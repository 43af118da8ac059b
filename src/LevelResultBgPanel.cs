/*
 * Shows the pass or fail star group on the level result background, lighting as many of the three
 * pass stars as LevelResultWindow reports for the dungeon.
 */
using UnityEngine;

public class LevelResultBgPanel
{
    private GameObject m_panel;
    private GameObject pass_star;
    private GameObject fail_star;
    private UISprite[] sp_stars;

    public LevelResultBgPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }

    private void Init()
    {
        fail_star = Utils.Find(m_panel, "fail");
        pass_star = Utils.Find(m_panel, "pass");
        // Stars are found at pass/Star_1 to pass/Star_3; both groups start hidden until
        // ShowPassOrFail runs.
        sp_stars = new UISprite[3];
        for (int i = 0; i < 3; i++)
        {
            sp_stars[i] = Utils.Find<UISprite>(m_panel, string.Format("pass/Star_{0}", i + 1));
        }
        fail_star.SetActive(false);
        pass_star.SetActive(false);
    }

    public void RefreshStarNum()
    {
        for (int i = 0; i < 3; i++)
        {
            // Stars below CurDungeonStar get ico-star001 and the rest ico-star002, so a count of 2
            // lights indices 0 and 1.
            if (i < SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar)
            {
                sp_stars[i].spriteName = "ico-star001";
            }
            else
            {
                sp_stars[i].spriteName = "ico-star002";
            }
        }
    }

    public void ShowPassOrFail(bool pass)
    {
        RefreshStarNum();
        fail_star.SetActive(!pass);
        pass_star.SetActive(pass);
    }
}
