/*
 * Lets the local player pick a target hero for the kill or steal action and sends the choice as a
 * skill. ShowPlayerKillHero or ShowPlayerStealHero builds the candidate id list from the table's
 * selected and hidden hero roles, and the shared Show sorts that list and fills one slot per id.
 * OnSelectedHero validates a tap and highlights that slot with its confirm button. OnConfirm then
 * closes the panel and sends skill data aimed at the recorded hero. actionType and selected_heroid
 * carry the state between these calls, so a Show variant must run before any selection or confirm.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Cita_PanelImplementActionByHero : MonoBehaviour {
    public GameObject[] objectHeros;
    public Text textTitle;  //标题
    public Sprite[] actionFlag; //操作标志  

    /// <summary>
    /// -1 until a hero is tapped; OnConfirm sends whatever id is stored here, and the Show variants
    /// don't reset it.
    /// </summary>
    int selected_heroid = -1;
    ActionByHero_Type actionType = ActionByHero_Type.None;
    /// <summary>
    /// Candidate hero ids; after Show sorts them, slot i of objectHeros shows heroIdList[i].
    /// </summary>
    List<int> heroIdList = new List<int>();

    public void ShowPlayerKillHero()
    {
        Cita_TableData tableData = Cita_Game.Instance().GetTableData();

        actionType = ActionByHero_Type.Kill_Hero;
        heroIdList.Clear();
        List<int> list = new List<int>();
        list.AddRange(tableData.selectedHeroRoles);
        list.AddRange(tableData.hideHeroRoles);
        // Hero id 1 is never a kill candidate; Remove takes out only its first occurrence and does
        // nothing if it is absent.
        list.Remove(1);
        heroIdList.AddRange(list);
        Show();
    }

    public void ShowPlayerStealHero()
    {
        Cita_TableData tableData = Cita_Game.Instance().GetTableData();

        actionType = ActionByHero_Type.Steal_Hero;
        heroIdList.Clear();
        List<int> list = new List<int>();
        list.AddRange(tableData.selectedHeroRoles);
        list.AddRange(tableData.hideHeroRoles);
        list.Remove(1);
        // The steal list also drops hero 2 and the hero already chosen for killing, e.g. roles
        // {1,2,3,5,7} with killheroId 5 leave {3,7}.
        list.Remove(2);
        list.Remove(Cita_Game.Instance().GetTableData().killheroId);
        heroIdList.AddRange(list);
        Show();
    }

    void Show()
    {
        //按id排序
        heroIdList.Sort((x, y) =>
        {
            return x.CompareTo(y);
        });

        //隐藏所有的物体
        foreach (var obj in objectHeros)
        {
            obj.SetActive(false);
        }
        //玩家操作面板循环显示
        for (int i = 0; i < heroIdList.Count; i++)
        {
            objectHeros[i].SetActive(true);//显示物体
            // Each slot needs children named Border, Comfirm and Image; the border and confirm
            // button stay hidden until a tap.
            Image border = objectHeros[i].transform.Find("Border").GetComponent<Image>();
            border.gameObject.SetActive(false);
            Button btnConfirm = objectHeros[i].transform.Find("Comfirm").GetComponent<Button>();
            btnConfirm.gameObject.SetActive(false);
            Image image = objectHeros[i].transform.Find("Image").GetComponent<Image>();
            image.sprite = Cita_SpriteManager.Instance().GetHeroSprite(heroIdList[i]);
        }

	    //玩家行动操作的类型
        switch (actionType)
        {
            // Any other actionType leaves the previous title text.
            case ActionByHero_Type.Kill_Hero:
                textTitle.text = "请选择刺杀对象";
                break;
            case ActionByHero_Type.Steal_Hero:
                textTitle.text = "请选择被偷对象";
                break;
        }
        gameObject.SetActive(true);
    }


    public void Dismiss()
    {
        gameObject.SetActive(false);
    }

    public void OnSelectedHero(int index)
    {
        // Out-of-range indices, and taps outside online or single-player mode, are ignored without
        // a message.
        if (index < 0 || index >= heroIdList.Count)
        {
            return;
        }
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
        {
            return;
        }
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_dilog_button");//选择按钮
        // Stored before the checks below because IsStealedByHeroid reads this field.
        selected_heroid = heroIdList[index];//记录选择的英雄ID
        if (actionType == ActionByHero_Type.Kill_Hero && selected_heroid == 1)
        {
            CommonFunc.ShowMessage("不能刺杀自己！");
            return;
        }
	    //被刺杀的英雄不能被偷
        if (actionType == ActionByHero_Type.Steal_Hero && !IsStealedByHeroid())
        {
            CommonFunc.ShowMessage("被刺杀玩家，不能被偷！");
            return;
        }
        if (actionType == ActionByHero_Type.Steal_Hero && selected_heroid == 1)
        {
            CommonFunc.ShowMessage("1号刺客不能被偷！");
            return;
        }
        // Loops over every slot, hidden ones included, so only the tapped slot keeps a border and
        // confirm button.
        for (int i = 0; i < objectHeros.Length; i++)
        {
            Image border = objectHeros[i].transform.Find("Border").GetComponent<Image>();
            Button btnConfirm = objectHeros[i].transform.Find("Comfirm").GetComponent<Button>();
            if (i == index)
            {
                // Tapping a slot that is already highlighted leaves it highlighted; it doesn't
                // toggle off.
                if (!border.gameObject.activeInHierarchy)
                {
                    btnConfirm.gameObject.SetActive(true);
                    border.gameObject.SetActive(true);
                    // The border sprite is picked by the action type's enum value minus one, so
                    // actionFlag's order must follow ActionByHero_Type.
                    border.sprite = actionFlag[(int)actionType - 1];
                }
            }
            else
            {
                border.gameObject.SetActive(false);
                btnConfirm.gameObject.SetActive(false);
            }
        }
    }

	/// 确定按钮
    public void OnConfirm()
    {
        if (!Cita_Game.Instance().IsRunMode(RunMode.Online, RunMode.Single))
            return;
        Cita_AudioManager.Instance.PlaySoundGameCommon("music_dilog_button");//选择按钮
        // Closes before sending and does no selection check, so it relies on the confirm button
        // appearing only after an accepted tap.
        Dismiss();
		//根据操作类型发送技能
        switch (actionType)
        {
		    //行动类型是杀死英雄的操作
            case ActionByHero_Type.Kill_Hero:
                Cita_SkillData skillKillHero = new Cita_SkillData(0);
                skillKillHero.targetHeroid = selected_heroid;
                Cita_Game_SendMessage.Instance().SendPlayerActionUseSkill(skillKillHero);
                break;
		    //英雄偷窃敌军英雄的操作
            case ActionByHero_Type.Steal_Hero:
                Cita_SkillData skillStealHero = new Cita_SkillData(1);
                skillStealHero.targetHeroid = selected_heroid;
                Cita_Game_SendMessage.Instance().SendPlayerActionUseSkill(skillStealHero);
                break;
        }
    }
	/// <summary>
	///   选中的英雄是否可以被偷
	/// </summary>
	/// <returns><c>false</c>, if the selected hero was killed or there is no table data, <c>true</c> otherwise.</returns>
    bool IsStealedByHeroid()
    {
        Cita_TableData tableData = Cita_Game.Instance().GetTableData();
        // Missing table data counts as not stealable, so OnSelectedHero then rejects the steal.
        if (tableData != null)
        {
            if (selected_heroid == tableData.killheroId)
            {
                return false;
            }
            return true;
        }
        return false;
    }
}
