/*
 * Pop-up window that offers to cover missing material and gold with diamonds. After Awake has
 * looked up the child widgets, the caller fills the window through InitInfo and wires the confirm
 * button through SetBtnCallBack; the close button hides the window by its id. Showing and hiding
 * play one TweenScale on the Center object, forward or in reverse, and bIsAniming stays set until
 * the tween reports it has finished.
 */
using System;
using UnityEngine;

public class UIDiamondExchange : UIBaseWindow , IWindowAnimation
{
    /// <summary>
    /// Number of material slots; Stuffs and Count are sized by it, and InitInfo indexes both with
    /// the same i.
    /// </summary>
    private static readonly int STUFFEXCHANGERANGE = 3;

    private GameObject StuffGo;
    private TweenScale scale;

    private UILabel DiamondCount;
    private GameObject Close ;
    private GameObject LeftBtn;
    private UISprite[] Stuffs;
    private UILabel[] Count;

    public override void InitWindowOnAwake()
    {
        base.InitWindowOnAwake();
        InitWindowData();
        windowID = WindowID.WindowID_DiamondExchange;
        StuffGo = GameUtility.FindDeepChild(this.gameObject, "Center").gameObject;

        Close = GameUtility.FindDeepChild(this.gameObject, "Center/Btns/Close").gameObject;
        LeftBtn = GameUtility.FindDeepChild(this.gameObject, "Center/Btns/LeftBtn").gameObject;

        DiamondCount = GameUtility.FindDeepChild<UILabel>(this.gameObject, "Center/Diamond/count");

        Stuffs = new UISprite[STUFFEXCHANGERANGE];
        Count = new UILabel[STUFFEXCHANGERANGE];
        Stuffs[0] = GameUtility.FindDeepChild<UISprite>(this.gameObject, "Center/Stuff/icon");
        Stuffs[1] = GameUtility.FindDeepChild<UISprite>(this.gameObject, "Center/Stuff2/icon");
        Stuffs[2] = GameUtility.FindDeepChild<UISprite>(this.gameObject, "Center/Stuff3/icon");
        Count[0] = GameUtility.FindDeepChild<UILabel>(this.gameObject, "Center/Stuff/count");
        Count[1] = GameUtility.FindDeepChild<UILabel>(this.gameObject, "Center/Stuff2/count");
        Count[2] = GameUtility.FindDeepChild<UILabel>(this.gameObject, "Center/Stuff3/count");

        UIEventListener.Get(Close).onClick = (refGO) =>
        {
            UIManager.GetInstance().HideWindow(windowID);
        };
    }

    /// <summary>
    /// Replaces any earlier click handler on LeftBtn, so only the latest callback runs; it must be
    /// called after InitWindowOnAwake has found LeftBtn.
    /// </summary>
    public void SetBtnCallBack(UIEventListener.VoidDelegate dele)
    {
        UIEventListener.Get(LeftBtn).onClick = dele; 
    }

    /// <summary>
    /// stuffIcon must be at least as long as stuffcount. Each slot is hidden first, then a layout
    /// is chosen by length: one entry goes to the third slot only, two entries fill the first and
    /// second slots, and three fill all of them; any other length leaves every slot hidden.
    /// </summary>
    public void InitInfo(int diamond, int[] stuffcount, string[] stuffIcon)
    {
        DiamondCount.text = diamond.ToString();

        for (int i = 0; i < STUFFEXCHANGERANGE; i++)
        {

            Count[i].gameObject.SetActive(false);
            Stuffs[i].gameObject.SetActive(false);
            if (stuffcount.Length == 1 && i == 2)
            {
                Count[i].gameObject.SetActive(true);
                Stuffs[i].gameObject.SetActive(true);
                Count[i].text = stuffcount[0].ToString();
                Stuffs[i].spriteName = stuffIcon[0];
            }
            else if (stuffcount.Length == 2 &&  i != 2)
            {
                Count[i].gameObject.SetActive(true);
                Stuffs[i].gameObject.SetActive(true);
                Count[i].text = stuffcount[i].ToString();
                Stuffs[i].spriteName = stuffIcon[i];
            }
            else if (stuffcount.Length == 3)
            {
                if (i>=stuffcount.Length)
                {
                    break;
                }
                Count[i].gameObject.SetActive(true);
                Stuffs[i].gameObject.SetActive(true);
                Count[i].text = stuffcount[i].ToString();
                Stuffs[i].spriteName = stuffIcon[i];
            }
        }
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowData.m_UIWindowType = UIWindowType.PopUp;
        windowData.m_UIWindowShowMode = UIWindowShowMode.DoNothing;
        windowData.m_UIWindowColliderMode = UIWindowColliderMode.WithBg;
    }
    /// <summary>
    /// bIsAniming stays true until the scale tween finishes forward.
    /// </summary>
    public override void ShowWindow(object context = null)
    {
        NGUITools.SetActive(this.gameObject, true);
        bIsAniming = true;
        EnterAnimation(() =>
        {
            bIsAniming = false;
        });
    }
    public override void HideWindow(Action hideCallback)
    {
        // The callback runs only after the reverse tween ends and the window is hidden.
        bIsAniming = true;
        QuitAnimation(() =>
        {
            bIsAniming = false;
            NGUITools.SetActive(this.gameObject, false);

            if (hideCallback != null)
                hideCallback();
        });
    }

    /// <summary>
    /// The tween is fetched lazily, so either animation can run first. EventDelegate.Set replaces
    /// the finish callbacks, so if a hide starts before a show finishes, only the hide callback
    /// fires.
    /// </summary>
    public void EnterAnimation(EventDelegate.Callback back)
    {
        if (scale == null)
            scale = StuffGo.GetComponent<TweenScale>();

        scale.PlayForward();
        EventDelegate.Set(scale.onFinished, back);
    }

    public void QuitAnimation(EventDelegate.Callback back)
    {
        if (scale == null)
            scale = StuffGo.GetComponent<TweenScale>();

        scale.PlayReverse();
        EventDelegate.Set(scale.onFinished, back);
    }

    /// <summary>
    /// Rewinds the tween to its start without playing it; does nothing until one of the animations
    /// has cached the tween.
    /// </summary>
    public void ResetAnimation()
    {
        if (scale != null)
        {
            scale.ResetToBeginning();
        }
    }
}
