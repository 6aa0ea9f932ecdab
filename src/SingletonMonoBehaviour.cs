/*
 * Generic singleton base for MonoBehaviours. Instance returns a copy of T found in the scene, or
 * else creates a new GameObject carrying T that is kept across scene loads. After
 * OnApplicationQuit, Instance returns null so teardown code does not create new objects.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviourのシングルトン
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
    static object syncObj = new object();

    // アプリケーションが終了しているか状態を管理するフラグ
    static bool applicationIsQuitting = false;

    // インスタンスを保持するstaticなフィールドのため、volatile属性に設定する
    static volatile T instance;

    protected SingletonMonoBehaviour() {
    }

    public static T Instance {
        get {
            // アプリケーション終了時にシーンをアンロードした場合、
            // OnDestroyの中でInstanceプロパティを参照するとnullが返却される
            // それを防ぐためにフラグで管理してnullを返却する
            if (applicationIsQuitting) {
                return null;
            }
            // インスタンスが無い場合、生成する
            if (instance == null) {
                // まずはシーン上に存在しているか
                instance = FindObjectOfType<T>();
                // With several copies in the scene, the first one found is returned.
                if (FindObjectsOfType<T>().Length > 1) {
                    return instance;
                }
                // シーン上にインスタンスが存在していない場合スクリプトから生成する
                if (instance == null) {
                    // Only the creation step is locked; the search before it is not.
                    lock (syncObj) {
                        GameObject singleton = new GameObject();
                        singleton.name = typeof(T) + " (singleton)";
                        instance = singleton.AddComponent<T>();

                        DontDestroyOnLoad(singleton);
                    }
                }
            }
            return instance;
        }
        private set {
            instance = value;
        }
    }

    /// <summary>
    /// 終了時に呼ばれるイベント
    /// 状態を管理するフラグを操作し、終了状態とする
    /// </summary>
    void OnApplicationQuit() {
        applicationIsQuitting = true;
    }

    /// <summary>
    /// 破棄時に呼ばれるイベント
    /// インスタンスをnullにする
    /// </summary>
    void OnDestroy() {
        // Goes through the private setter, so the next Instance access searches or creates again.
        Instance = null;
    }
}
