using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A player's seat: "Content/Info/Text" shows his name, coins, score, role and buildings,
/// "Content/Hero" his role card. The master's seat (panelPlayerList[0]) also holds his hand
/// ("Content/Cards", Cita_UpdateSelfHandCard) and his unused skills as buttons ("Content/Skills").
/// A click on the seat is handed to Cita_Game with the click type the seat was given.
/// </summary>
public class Cita_PanelPlayer : MonoBehaviour, IPointerClickHandler
{
	private Cita_PlayerData playerData;

	private Cita_ClickPanelType clickPanelType = Cita_ClickPanelType.None;

	public void Init(Cita_PlayerData playerData)
	{
		this.playerData = playerData;
		UpdatePlayerInfo();
		gameObject.SetActive(true);
	}

	public Cita_PlayerData GetPlayerData()
	{
		return playerData;
	}

	public void UpdatePlayerInfo()
	{
		if (playerData == null)
		{
			return;
		}
		string hero = playerData.heroid > 0 && (playerData.isHeroAppear || IsMaster()) ? Cita_Game.heroNames[playerData.heroid] : "?";
		transform.Find("Content/Info/Text").GetComponent<Text>().text = playerData.nickName + " 金币" + playerData.coin + " " + playerData.score + "分 角色" + hero
			+ " 手牌" + playerData.cards.Count + " 建筑[" + string.Join(",", playerData.buildCards) + "]";
		if (IsMaster())
		{
			transform.Find("Content/Cards").GetComponent<Cita_UpdateSelfHandCard>().UpdateCards(playerData.cards);
			UpdateSkills();
		}
	}

	// The skills not used yet, as buttons named by skill id.
	private void UpdateSkills()
	{
		Transform transSkills = transform.Find("Content/Skills");
		foreach (Transform child in transSkills)
		{
			Destroy(child.gameObject);
		}
		transSkills.DetachChildren();
		List<int> skillids = new List<int>(playerData.skillKeys);
		foreach (string key in playerData.cardSkill.Keys)
		{
			skillids.Add(int.Parse(key));
		}
		foreach (int skillid in skillids)
		{
			bool used;
			if (!playerData.skill.TryGetValue(skillid.ToString(), out used))
			{
				playerData.cardSkill.TryGetValue(skillid.ToString(), out used);
			}
			if (used)
			{
				continue;
			}
			int id = skillid;
			GameObject objectSkill = new GameObject("Skill" + skillid);
			objectSkill.transform.SetParent(transSkills);
			objectSkill.AddComponent<Text>().text = skillid.ToString();
			objectSkill.AddComponent<Button>().onClick.AddListener(() => Cita_Game.Instance().OnClickedSkill(id));
		}
	}

	public Image GetHeroImage()
	{
		return transform.Find("Content/Hero").GetComponent<Image>();
	}

	public List<int> GetSelectedCardid()
	{
		List<int> cardids = new List<int>();
		Transform transCards = transform.Find("Content/Cards");
		if (transCards != null)
		{
			cardids.AddRange(transCards.GetComponent<Cita_UpdateSelfHandCard>().GetSelectedIds());
		}
		return cardids;
	}

	public void DismissSelectedFlag()
	{
		SetPanelClickEnabale(false, Cita_ClickPanelType.None);
	}

	public void SetHandCardSelectedType(Cita_HandCardSelectedType selectedType)
	{
		Transform transCards = transform.Find("Content/Cards");
		if (transCards != null)
		{
			transCards.GetComponent<Cita_UpdateSelfHandCard>().SetSelectedStatus(selectedType);
		}
	}

	// An enabled seat shows its border and answers a click with the click type.
	public void SetPanelClickEnabale(bool isEanble, Cita_ClickPanelType clickPanelType)
	{
		this.clickPanelType = isEanble ? clickPanelType : Cita_ClickPanelType.None;
		transform.Find("Content/Border").gameObject.SetActive(isEanble);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		OnClickedPanelPlayer();
	}

	public void OnClickedPanelPlayer()
	{
		if (playerData != null)
		{
			Cita_Game.Instance().OnClickedPanelPlayer(playerData.userid, clickPanelType);
		}
	}

	private bool IsMaster()
	{
		return playerData.userid == Cita_Game.Instance().GetMasterUserid();
	}
}
