/*
 * Holds one stage's result for a difficulty: the time, the best time, cleared and record flags,
 * and the achievements earned.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResultData
{
    public int stageId;
    public Difficulty difficulty;

    public int time;
    public int best;
    public bool isCleared;
    public bool isNewRecord;
    public bool gotTrophy;//-- トロフィーが初めて撮れた場合、どのトロフィーか渡してやる
    public List<UserDataUtil.UserAchievement> achievements;

    public ResultData(int _stageId, Difficulty _difficulty)
    {
        this.stageId = _stageId;
        this.difficulty = _difficulty;
    }
}
