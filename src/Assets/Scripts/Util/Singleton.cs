using UnityEngine;

/// <summary>
/// 게임 전역 싱글톤 컴포넌트.
/// 처음 instance 를 부를 때 없으면 새 GameObject 에 만들어 Init 한다.
/// LoadLevel 을 넘어 살아남아야 하는 클래스는 Awake 를 재정의해 DontDestroyOnLoad 를 건다.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    protected static T s_Instance = null;

    public static T instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                T component = go.AddComponent<T>();
                if (s_Instance == null)
                    s_Instance = component;

                s_Instance.Init();
            }

            return s_Instance;
        }
    }

    public static void ForceDelete()
    {
        if (s_Instance != null)
            DestroyImmediate(s_Instance.gameObject);

        s_Instance = null;
    }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = this as T;
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    public virtual void Init()
    {
    }
}
