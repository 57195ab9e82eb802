using UnityEngine;

// 무한의 탑 층별 보상 테이블 (Gd_A 번들의 "InfiniteData")
public class InfiniteDataStorage : MonoBehaviour
{
    public ResInfinite[] data;
}
