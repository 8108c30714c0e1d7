/*
 * Picks a key at random from a dictionary of key-to-weight pairs, each key's chance being
 * proportional to its weight; returns 0 for an empty dictionary or a total weight of zero or less.
 */
using System.Collections.Generic;
using UnityEngine;

public class UtilLot
{
    /// <summary>
    /// 重みを使った抽選
    /// </summary>
    public static int Lot( Dictionary<int,int> targetDict )
    {
        if( targetDict.Count <= 0 ) return 0;

        int weightSum = 0;

        foreach( KeyValuePair< int,int > item in targetDict )
        {
            weightSum += item.Value;
        }

        if( weightSum <= 0 ) return 0;

        // With int arguments, Random.Range excludes the upper bound. Example: {5:1, 7:3} sums to
        // 4, so a draw of 0 returns 5 and draws 1 to 3 return 7.
        int randomValue = Random.Range( 0,weightSum );

        weightSum = 0;

        foreach( KeyValuePair< int,int > item in targetDict )
        {
            weightSum += item.Value;
            if( randomValue < weightSum )
            {
                return item.Key;
            }
        }
        
        return 0;
    }
}
