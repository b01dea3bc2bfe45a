/*
 * Gives subclasses a static Instance that is found lazily: the first access searches the scene
 * with FindObjectOfType and caches the result in a static field, which is separate for each T.
 * Nothing is created when no object exists, so Instance stays null and the search repeats on every
 * access. OnDestroy clears the cache.
 */
namespace Codex
{
    using UnityEngine;
    /// <summary>
    /// シングルトンに派生させたい基本的なクラス
    /// シングルトンの中身を作りたい場合は、このに派生してお使いください
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// 唯一のインスタンス
        /// </summary>
        protected static T instance;

        /// <summary>
        /// Tを取得。取得できない場合も、00Managerの生成は行わない。
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    // FindObjectOfType returns only an active object, and returns the first one
                    // found when several exist.
                    instance = (T)FindObjectOfType(typeof(T));

                    if (instance == null)
                    {
                        CodexUtil.DLog("instance is not found");
                    }
                }

                return instance;
            }
        }
        /// <summary>
        /// アプリケーション終了時に生成したシングルトンを破棄する時
        /// インスタンスをNullにしないと、Nullにならないまま終了するみたい
        /// </summary>
        protected virtual void OnDestroy()
        {
            // Any destroyed subclass instance clears the cache, even one that was not the cached
            // instance.
            instance = null;
        }
    }
}
