/*
 * Shows one study entry with a name label, icon and selection frame, and decides whether its
 * "flag" child is visible. Init must run before UpdateFlag, because Init looks up the flag object
 * that UpdateFlag toggles. The flag shows only while a next level exists and the weighted
 * shortfall summed over its requirements is zero or less.
 */
using System;
using Core.MVC;
using UnityEngine;
public class StudyItem : MonoBehaviour {
	public UILabel lblCount;
	public UISprite texIcon;
	public GameObject selectedFrame;

    private GameObject flagObject;
	private int studyId;

    public void Init(int itemId, string name, string texture, bool isSelecte)
    {
		studyId = itemId;
		lblCount.text = name;
		selectedFrame.SetActive(isSelecte);
		texIcon.spriteName = texture;
		flagObject = GameUtility.FindDeepChild(gameObject, "flag").gameObject;
	}

	public void Selected(bool bSelected ) {
		selectedFrame.SetActive(bSelected);
	}
	
	public int GetID() {
		return studyId;
	}
	
	
	public void SetLevel(string count) {
		lblCount.text = count;
	}

    public void UpdateFlag()
    {
        flagObject.SetActive(false);
        // The completed level defaults to 1. Once it reaches the number of EffectProp rows for
        // studyId, the flag stays hidden.
        int compeletLevel = PlayerPrefs.GetInt(studyId.ToString(), 1);
        int maxLevel = CsvDoubleKeyManager.Instance.GetDataByType<EffectProp>(studyId).Count;
        if (compeletLevel >= maxLevel)
        {
            return;
        }
        EffectProp prop = CsvDoubleKeyManager.Instance.GetData<EffectProp>(studyId, compeletLevel);
        float ratio = 0.0f;
        string[] priRankArr = prop.bylearned.Split(';');
        // bylearned holds key;level pairs. For example, with "50002;3" and PlayerPrefs 50002 at 1,
        // the shortfall of 2 is multiplied by the ratio read at 50002 - 50001 = 1.
        for (int j = 0, k = priRankArr.Length; j < k; j += 2)
        {
            int dataAllLv = int.Parse(priRankArr[j + 1]);
            int dataNowLv = PlayerPrefs.GetInt(priRankArr[j], 0);
            if (dataAllLv > dataNowLv)
            {
                float getLevel = (dataAllLv - dataNowLv) *
                                 StuffExchange.Instance().getFloat(int.Parse(priRankArr[j]) - 50001, "ratio");
                ratio += getLevel;
            }
        }
        if (ratio <= 0)
        {
            flagObject.SetActive(true);
        }
	}
}
