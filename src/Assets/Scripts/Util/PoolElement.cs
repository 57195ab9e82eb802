namespace Utility
{
    /// <summary>
    /// ObjectPool 에 넣고 꺼내 재사용하는 객체.
    /// Reset: 풀에서 꺼낼 때 상태를 비운다. OnEnterPool: 풀에 돌려놓을 때.
    /// </summary>
    public abstract class PoolElement
    {
        public abstract void Reset();

        public abstract void OnEnterPool();
    }
}
