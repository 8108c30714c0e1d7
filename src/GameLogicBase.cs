/*
 * Defines the contract GameMain drives: set up once with a starting level, then update every
 * frame.
 */
using UnityEngine;

public abstract class GameLogicBase
{
    public abstract void Setup(GameMain gameMain, GameContent gameContent, int level);
    public abstract void Update();
    public abstract int GetLevel();
    public abstract void OnUpdatedEnvironment(int environmentId);
}
