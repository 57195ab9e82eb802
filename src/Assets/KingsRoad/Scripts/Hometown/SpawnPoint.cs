/*
 * Scene marker holding a spawn position's index, area, team, slot and next-move values, and
 * whether it is the player's start.
 */
using System;
using UnityEngine;

[Serializable]
public class SpawnPoint : MonoBehaviour
{
    public int Index = 0;                       // 인덱스
    public int AreaIndex = 0;                // 지역
    public int TeamIndex = 0;                 // 팀
    public bool bIsPlayerStart = false;     // 플레이어 시작위치
    public int SlotInex = 0;
    public int NextMoveIndex = 0;

    void Start()
    {
    }
}
