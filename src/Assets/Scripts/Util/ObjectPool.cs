using System.Collections.Generic;

namespace Utility
{
    /// <summary>
    /// 타입별 객체 풀. Pop 은 풀에 남은 것을 (없으면 새로 만들어) 비워서 주고, Push 는 풀에 돌려놓는다.
    /// </summary>
    public class ObjectPool<T> where T : PoolElement, new()
    {
        private static Stack<T> Pool = new Stack<T>();

        public static T Pop()
        {
            T element = (Pool.Count > 0) ? Pool.Pop() : new T();
            element.Reset();
            return element;
        }

        public static void Push(T element)
        {
            if (element == null)
                return;

            element.OnEnterPool();
            Pool.Push(element);
        }
    }
}
