/*
 * An extra game that ends right after it starts by calling QuitGame.
 */
using UnityEngine;
using System;

public class JP_GoldRush : ExtraGame
{
    public override void StartGame(Action callback, object _param)
    {
        base.StartGame(callback, _param);

        // 즉시 종료
        QuitGame();
    }
}
