using UnityEngine;

/// <summary>
/// 프리팹으로 만드는 팝업 UI 의 싱글톤.
/// 처음 instance 를 부를 때 Resources 의 "Prefabs/UI/클래스명" 프리팹으로 (없으면 빈 GameObject 로) 만들어
/// UI 카메라 아래에 붙이고 Init 한 뒤 Init 이 둔 상태 그대로 둔다 (처음 닫혀 있을 팝업은 Init 에서 스스로 닫는다). OpenWindow 로 열고 CloseWindow 로 닫으며,
/// 닫을 때 열 때 받은 결과 콜백(um)을 부른다.
/// </summary>
public class Singleton_PrefabUI<T> : MonoBehaviour where T : Singleton_PrefabUI<T>
{
    public const string PrefabPath = "Prefabs/UI/";

    protected static T s_Instance = null;

    protected ResultDelegate um = null;

    public static T instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject go = null;
                Object prefab = Resources.Load(PrefabPath + typeof(T).Name);
                if (prefab != null)
                    go = Instantiate(prefab) as GameObject;
                if (go == null)
                    go = new GameObject();
                go.name = typeof(T).Name;

                // 현재 가능한 UI 카메라를 검색하여 붙인다.
                GameObject uiParent = GameObject.FindGameObjectWithTag("UIMsgCamera");
                if (uiParent == null)
                    uiParent = GameObject.FindGameObjectWithTag("UICamera");
                if (uiParent == null)
                    uiParent = GameObject.FindGameObjectWithTag("UIRoot");
                if (uiParent != null)
                {
                    go.transform.parent = uiParent.transform;
                    Utility.Game.SetLayerRecursively(go, uiParent.layer);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                }

                T window = go.GetComponent<T>();
                if (window == null)
                    window = go.AddComponent<T>();
                if (s_Instance == null)
                    s_Instance = window;

                s_Instance.Init();
            }

            return s_Instance;
        }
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

    public virtual void OnEnable()
    {
        Singleton_PrefabUI_Count.Add(gameObject);
    }

    public virtual void OnDisable()
    {
        Singleton_PrefabUI_Count.Remove(gameObject);
    }

    public virtual void Init()
    {
    }

    public virtual void OpenWindow(ResultDelegate resultDele = null)
    {
        if (gameObject.activeSelf == false)
            gameObject.SetActive(true);

        UIButton.DisableAll = false;

        um = resultDele;
    }

    public virtual void CloseWindow(bool bConfirm = true)
    {
        gameObject.SetActive(false);

        if (um != null)
            um(bConfirm);
    }

    // 뒤로가기(Esc) 키: 기본은 취소로 닫기.
    public virtual void PressBackKey()
    {
        CloseWindow(false);
    }
}
