/*
 * Base class for persistent single-instance components. The first instance to wake is stored, kept
 * across scene loads and initialized through Init, also when the getter found it before its Awake;
 * a later duplicate destroys its own component.
 */
using UnityEngine;

/// <summary>
/// Managerの基底クラス
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    // インスタンス
    private static T m_Instance;
    /// <summary>
    /// 外部参照用インスタンスの取得
    /// </summary>
    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Lazy lookup for access that happens before any Awake has run; returns null when
                // no such object exists.
                m_Instance = (T)FindObjectOfType(typeof(T));

                if (m_Instance == null)
                {
                    Debug.Log("Nothing" + typeof(T).ToString());
                    return null;
                }
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// 初期化処理
    /// 定義して内容を書けば　
    /// ゲームスタート時に一回のみ処理が走ります
    /// </summary>
    public virtual void Init()
    {
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    private void Awake()
    {
        // インスタンスが無ければ設定する
        if (m_Instance == null || m_Instance == this)
        {
            m_Instance = (T)this;
            // シーン切り替え時などにも破棄しない
            DontDestroyOnLoad(m_Instance);                      
            // 初期化処理
            m_Instance.Init();
        }
        else if (Instance != this)
        {
            // 既にインスタンスがあるのに、取得できなかったら重複しているので自分を破棄する
            Destroy(this);
        }
    }

    private void OnApplicationQuit()
    {
        // Clears the static reference on quit so a later lookup searches again instead of
        // returning the old object.
        m_Instance = null;
    }
}
