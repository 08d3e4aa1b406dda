/*
 * Lets the master player return spices. ShowOverflow copies the player's counts into
 * afterSendBackSpice and shows the arrows and buttons; each arrow click removes one spice of that
 * colour from the copy; confirm sends the copy. Counts are copied field by field, so clicks change
 * only this panel's group, not the player's data.
 */
using UnityEngine;
using UnityEngine.UI;

public class Spice_PanelSpice : MonoBehaviour {

	public Text textYellowNum;
  	public Text textRedNum;
  	public Text textGreenNum;
  	public Text textBrownNum;
  	public Text textTotalNum;
    public GameObject objectArrowYellow;
  	public GameObject objectArrowRed;
  	public GameObject objectArrowGreen;
  	public GameObject objectArrowBrown;
  	public GameObject objectConfirm;
  	public GameObject objectCancel;
  	
  	Spice_SpiceGroup afterSendBackSpice = new Spice_SpiceGroup();

  	/// <summary>
  	/// Shows each colour count and the total out of 10 for the group passed in; it does not read or
  	/// change afterSendBackSpice.
  	/// </summary>
  	public void UpdateSpicesText(Spice_SpiceGroup spiceGroup) {
  		int totalNum = spiceGroup.yellow_num + spiceGroup.red_num + spiceGroup.green_num + spiceGroup.brown_num;
  		textYellowNum.text = spiceGroup.yellow_num.ToString();;
        textRedNum.text = spiceGroup.red_num.ToString();
        textGreenNum.text = spiceGroup.green_num.ToString();
        textBrownNum.text = spiceGroup.brown_num.ToString();
        textTotalNum.text = string.Format("<color=#FFFFFFFF>{0}</color>",totalNum + "/10");
        textYellowNum.text = spiceGroup.yellow_num.ToString();
  	}

	public void ShowOverflow() {
		Spice_PlayerData playerData = Spice_Game.Instance().GetPlayerDataByUserid(Spice_Game.Instance().GetMasterUserid());
		afterSendBackSpice.yellow_num = playerData.spiceGroup.yellow_num;
		afterSendBackSpice.red_num = playerData.spiceGroup.red_num;
		afterSendBackSpice.green_num = playerData.spiceGroup.green_num;
		afterSendBackSpice.brown_num = playerData.spiceGroup.brown_num;

		objectArrowYellow.SetActive(true);
	  	objectArrowRed.SetActive(true);
	  	objectArrowGreen.SetActive(true);
	  	objectArrowBrown.SetActive(true);
	  	objectConfirm.SetActive(true);
	  	objectCancel.SetActive(true);
  	}

	public void Dismiss() {
		objectArrowYellow.SetActive(false);
	  	objectArrowRed.SetActive(false);
	  	objectArrowGreen.SetActive(false);
	  	objectArrowBrown.SetActive(false);
	  	objectConfirm.SetActive(false);
	  	objectCancel.SetActive(false);
	}

	/// <summary>
	/// Index 0 to 3 means yellow, red, green, brown. Clicks are refused once the remaining total is
	/// exactly 10 or the chosen colour is empty. Example: 5 yellow, 4 red, 2 green, 1 brown (12) →
	/// two yellow clicks leave 3 yellow and 10 in total, and a third click shows the full message.
	/// </summary>
	public void OnClickSpiceButton(int index) {
		int totalNum = afterSendBackSpice.yellow_num + afterSendBackSpice.red_num + afterSendBackSpice.green_num + afterSendBackSpice.brown_num;
		if (totalNum == 10) {
			CommonFunc.ShowMessage("满10啦", 0f, null);
			return;
		} 

		if (index == 0 && afterSendBackSpice.yellow_num <= 0) {
			CommonFunc.ShowMessage("抱歉，没有黄色宝石", 0f, null);
			return;
		} else if(index == 1 && afterSendBackSpice.red_num <= 0) {
			CommonFunc.ShowMessage("抱歉，没有红色宝石", 0f, null);
			return;
		} else if(index == 2 && afterSendBackSpice.green_num <= 0) {
			CommonFunc.ShowMessage("抱歉，没有绿色宝石", 0f, null);
			return;
		} else if(index == 3 && afterSendBackSpice.brown_num <= 0) {
			CommonFunc.ShowMessage("抱歉，没有棕色色宝石", 0f, null);
			return;
		}

		switch(index) {
			case 0:
				afterSendBackSpice.yellow_num--;
				break;
			case 1:
				afterSendBackSpice.red_num--;
				break;
			case 2:
				afterSendBackSpice.green_num--;
				break;
			case 3:
				afterSendBackSpice.brown_num--;
				break;
		}
		totalNum = afterSendBackSpice.yellow_num + afterSendBackSpice.red_num + afterSendBackSpice.green_num + afterSendBackSpice.brown_num;
		textTotalNum.text = string.Format("<color=#FFFFFFFF>{0}</color>",totalNum + "/10");

		textYellowNum.text = afterSendBackSpice.yellow_num.ToString();
        textRedNum.text = afterSendBackSpice.red_num.ToString();
        textGreenNum.text = afterSendBackSpice.green_num.ToString();
        textBrownNum.text = afterSendBackSpice.brown_num.ToString();
	}

	/// <summary>
	/// Sends whatever is left in afterSendBackSpice and hides the controls; index is not used.
	/// </summary>
	public void OnClickOk(int index) {
		Spice_Game_SendMessage.Instance().SendPlayerSendbackSpiceComplete(afterSendBackSpice);
		Dismiss();
	}

	/// <summary>
	/// Restores the copy from the master player's current spices, undoing every click since
	/// ShowOverflow.
	/// </summary>
	public void OnClickReset() {
		Spice_PlayerData playerData = Spice_Game.Instance().GetPlayerDataByUserid(Spice_Game.Instance().GetMasterUserid());
		afterSendBackSpice.yellow_num = playerData.spiceGroup.yellow_num;
		afterSendBackSpice.red_num = playerData.spiceGroup.red_num;
		afterSendBackSpice.green_num = playerData.spiceGroup.green_num;
		afterSendBackSpice.brown_num = playerData.spiceGroup.brown_num;

	   	int totalNum = afterSendBackSpice.yellow_num + afterSendBackSpice.red_num + afterSendBackSpice.green_num + afterSendBackSpice.brown_num;
	   	textTotalNum.text = string.Format("<color=#FFFFFFFF>{0}</color>",totalNum + "/10");
		textYellowNum.text = afterSendBackSpice.yellow_num.ToString();
        textRedNum.text = afterSendBackSpice.red_num.ToString();
        textGreenNum.text = afterSendBackSpice.green_num.ToString();
        textBrownNum.text = afterSendBackSpice.brown_num.ToString();
	}
}
