/*
 * Shows the robot difficulty picker from a list of Spice_SelectRobotItem entries and sends the
 * chosen robot number. Show must run first, because GetSelectRobotItem iterates the stored list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Spice_PanelSelectRobot : MonoBehaviour {
	public enum Robot {
		ROBOT_EASY = 0,     // 简单机器人序号
		ROBOT_MEDIUM = 1,      // 一般机器人序号
	  ROBOT_HARD = 2,        // 困难机器人序号
	}

  	public Transform transRobotEasy;
  	public Transform transRobotMedium;
  	public Transform transRobotHard;

	List<Spice_SelectRobotItem> selectRobotItemlist;

	/// <summary>
	/// Handles any robot number passed in. Unselectable items show their own message. Items that
	/// need VIP send the selection only when the current room member is VIP; otherwise they show
	/// the VIP prompt. Unknown numbers do nothing.
	/// </summary>
	public void OnClickRobotEasy(int robotNum) {
		Spice_SelectRobotItem selectRobotItem = GetSelectRobotItem(robotNum);
		if (selectRobotItem != null) {
			if (selectRobotItem.canSelect) {  // 可选
				// 需要VIP
				if (selectRobotItem.needVip) {
					RoomMemberData roomMember = NetManager.Instance().userData.GetCurRoomMemberData();
					if (roomMember != null && roomMember.isvip) {
						// 已经是VIP
						Spice_Game_SendMessage.Instance().SendSelectRobotComplete(robotNum);
					} else {
						// 不是VIP
						CommonFunc.ShowMessage("需要成为Vip才能玩哦", 0, null);
					}
				} else {  // 不需要VIP
					Spice_Game_SendMessage.Instance().SendSelectRobotComplete(robotNum);
				}
			} else {  // 不可以选
				CommonFunc.ShowMessage(selectRobotItem.clickedMessage, 0, null);
			}
		}
	}

	// 显示
	public void Show(List<Spice_SelectRobotItem> selectRobotItemlist) {
		this.selectRobotItemlist = selectRobotItemlist;
		if (selectRobotItemlist != null) {
			// 是否要VIP
			foreach(var selectRobotItem in selectRobotItemlist) {
				// Each known robot number toggles the VIP icon on its button; unknown numbers are
				// skipped.
				switch(selectRobotItem.robotNum) {
					case (int)Robot.ROBOT_EASY:
						transRobotEasy.Find("IconVip").gameObject.SetActive(selectRobotItem.needVip);
						break;
					case (int)Robot.ROBOT_MEDIUM:
						transRobotMedium.Find("IconVip").gameObject.SetActive(selectRobotItem.needVip);
						break;
					case (int)Robot.ROBOT_HARD:
						transRobotHard.Find("IconVip").gameObject.SetActive(selectRobotItem.needVip);
						break;
				}
			}
			gameObject.SetActive(true);
		} else {
			// A null list leaves the panel hidden and stores null, so later clicks would iterate a
			// null list.
			CommonFunc.ShowMessage("对不起，单机版参数不正确，请与管理员联系。", 0f, null);
		}
	}
	// 消失
	public void Dismiss() {
		gameObject.SetActive(false);
	}

	public Spice_SelectRobotItem GetSelectRobotItem(int robotNum) {
		Spice_SelectRobotItem item = null;
		foreach(var selectRobotItem in selectRobotItemlist) {
			if (robotNum == selectRobotItem.robotNum) {
				item = selectRobotItem;
				break;
			}
		}
		return item;
	}
}
