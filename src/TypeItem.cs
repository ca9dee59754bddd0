/*
 * Stores an id given through Init and shows or hides selectObj to mark selection.
 */
using UnityEngine;

public class TypeItem : MonoBehaviour {
	public GameObject selectObj;
	private int id;

	//init
	public void Init(int tId) {
		id = tId;
	}
	//选择状态
	public void SetSelect(bool select) {
		selectObj.SetActive(select);
	}
	public int GetId() {
		return id;
	}
}
