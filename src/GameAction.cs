/*
 * Acts as a static event hub: other code subscribes to these public Action fields with += and
 * invokes them to broadcast changes. Only the main-menu sub-window click has a helper. That helper
 * checks for null first, so firing it with no subscribers does nothing.
 */
using UnityEngine;
using System;

public static class GameAction
{
    public static Action<int, int> itemChangeAction;
    public static Action<int, int> playerChangeAction;
    public static Action<int, bool> switchPlayerAction;
    public static Action dungeonChangeAction;
    public static Action<int, int> tiliChangeAction;
    public static Action scoringMultipleChangeAction;
    public static Action taskChangeAction;
    public static Action taskComputeAction;
    public static Action<int> clothesAction;
    public static Action wheelAction;
    public static Action mainMenuSubWindowBtnClickAction;

    public static void CallMainMenuSubWindowBtnClickAction()
    {
        if (null != mainMenuSubWindowBtnClickAction)
        {
            mainMenuSubWindowBtnClickAction();
        }
    }
}
