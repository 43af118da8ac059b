/*
 * Lets the player enter a new nickname, prefilled with a random name that the random button can
 * replace. Confirming checks that the name is not blank, contains no stop word and is at most 16
 * bytes. It then clears the rename permission so that rank rows hide the button. If the player has
 * no last rank, the name is applied locally; otherwise a rename request is sent. RefreshNewName
 * commits the name, shows a success tip, refreshes the rank window and closes this one.
 */
using System;
using UnityEngine;

public class SetNameWindow : SingletonWindow<SetNameWindow>
{
	private UIInput _input = null;
	private UILabel lb_title;
	private string new_name_;

	public SetNameWindow()
		: base(WindowDef.LayerType.Panel4)
	{
	}

	public override string Bundle
	{
		get
		{
			return "SetNameWindow";
		}
	}
	
	protected override void OnStart()
	{
		base.OnStart();
		_input = this.Find<UIInput>("AnchorCenter/Input");
		lb_title = Find("AnchorCenter/BG/title").GetComponent<UILabel>();

        Register("AnchorCenter/BtnOk").onClick = onModifyNickname;
        Register("AnchorCenter/BG/btn_close").onClick = onBtnClose;
        Register("AnchorCenter/BtnRandomName").onClick = onRandomName;
	}

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
		if (active)
        {
			_input.value = ConfigNameDataMgr.GetRandomName();
            #region 多语言
            ConfigMultilingualData data_mul = ConfigMultilingualDataMgr.Get(56);
            lb_title.text = data_mul.value;
            #endregion
        }
		_input.value = ConfigNameDataMgr.GetRandomName();
    }

	/// <summary>
	/// Blank input returns silently, before the click sound. Stop words and over-length names each
	/// show their own tip and leave the window open, so the player can edit the name.
	/// </summary>
	void onModifyNickname(GameObject go)
	{
		if (Utils.IsNullOrWhiteSpace (_input.label.text))
        {
            return;
        }
		SoundManager.PlayBtnClickSnd();
		if (Singleton<StopWordFilter>.Instance.HasStopWord(_input.label.text))
        {
            ConfigTipsData data = ConfigTipsDataMgr.Get(10015);
            MessageBox.Open(data.caption, data.content, null, null, MessageBox.Mode.Ok);
            return;
        }
        int nLen = Utils.GetByteCount(_input.label.text);
        if (nLen > 16)
        {
            ConfigTipsData data = ConfigTipsDataMgr.Get(10016);
            MessageBox.Open(data.caption, data.content, null, null, MessageBox.Mode.Ok);
            return;
        }
		GameData.globalData.canModifyName = 0;
		SingletonWindow<RankWindow>.Instance.ShowModifyNameBtn(false);
		new_name_ = _input.label.text;
		// With lastRank 0 the name is applied at once; otherwise only the request is sent here.
		if (GameData.globalData.lastRank == 0)
		{
			RefreshNewName();
		}
		else
		{
			SendAgent.SendModifyNameReq(new_name_);
		}
	}

	/// <summary>
	/// Rebuilding RankWindow makes the player's own row show the new name, since that row reads
	/// GameData.globalData.name. The main top window refreshes only when the tip is dismissed.
	/// </summary>
	public void RefreshNewName()
	{
		Logger.Debug("改名成功");
		GameData.globalData.name = new_name_;
        ConfigTipsData data = ConfigTipsDataMgr.Get(10017);
        MessageBox.Open(data.caption, data.content, null, null, MessageBox.Mode.Ok, delegate (Array args) 
        {
            SingletonWindow<MainFrameTopWindow>.Instance.Reflesh();
        });

        SingletonWindow<RankWindow>.Instance.Init();
		Close();
	}

	void onRandomName(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		_input.value = ConfigNameDataMgr.GetRandomName();
	}

	void onBtnClose(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		Close ();
	}

}
