/*
 * Pop-up window that shows one strategy page as a text sprite and a picture sprite, sliding in and
 * out with a TweenPosition on its own object. ShowWindow picks the page, EnterAnimation and
 * QuitAnimation play the tween, and bIsAniming stays true while either tween runs.
 */
using System;
using Core.MVC;
using UnityEngine;

public class UIStrategy : UIBaseWindow{

    private TweenPosition tween;
    private GameObject closeButton;
    private UISprite textSprite;
    private UISprite viewSprite;
    #region 成员方法
    public override void InitWindowOnAwake()
    {
        base.InitWindowOnAwake();
        windowID = WindowID.WindowID_Strategy;
        InitWindowData();
        closeButton = GameUtility.FindDeepChild(gameObject, "close").gameObject;
        textSprite = GameUtility.FindDeepChild<UISprite>(gameObject, "text");
        viewSprite = GameUtility.FindDeepChild<UISprite>(gameObject, "view");
        UIEventListener.Get(closeButton).onClick = (GameObject go) =>
        {
            UIManager.GetInstance().HideWindow(windowID);
        };
    }


    public override void InitWindowData()
    {
        base.InitWindowData();

        windowData.m_UIWindowType = UIWindowType.PopUp;
        windowData.m_UIWindowShowMode = UIWindowShowMode.DoNothing;
        windowData.m_UIWindowColliderMode = UIWindowColliderMode.WithBg;
    }

    public override void ShowWindow(object data = null)
    {
        NGUITools.SetActive(gameObject, true);
        bIsAniming = true;
        // data must be a boxed int. The page number is data + 1 padded to two digits, so 0 selects
        // "strategy_01" and "strategy01". Only the text sprite is resized to its pixel size.
        int index = (int) data + 1;
        textSprite.spriteName = "strategy_" + index.ToString("D2");
        textSprite.MakePixelPerfect();

        viewSprite.spriteName = "strategy" + index.ToString("D2");
        EnterAnimation(() =>
        {
            bIsAniming = false;
        });
    }

    public override void HideWindow(Action callback)
    {
        bIsAniming = true;
        QuitAnimation(() =>
        {
            bIsAniming = false;
            NGUITools.SetActive(gameObject, false);
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void EnterAnimation(EventDelegate.Callback callback)
    {
        if (tween == null)
        {
            // The tween must sit on this window's own object, not a child. EventDelegate.Set
            // replaces any earlier finished callback.
            tween = gameObject.GetComponent<TweenPosition>();
        }

        tween.PlayForward();
        EventDelegate.Set(tween.onFinished, callback);
    }

    public void QuitAnimation(EventDelegate.Callback callback)
    {
        if (tween == null)
        {
            tween = gameObject.GetComponent<TweenPosition>();
        }

        tween.PlayReverse();
        EventDelegate.Set(tween.onFinished, callback);
    }

    /// <summary>
    /// Does nothing until an enter or quit call has found the tween.
    /// </summary>
    public void ResetAnimation()
    {
        if (tween != null)
        {
            tween.ResetToBeginning();
        }
    }
    #endregion
}
